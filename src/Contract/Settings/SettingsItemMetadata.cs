/*
 * Holds the complete metadata of an item as a reader sees it, with plain booleans where
 * SettingsBaseItemMetadata uses Optional values.
 */
namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// The metadata of a settings item with their texts.
    /// </summary>
    public class SettingsItemMetadata
    {
        public DisplayableValue<string> Description { get; }

        /// <summary>
        /// Each supported value keeps its invariant text and its display text; nothing here checks
        /// the array, so it may be null.
        /// </summary>
        public DisplayableValue<string>[] SupportedValues { get; }

        public bool IsReadOnly { get; }

        public bool IsInternal { get; }

        public bool IsLocked { get; }

        public SettingsItemMetadata(DisplayableValue<string> description, DisplayableValue<string>[] supportedValues, bool isReadOnly, bool isInternal, bool isLocked)
        {
            Description = description;
            SupportedValues = supportedValues;
            IsReadOnly = isReadOnly;
            IsInternal = isInternal;
            IsLocked = isLocked;
        }
    }
}
