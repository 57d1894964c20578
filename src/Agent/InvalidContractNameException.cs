/*
 * Exception with only the standard constructors, adding nothing to Exception. Code coverage tools
 * skip it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	[ExcludeFromCodeCoverage]
	public class InvalidContractNameException : Exception
	{
		public InvalidContractNameException()
		{
		}

		public InvalidContractNameException(string message) : base(message)
		{
		}

		public InvalidContractNameException(string message, Exception innerException) : base(message, innerException)
		{
		}
	}
}
