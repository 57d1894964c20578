/*
 * Keeps settings items in memory in a linked list shared by every instance, with a name-keyed
 * dictionary of the list's nodes for direct lookup. Every public method locks the list before it
 * reads or changes either collection, so the two stay in step. The private lookup relies on its
 * callers already holding that lock. Three items are seeded when the type loads, and some of their
 * expressions read other items' values through the settings passed in a context. Listing matches
 * names against a wildcard pattern, then filters by metadata resolved against the aggregated
 * settings given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Text.RegularExpressions;

using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.FrameworkCore.ObjectExtension;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class MemorySettingsStorage : ISettingsStorage, ISettingsDescriptor<PersistentSettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
        /// <summary>
        /// Seed items. The timeout's value expression returns 60 seconds when the allowed network
        /// type is Cellular, and otherwise the item's own value, which is seeded as 30 seconds. The
        /// network type item lists every NetworkType name as a supported value. Its internal-flag
        /// expression is true whenever .IsExtended is false, as seeded, or when the item's metadata
        /// is already marked internal.
        /// </summary>
        private static readonly LinkedList<PersistentSettingsItem> _ItemList = new LinkedList<PersistentSettingsItem>(new PersistentSettingsItem[]
        {
            new PersistentSettingsItem
            (
                new SettingsName(".InitializationTimeout"),
                TimeSpan.FromSeconds(30.0),
                context => (NetworkType)context.Settings.GetValue(new SettingsName("ITest.AllowedNetworkType")) == NetworkType.Cellular ? (object)TimeSpan.FromSeconds(60.0) : context.Item.Value,
                PersistentSettingsItem.DEFAULT_IS_VALID_EXPRESSION,
                new PersistentSettingsItemMetadata("Amount of time allowed for a plugin to initialize until it is deemed non-functioning", null, isReadOnly: false, PersistentSettingsItemMetadata.DEFAULT_IS_READ_ONLY_EXPRESSION, isInternal: false, PersistentSettingsItemMetadata.DEFAULT_IS_INTERNAL_EXPRESSION, isLocked: false, PersistentSettingsItemMetadata.DEFAULT_IS_LOCKED_EXPRESSION)
            ),
            new PersistentSettingsItem
            (
                name:     new SettingsName(".IsExtended"),
                value:     false,
                metadata: new PersistentSettingsItemMetadata
                (
                    description:     "Showing if a plugin has extended functionality",
                    supportedValues: null,
                    isReadOnly:      true,
                    isInternal:      false,
                    isLocked:        false
                )
            ),
            new PersistentSettingsItem
            (
                new SettingsName("ITest.AllowedNetworkType"),
                NetworkType.Ethernet,
                PersistentSettingsItem.DEFAULT_VALUE_EXPRESSION,
                PersistentSettingsItem.DEFAULT_IS_VALID_EXPRESSION,
                new PersistentSettingsItemMetadata("Network types which are allowed for proceeding with updates download and install", Enum.GetNames(typeof(NetworkType)), true,
                    PersistentSettingsItemMetadata.DEFAULT_IS_READ_ONLY_EXPRESSION,
                    false,
                    context => !(bool)context.Settings.GetValue(new SettingsName(".IsExtended"))
                    || context.Item.Metadata.IsInternal,
                    false,
                    PersistentSettingsItemMetadata.DEFAULT_IS_LOCKED_EXPRESSION)
            )
        });

        /// <summary>
        /// Must stay declared after the list, since static fields initialize in order; ToDictionary
        /// throws if two seed items share a name.
        /// </summary>
        private static readonly Dictionary<SettingsName, LinkedListNode<PersistentSettingsItem>> _NameToItem = _ItemList.GetForwardEnumerable().ToDictionary(item => item.Value.Name, item => item);

        /// <summary>
        /// Used only when listing, to resolve each item's metadata for the filter.
        /// </summary>
        private readonly IAggregatedSettings _AggregatedSettings;

        public MemorySettingsStorage(IAggregatedSettings aggregatedSettings)
        {
            _AggregatedSettings = aggregatedSettings;
        }

        public Result SetValue(SettingsName name, object value)
        {
            lock (_ItemList)
            {
                // Changes the stored item in place; an unknown name throws
                // PropertyNotFoundException from the lookup.
                GetItemNode(name).Value.Value = value;

                return SettingsChangeResult.Success();
            }
        }

        public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {
            lock (_ItemList)
            {
                // Update changes the stored metadata in place.
                GetItemNode(name).Value.Metadata.Update(metadata);

                return SettingsChangeResult.Success();
            }
        }

        public object GetValue(SettingsName name)
        {
            return GetItem(name).Value;
        }

        public PersistentSettingsItem GetItem(SettingsName name)
        {
            lock (_ItemList)
            {
                return GetItemNode(name).Value;
            }
        }

        public IReadOnlyList<PersistentSettingsItem> GetItemList()
        {
            return GetItemList("*");
        }

        public IReadOnlyList<PersistentSettingsItem> GetItemList(string pattern)
        {
            return GetItemList(pattern, null);
        }

        public IReadOnlyList<PersistentSettingsItem> GetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
        {
            lock (_ItemList)
            {
                // Turns a wildcard pattern into an anchored regex: * needs one or more characters,
                // ? needs exactly one, and everything else is literal. For example "ITest.*"
                // becomes ^ITest\..+?$, which matches "ITest.AllowedNetworkType" but not "ITest.".
                // A null pattern makes Regex.Escape throw.
                var regexPattern = @"^" + Regex.Escape(pattern).Replace(@"\*", ".+?").Replace(@"\?", ".") + "$";
                var regex = new Regex(regexPattern, RegexOptions.Compiled);

                if (metadataFilter == null)
                {
                    metadataFilter = item => true;
                }

                // ToList takes a snapshot under the lock, so the returned list keeps insertion
                // order and does not follow later changes.
                return _ItemList.Where(item => regex.Match((string)item.Name).Success && metadataFilter(item.AsSettingsBaseItemMetadata(_AggregatedSettings))).ToList().AsReadOnly();
            }
        }

        public void Create(PersistentSettingsItem item)
        {
            lock (_ItemList)
            {
                // Names must be unique; a duplicate throws and leaves both collections unchanged.
                if (_NameToItem.TryGetValue(item.Name, out var _))
                {
                    throw new DuplicatePropertyException(string.Format("Settings property \"{0}\" already exists", item.Name));
                }

                // Appends to the end of the list and records the new node, so listing order
                // follows creation order.
                _NameToItem.Add(item.Name, _ItemList.AddLast(item));
            }
        }

        public void Update(PersistentSettingsItem item)
        {
            lock (_ItemList)
            {
                // Replaces the item but keeps its node, so its place in the list and its
                // dictionary key stay the same.
                var node = GetItemNode(item.Name);

                node.Value = item;
            }
        }

        public void Delete(SettingsName name)
        {
            lock (_ItemList)
            {
                // Deleting an unknown name does nothing.
                if (_NameToItem.TryGetValue(name, out var node))
                {
                    _NameToItem.Remove(name);
                    _ItemList.Remove(node);
                }
            }
        }

        public bool Exists(SettingsName name)
        {
            lock (_ItemList)
            {
                return _NameToItem.ContainsKey(name);
            }
        }

        /// <summary>
        /// Takes no lock itself; every caller takes the list lock first.
        /// </summary>
        private static LinkedListNode<PersistentSettingsItem> GetItemNode(SettingsName name)
        {
            if (!_NameToItem.TryGetValue(name, out var node))
            {
                throw new PropertyNotFoundException(string.Format("Settings property \"{0}\" not found", name));
            }

            return node;
        }
    }
}
