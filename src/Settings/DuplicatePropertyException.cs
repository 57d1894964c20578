/*
 * Exception type that PluginSettings throws when merging its item list finds the same property
 * name twice; it adds nothing to SettingsException beyond the three usual constructors.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Torritix.Enterprise.Client.Framework.Settings
{
	[ExcludeFromCodeCoverage]
	public sealed class DuplicatePropertyException : SettingsException
	{
		public DuplicatePropertyException()
		{ }

		public DuplicatePropertyException(string message)
			: base(message)
		{ }

		public DuplicatePropertyException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
