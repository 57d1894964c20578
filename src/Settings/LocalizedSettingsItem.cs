/*
 * Holds one culture's localized display name and description for a setting, with an optional map
 * of value texts.
 */
using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public sealed class LocalizedSettingsItem
    {
        public string Name { get; private set; }

        public string Description { get; private set; }

        public Dictionary<string, string> ValueMap { get; private set; }

        public LocalizedSettingsItem(string name, string description, Dictionary<string, string> valueMap = null)
        {
            Name = name;

            Description = description;

            // Left null when no map is passed, so readers must check before a lookup.
            ValueMap = valueMap;
        }
    }
}
