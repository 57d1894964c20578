/*
 * Turns stored, proxy or raw settings data into displayable settings items that pair each
 * invariant name, value, description and supported value with display text. Stored items have
 * their value and flag functions evaluated through a modifier context built from the aggregated
 * settings. Proxy items supply plain values. Every path ends in the raw-field Create. It looks up
 * localization by owner, puts the builder's contract name in front of the name when needed, and
 * falls back to plain ToString text when there is no localization.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Torritix.Asimov.Logger;
using Contract = Torritix.Enterprise.Client.Framework.Contract;
using ContractSettings = Torritix.Enterprise.Client.Framework.Contract.Settings;
using Scheduler = Torritix.Enterprise.Client.Framework.Scheduler;
using Request = Torritix.Enterprise.Client.Framework.Request;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public class SettingsItemBuilder
    {
        private readonly IAggregatedSettings _AggregatedSettings;
        
        private readonly string _ContractName;

        /// <summary>
        /// Always created here, and consulted before the optional custom localization for Central
        /// and Component items.
        /// </summary>
        private readonly ISettingsLocalization _CentralLocalization;

        private readonly ISettingsLocalization _CustomLocalization;

        public SettingsItemBuilder(IAggregatedSettings aggregatedSettings, string contractName, ISettingsLocalization settingsLocalization = null)
        {
            _AggregatedSettings = aggregatedSettings;

            _ContractName = contractName;

            _CentralLocalization = new SettingsLocalization();

            _CustomLocalization = settingsLocalization;
        }

        internal ContractSettings.SettingsItem Create(PersistentSettingsItem persistentItem)
        {
            var modifierContext = new SettingsModifierContext(_AggregatedSettings, persistentItem);

            // Each of the four functions runs separately through Execute, so a failure in any of
            // them stops building the item and reaches the caller.
            return Create(
                ContractSettings.SettingsOwner.Central, 
                persistentItem.Name, 
                Execute(() => persistentItem.ValueFunction(modifierContext), nameof(persistentItem.ValueFunction)),
                persistentItem.Metadata.Description, 
                persistentItem.Metadata.SupportedValues, 
                Execute(() => persistentItem.Metadata.IsReadOnlyFunction(modifierContext), nameof(persistentItem.Metadata.IsReadOnlyFunction)), 
                Execute(() => persistentItem.Metadata.IsInternalFunction(modifierContext), nameof(persistentItem.Metadata.IsInternalFunction)), 
                Execute(() => persistentItem.Metadata.IsLockedFunction(modifierContext), nameof(persistentItem.Metadata.IsLockedFunction)));
        }

        public ContractSettings.SettingsItem Create(ProxySettingsItem proxyItem)
        {
            // Proxy items supply their current value and stored metadata flags directly, with
            // Plugin ownership.
            var value = proxyItem.GetValue();

            return Create(ContractSettings.SettingsOwner.Plugin, proxyItem.Name, value, proxyItem.Metadata.Description, proxyItem.Metadata.SupportedValues, proxyItem.Metadata.IsReadOnly, proxyItem.Metadata.IsInternal, proxyItem.Metadata.IsLocked);
        }

        public ContractSettings.SettingsItem Create(ContractSettings.SettingsOwner owner, ContractSettings.SettingsName name, object value, string description, string[] supportedValues, bool isReadOnly, bool isInternal, bool isLocked)
        {
            if(name.IsEmpty)
            {
                throw new ArgumentException("Settings name must not be empty", nameof(name));
            }

            LocalizedSettingsItem localizedSettingsItem;

            switch(owner)
            {
                case ContractSettings.SettingsOwner.Central:
                case ContractSettings.SettingsOwner.Component:
                    // Central and component items try the built-in localization first, then the
                    // custom one. Plug-in items use only the custom one.
                    localizedSettingsItem = _CentralLocalization.Get(name) ?? _CustomLocalization?.Get(name);
                    break;
                case ContractSettings.SettingsOwner.Plugin:
                    localizedSettingsItem = _CustomLocalization?.Get(name);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(owner), owner, null);
            }
            
            // The localization lookup above used the name before this step. A non-empty first part
            // that differs from the builder's contract name gets the contract name put in front.
            // An empty first part leaves the name unchanged.
            var contractName = name[0];

            if(contractName != string.Empty && contractName != _ContractName)
            {
                name = new ContractSettings.SettingsName(_ContractName, name);
            }

            string nameText;

            string descriptionText;

            string valueText;

            IEnumerable<string> supportedValueTextList;

            if (localizedSettingsItem != null)
            {
                nameText = localizedSettingsItem.Name;

                descriptionText = localizedSettingsItem.Description;

                if(value != null)
                {
                    // With a ValueMap, the value's ToString text is looked up in the map, and the
                    // ToString text itself is shown when it has no entry. Without a map, the plain
                    // ToString text is used.
                    valueText = (localizedSettingsItem.ValueMap != null) ? MapToText(value) : value.ToString();
                }
                else
                {
                    valueText = null;
                }

                supportedValueTextList = (localizedSettingsItem.ValueMap != null) ? supportedValues?.Select(MapToText) : supportedValues?.Select(item => item.ToString());
            }
            else
            {
                nameText = name;

                valueText = value?.ToString();

                descriptionText = description;

                supportedValueTextList = supportedValues?.Select(item => item?.ToString());
            }

            // The given description stays as the invariant part, with the localized one as display
            // text. Supported values are zipped with their texts and stay null when none were
            // given.
            return new ContractSettings.SettingsItem(owner, new Contract.DisplayableValue<ContractSettings.SettingsName>(name, nameText), new Contract.DisplayableValue<object>(value, valueText), new ContractSettings.SettingsItemMetadata(new Contract.DisplayableValue<string>(description, descriptionText), supportedValues?.Zip(supportedValueTextList, (left, right) => new Contract.DisplayableValue<string>(left, right)).ToArray(), isReadOnly, isInternal, isLocked));

            string MapToText(object val)
            {
                // Example: a value 3 with a map entry for "3" shows that entry's text, and with no
                // entry it shows "3".
                return localizedSettingsItem.ValueMap.TryGetValue(val.ToString(), out var valueMapItem) ? valueMapItem : val.ToString();
            }
        }
        
        private T Execute<T>(Func<T> method, string functionName)
        {
            try
            {
                // Each function runs inside a new request context, which is disposed whether the
                // function returns or throws.
                using (Request.RequestContext.Create())
                {
                    return method();
                }
            }
            catch(Exception)
            {
                // With a debugger attached, execution breaks here before the original exception is
                // rethrown unchanged.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    System.Diagnostics.Debugger.Break();
                }
                throw;
            }
        }
    }
}
