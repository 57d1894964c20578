/*
 * Base for handlers that serve settings requests: subclasses implement value and metadata writes
 * and single or filtered item reads, while the virtual lifecycle hooks receive the aggregator. The
 * builder for settings items is taken from the aggregator in OnAdding and released in OnRemoved.
 */
using System.Collections.Generic;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Name = Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsName;
using Metadata = Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsBaseItemMetadata;
using PredicateMetadata = System.Predicate<Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsBaseItemMetadata>;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Base Class for settings request handlers.
    /// </summary>
    public abstract class SettingsRequestHandler
    {
        protected internal abstract Result OnSetValue(Name name, object value);

        protected internal abstract Result OnSetMetadata(Name name, Metadata metadata);

        protected internal abstract SettingsItem OnGetItem(Name name);

        protected internal abstract IReadOnlyList<SettingsItem> OnGetItemList(string pattern, PredicateMetadata metadataFilter);

        /// <summary>
        /// Null before OnAdding and after OnRemoved, so code in the operations should use it only
        /// between those hooks.
        /// </summary>
        protected SettingsItemBuilder SettingsItemBuilder { get; private set; }

        protected internal virtual void OnCreate(IPluginSettingsAggregator aggregator)
        {
        }

        /// <summary>
        /// Overrides must call the base method, or SettingsItemBuilder stays null.
        /// </summary>
        protected internal virtual void OnAdding(IPluginSettingsAggregator aggregator)
        {
            SettingsItemBuilder = aggregator.SettingsItemBuilder;
        }

        protected internal virtual void OnAdded(IPluginSettingsAggregator aggregator)
        {
        }

        protected internal virtual void OnRemoving(IPluginSettingsAggregator aggregator)
        {
        }

        protected internal virtual void OnRemoved(IPluginSettingsAggregator aggregator)
        {
            // Overrides that skip the base call keep the builder reference after removal.
            SettingsItemBuilder = null;
        }

        protected internal virtual void OnDispose(IPluginSettingsAggregator aggregator)
        {
        }
    }
}
