/*
 * Exception that adds no data to Exception and offers only the standard message and
 * inner-exception constructors.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	[ExcludeFromCodeCoverage]
	public class ContractNotFoundException : Exception
	{
		public ContractNotFoundException()
		{
		}

		public ContractNotFoundException(string message) : base(message)
		{
		}

		public ContractNotFoundException(string message, Exception innerException) : base(message, innerException)
		{
		}

	}
}
