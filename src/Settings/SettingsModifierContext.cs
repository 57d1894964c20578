/*
 * Pairs the aggregated settings with one persistent item; both are read-only after construction.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class SettingsModifierContext
    {
        public IAggregatedSettings Settings { get; }
        public PersistentSettingsItem Item { get; }

        public SettingsModifierContext(IAggregatedSettings settings, PersistentSettingsItem item)
        {
            Settings = settings;
            Item = item;
        }
    }
}
