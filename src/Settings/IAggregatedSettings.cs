using System;
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Settings of every plugin and the shared settings, reached by full name.
    /// </summary>
    public interface IAggregatedSettings : ISettingsDescriptor<SettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
    }
}
