/*
 * Checks that InvalidPluginStateException.Create picks its exception type from the state info it
 * gets. A plain PluginStateInfo gives the base type, and a DependencyFailurePluginStateInfo gives
 * DependencyFailureException carrying the fail code. Through IFaultException each turns into a
 * FaultException whose typed detail holds the state, plus the fail code where there is one. The
 * fault's reason is the text of the state info.
 */
using System.ServiceModel;
using Torritix.Asimov.ServiceModel.Dispatcher;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Fault;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    public sealed class FaultTests
    {
        [Fact]
        public void StateExceptionAndItsFaultCarryStateReasonAndFailCode()
        {
            InvalidPluginStateException exception = InvalidPluginStateException.Create(new PluginStateInfo(PluginState.Blocked, "Blocked by the config"));

            // Assert.IsType checks the exact type, so Create returned no subclass for a plain
            // state.
            Assert.IsType<InvalidPluginStateException>(exception);
            var fault = Assert.IsType<FaultException<InvalidPluginStateDetail>>(((IFaultException)exception).ToFaultException());
            Assert.Equal(PluginState.Blocked, fault.Detail.State);
            Assert.Equal("Blocked by the config", fault.Reason.ToString());

            exception = InvalidPluginStateException.Create(new DependencyFailurePluginStateInfo(PluginState.FailedOnActivate, DependencyFailCode.DependencyNotFound, "No dependency"));

            var dependencyException = Assert.IsType<DependencyFailureException>(exception);
            Assert.Equal(DependencyFailCode.DependencyNotFound, dependencyException.FailCode);
            var dependencyFault = Assert.IsType<FaultException<DependencyFailurePluginStateDetail>>(((IFaultException)exception).ToFaultException());
            Assert.Equal(PluginState.FailedOnActivate, dependencyFault.Detail.State);
            Assert.Equal(DependencyFailCode.DependencyNotFound, dependencyFault.Detail.FailCode);
            Assert.Equal("No dependency", dependencyFault.Reason.ToString());
        }
    }
}
