using System;
using System.Diagnostics.CodeAnalysis;
using System.ServiceModel;
using Torritix.Asimov.ServiceModel.Dispatcher;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Fault;
using ContractPluginState = Torritix.Enterprise.Client.Framework.Contract.Common.PluginState;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	/// <summary>
	/// Error raised when a plugin is not in a state that allows the call; converts to a typed WCF
	/// fault carrying that state.
	/// </summary>
	[ExcludeFromCodeCoverage]
	public class InvalidPluginStateException : PluginInvocationException, IFaultException
	{
		/// <summary>
		/// Current plugin state
		/// </summary>
		public ContractPluginState State { get; }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="state">Current plugin state</param>
		/// <param name="reason">Error description</param>
		public InvalidPluginStateException(ContractPluginState state, string reason) : base(reason)
		{
			State = state;
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="state">Current plugin state</param>
		/// <param name="reason">Error description</param>
		/// <param name="innerException">Inner exception</param>
		public InvalidPluginStateException(ContractPluginState state, string reason, Exception innerException) : base(reason, innerException)
		{
			State = state;
		}

		/// <summary>
		/// Create a plugin exception from current plugin state info
		/// </summary>
		/// <param name="stateInfo">Current plugin state info</param>
		/// <returns>Plugin state exception</returns>
		public static InvalidPluginStateException Create(PluginStateInfo stateInfo)
		{
			InvalidPluginStateException exception;

			switch (stateInfo)
			{
				// Must stay before the default case, otherwise dependency failures would lose
				// their fail code.
				case DependencyFailurePluginStateInfo failureInfo:
					exception = new DependencyFailureException(failureInfo.State, failureInfo.FailCode, failureInfo.Reason);
					break;

				default:
					// Any other state info, including a plain PluginStateInfo, yields the base
					// exception with state and reason only.
					exception = new InvalidPluginStateException(stateInfo.State, stateInfo.Reason);
					break;
			}

			return exception;
		}

		/// <summary>
		/// Message becomes the fault reason, so the reason text given at construction reaches the
		/// service caller.
		/// </summary>
		FaultException IFaultException.ToFaultException()
		{
			return new FaultException<InvalidPluginStateDetail>(new InvalidPluginStateDetail(State), new FaultReason(Message), FaultCode.CreateSenderFaultCode(null));
		}
	}
}
