/*
 * Ties a culture name to the localized name, description and value texts shown for a setting in
 * that culture.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class LocalizedSettingsCulture
    {
        public string Name { get; private set; }

        public LocalizedSettingsItem Item { get; private set; }

        public LocalizedSettingsCulture(string name, LocalizedSettingsItem item)
        {
            Name = name;

            Item = item;
        }
    }
}
