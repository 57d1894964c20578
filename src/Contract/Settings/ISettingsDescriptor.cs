using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// Reads and changes settings items by name.
    /// </summary>
    /// <typeparam name="TItem">Type of a settings item.</typeparam>
    /// <typeparam name="TPredicate">Type of the metadata filter of a list.</typeparam>
    public interface ISettingsDescriptor<TItem, TPredicate>
    {
        /// <summary>
        /// Changes the value of the named item.
        /// </summary>
        Result SetValue(SettingsName name, object value);

        /// <summary>
        /// Changes the metadata fields of the named item that the metadata holds.
        /// </summary>
        Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata);

        /// <summary>
        /// Gets the value of the named item.
        /// </summary>
        object GetValue(SettingsName name);

        /// <summary>
        /// Gets the named item.
        /// </summary>
        TItem GetItem(SettingsName name);

        /// <summary>
        /// Gets every item.
        /// </summary>
        IReadOnlyList<TItem> GetItemList();

        /// <summary>
        /// Gets the items whose names match the pattern ('*' one or more characters, '?' one).
        /// </summary>
        IReadOnlyList<TItem> GetItemList(string pattern);

        /// <summary>
        /// Gets the items whose names match the pattern and whose metadata pass the filter.
        /// </summary>
        IReadOnlyList<TItem> GetItemList(string pattern, TPredicate metadataFilter);
    }
}
