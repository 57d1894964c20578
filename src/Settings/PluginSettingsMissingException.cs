/*
 * Settings exception with only the three usual constructors and no state of its own; unlike its
 * sibling exceptions it is not sealed.
 */
using System;
using System.Diagnostics.CodeAnalysis;


namespace Torritix.Enterprise.Client.Framework.Settings
{
	[ExcludeFromCodeCoverage]
	public class PluginSettingsMissingException : SettingsException
	{
		public PluginSettingsMissingException()
		{ }

		public PluginSettingsMissingException(string message)
			: base(message)
		{ }

		public PluginSettingsMissingException(string message, Exception innerException)
			: base(message, innerException)
		{ }
	}
}
