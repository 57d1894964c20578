/*
 * Base exception for failed plugin calls, which InvalidPluginStateException derives from. It adds
 * nothing to the standard Exception constructors.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	[ExcludeFromCodeCoverage]
	public class PluginInvocationException : Exception
	{
		public PluginInvocationException()
		{
		}

		public PluginInvocationException(string message) : base(message)
		{
		}

		public PluginInvocationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
