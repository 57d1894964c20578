/*
 * Exception for a plugin whose state is invalid because a dependency failed. It keeps the plugin
 * state through its base class and adds a failure code.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using Torritix.Asimov.ServiceModel.Dispatcher;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Fault;
using ContractPluginState = Torritix.Enterprise.Client.Framework.Contract.Common.PluginState;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	[ExcludeFromCodeCoverage]
	public sealed class DependencyFailureException : InvalidPluginStateException, IFaultException
	{
		/// <summary>
		/// Error code indicating the type of a dependency failure
		/// </summary>
		public DependencyFailCode FailCode { get; }

		public DependencyFailureException(ContractPluginState state, DependencyFailCode failCode, string reason) : base(state, reason)
		{
			FailCode = failCode;
		}

		public DependencyFailureException(ContractPluginState state, DependencyFailCode failCode, string reason, Exception innerException) : base(state, reason, innerException)
		{
			FailCode = failCode;
		}

		/// <summary>
		/// The fault detail carries both the state and the fail code. The exception message becomes
		/// the fault reason, and the fault is marked as a sender fault.
		/// </summary>
		FaultException IFaultException.ToFaultException()
		{
			return new FaultException<DependencyFailurePluginStateDetail>(new DependencyFailurePluginStateDetail(State, FailCode), new FaultReason(Message), FaultCode.CreateSenderFaultCode(null));
		}
	}
}
