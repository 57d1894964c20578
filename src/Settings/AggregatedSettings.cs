/*
 * Routes settings reads and writes by the first part of a settings name. A non-empty first part
 * names a contract whose plug-in must implement IPluginSettings, and that plug-in gets the call
 * with the name from its second part on. An empty first part sends the call to a settings store
 * that this object creates and owns. Items read from that store are turned into displayable items
 * by a builder that is given this instance. A list request whose pattern begins with a known
 * contract interface name goes to that one plug-in; otherwise every settings plug-in is asked and
 * the results are merged by name.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.Logger;
using Contract = Torritix.Enterprise.Client.Framework.Contract;
using ContractSettings = Torritix.Enterprise.Client.Framework.Contract.Settings;
using Scheduler = Torritix.Enterprise.Client.Framework.Scheduler;
using Request = Torritix.Enterprise.Client.Framework.Request;

using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public sealed class AggregatedSettings : IAggregatedSettings, ContractSettings.ISettingsDescriptor<ContractSettings.SettingsItem, Predicate<ContractSettings.SettingsBaseItemMetadata>>
    {
        /// <summary>
        /// Source of plug-ins. It is queried again on every call, and nothing here caches which
        /// plug-ins exist.
        /// </summary>
        private readonly IPluginStorage _Storage;

        private readonly ISettingsStorage _SettingsStorage;

        private readonly SettingsItemBuilder _SettingsItemBuilder;

        public AggregatedSettings(IPluginStorage storage)
        {
            _Storage = storage;

            _SettingsStorage = new MemorySettingsStorage(this);

            _SettingsItemBuilder = new SettingsItemBuilder(this, null);
        }

        public Contract.Result SetValue(ContractSettings.SettingsName name, object value)
        {
            return Execute(name, settings => settings.SetValue(name.SubName(1), value), () => _SettingsStorage.SetValue(name, value));
        }

        public Contract.Result SetMetadata(ContractSettings.SettingsName name, ContractSettings.SettingsBaseItemMetadata metadata)
        {
            return Execute(name, settings => settings.SetMetadata(name.SubName(1), metadata), () => _SettingsStorage.SetMetadata(name, metadata));
        }

        public object GetValue(ContractSettings.SettingsName name)
        {
            // Returns the invariant value of the built item rather than its display text. The read
            // goes through the same routing and item building as GetItem.
            return GetItem(name).Value.Invariant;
        }

        public ContractSettings.SettingsItem GetItem(ContractSettings.SettingsName name)
        {
            // For names in the general store, the persistent item is passed through the builder,
            // which evaluates its value and metadata functions.
            return Execute(name, settings => settings.GetItem(name.SubName(1)), () => _SettingsItemBuilder.Create(_SettingsStorage.GetItem(name)));
        }

        public IReadOnlyList<ContractSettings.SettingsItem> GetItemList()
        {
            return GetItemList("*");
        }

        public IReadOnlyList<ContractSettings.SettingsItem> GetItemList(string pattern)
        {
            return GetItemList(pattern, null);
        }

        public IReadOnlyList<ContractSettings.SettingsItem> GetItemList(string pattern, Predicate<ContractSettings.SettingsBaseItemMetadata> metadataFilter)
        {
            var pluginList = _Storage.FindPluginsByType(typeof(IPluginSettings)).Cast<IPluginSettings>().ToList();

            // Picks the first plug-in that has an interface known to ContractManager whose name
            // plus a dot begins the pattern. Example: a plug-in implementing a known IPrinter,
            // with pattern "IPrinter.Queue*", gives the prefix "IPrinter." and the short pattern
            // "Queue*".
            var selectedTargetPlugin = pluginList.SelectMany(item => item.GetType().GetInterfaces().Where(Contract.ContractManager.Contains).Select(subItem => subItem.Name + ".").Where(pattern.StartsWith), (plugin, prefix) => new { Plugin = plugin, Prefix = prefix }).FirstOrDefault();

            if(selectedTargetPlugin != null)
            {
                var shortPattern = pattern.Substring(selectedTargetPlugin.Prefix.Length);

                return selectedTargetPlugin.Plugin.GetItemList(shortPattern, metadataFilter);
            }

            // Without a matching prefix, every settings plug-in gets the full pattern. Distinct
            // keeps the first item seen for each name, so plug-in order decides which duplicate is
            // kept.
            return pluginList.SelectMany(item => item.GetItemList(pattern, metadataFilter), (plugin, settingsItem) => settingsItem).Distinct(new PluginSettingsItemComparer()).ToList().AsReadOnly();
        }

        private void Execute(ContractSettings.SettingsName name, Action<IPluginSettings> pluginAction, Action generalAction)
        {
            Execute(name, Torritix.Asimov.FrameworkCore.ObjectExtension.System_Action.Default<IPluginSettings, bool>(pluginAction), Torritix.Asimov.FrameworkCore.ObjectExtension.System_Action.Default<bool>(generalAction));
        }

        private TResult Execute<TResult>(ContractSettings.SettingsName name, Func<IPluginSettings, TResult> pluginAction, Func<TResult> generalAction)
        {
            ValidateName(ref name);

            // The name has at least one part here because ValidateName throws on zero parts. An
            // empty first part selects the general store.
            var contractName = name[0];

            if(contractName != string.Empty)
            {
                var settings = FindPluginSettings(contractName);

                return pluginAction.Invoke(settings);
            }
            
            return generalAction.Invoke();
        }

        private void ValidateName(ref ContractSettings.SettingsName name)
        {
            if(name.PartCount == 0)
            {
                throw new ArgumentException("Name must not be empty");
            }
        }

        private IPluginSettings FindPluginSettings(string contractName)
        {
            // An implementer that is not IPluginSettings ends in PluginSettingsMissingException
            // instead of a null result.
            if (_Storage.FindPluginByContractName(contractName, true) is IPluginSettings settings)
            {
                return settings;
            }
            throw new PluginSettingsMissingException("\"" + contractName + "\" contract implementer does not implement \"" + typeof(IPluginSettings).Name + "\"");
        }

        /// <summary>
        /// Items are equal by Name only, so same-named items from different plug-ins count as
        /// duplicates. A null item hashes to 0.
        /// </summary>
        private sealed class PluginSettingsItemComparer : EqualityComparer<ContractSettings.SettingsItem>
        {
            public override bool Equals(ContractSettings.SettingsItem x, ContractSettings.SettingsItem y)
            {
                return Equals(x?.Name, y?.Name);
            }

            public override int GetHashCode(ContractSettings.SettingsItem obj)
            {
                return (obj == null) ? 0 : obj.Name.GetHashCode();
            }
        }
    }
}
