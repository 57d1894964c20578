using System;

namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// The settings of a plugin.
    /// </summary>
    public interface IPluginSettings : ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
    }
}
