namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// A settings item as its caller sees it: name, value and metadata with their texts.
    /// </summary>
    public class SettingsItem
    {
        public SettingsOwner Owner { get; }

        public DisplayableValue<SettingsName> Name { get; }

        public DisplayableValue<object> Value { get; }

        public SettingsItemMetadata Metadata { get; }

        public SettingsItem(SettingsOwner owner, DisplayableValue<SettingsName> name, DisplayableValue<object> value, SettingsItemMetadata metadata)
        {
            Owner = owner;
            Name = name;
            Value = value;
            Metadata = metadata;
        }
    }
}
