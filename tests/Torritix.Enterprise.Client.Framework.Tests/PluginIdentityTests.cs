/*
 * Checks that PluginMetadata<T> takes the plugin id from the PluginInfo attribute and the contract
 * type from the one contract interface the type implements. It also checks that the agent plugin
 * info reports the same values. A type without the attribute, or with two contracts, fails in the
 * static initialization of its closed PluginMetadata type, which surfaces as
 * TypeInitializationException.
 */
using System;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Contract.Toast;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    [Collection("Agent")]
    public sealed class PluginIdentityTests
    {
        public PluginIdentityTests(AgentFixture fixture)
        {
        }

        [Fact]
        public void MetadataComesFromPluginInfoAndTheSingleContract()
        {
            Assert.Equal(typeof(ITest), PluginMetadata<TestPlugin>.ContractType);
            Assert.Equal("0b6d5f7e-3c1a-4e7b-9a53-2f1e8c4d6a10", PluginMetadata<TestPlugin>.Id);

            AgentPluginInfo info = ((IAgentPlugin)TestPlugin.Instance).GetAgentPluginInfo();

            // The agent info gives the same id parsed as a Guid, together with the name, version
            // and description.
            Assert.Equal(new Guid("0b6d5f7e-3c1a-4e7b-9a53-2f1e8c4d6a10"), info.PluginGuid);
            Assert.Equal("Test", info.PluginName);
            Assert.Equal("1.2.3", info.PluginVersion);
            Assert.Equal("Plugin of the framework's tests", info.PluginDescription);
            Assert.True(info.PluginEnabled);
        }

        [Fact]
        public void TypeWithoutPluginInfoOrWithTwoContractsFailsInitialization()
        {
            Assert.Throws<TypeInitializationException>(() => PluginMetadata<WithoutPluginInfo>.Id);
            // WithTwoContracts has the attribute but implements both ITest and IOther, so no
            // single contract type can be chosen.
            Assert.Throws<TypeInitializationException>(() => PluginMetadata<WithTwoContracts>.Id);
        }

        public interface IOther : IContract
        {
        }

        /// <summary>
        /// Supplies the IContract members, so the two failing types differ only in their attribute
        /// and interfaces.
        /// </summary>
        private class ContractBase : IContract
        {
            public void OnUserAction(ActionInfo actionInfo)
            {
            }

            public PluginStateInfo GetPluginState()
            {
                return PluginStateInfo.Inactive;
            }
        }

        private sealed class WithoutPluginInfo : ContractBase, ITest
        {
        }

        [PluginInfo("1d2c3b4a-0000-4000-8000-000000000001", "Two", "1.0", "Two contracts")]
        private sealed class WithTwoContracts : ContractBase, ITest, IOther
        {
        }
    }
}
