/*
 * Settings exception for a property name that cannot be resolved; PluginSettings throws it from
 * its default OnGetItem, OnSetValue and OnSetMetadata fallbacks through the Create helper.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Torritix.Enterprise.Client.Framework.Contract.Settings;


namespace Torritix.Enterprise.Client.Framework.Settings
{
	[ExcludeFromCodeCoverage]
	public sealed class PropertyNotFoundException : SettingsException
	{
		public PropertyNotFoundException()
		{ }

		public PropertyNotFoundException(string message)
			: base(message)
		{ }

		public PropertyNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{ }

		/// <summary>
		/// Quotes the name's string form inside the message.
		/// </summary>
		public static PropertyNotFoundException Create(SettingsName name)
		{
			return new PropertyNotFoundException($"Settings property \"{name}\" not found");
		}
	}
}
