/*
 * Groups the localized texts for one settings property by culture, one LocalizedSettingsCulture
 * per array entry, under the property's name.
 */
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class LocalizedSettingsProperty
    {
        public SettingsName Name { get; private set; }

        public LocalizedSettingsCulture[] CultureArray { get; private set; }

        public LocalizedSettingsProperty(SettingsName name, LocalizedSettingsCulture[] cultureArray)
        {
            Name = name;

            CultureArray = cultureArray;
        }
    }
}
