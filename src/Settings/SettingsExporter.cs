/*
 * Collects settings items while a configuration walker reports scopes and properties. Each scope
 * entered extends a current name, and each property builds a full settings name from it.
 * Properties that match become Central-owned items appended to a list the caller supplies. Enter
 * and exit calls must be balanced, since exiting drops the last name part whatever name is passed.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using Torritix.Asimov.Configuration;
using Torritix.Asimov.Configuration.Transform;
using Torritix.Enterprise.Client.Framework.Configuration;
using Contract = Torritix.Enterprise.Client.Framework.Contract;
using ContractSettings = Torritix.Enterprise.Client.Framework.Contract.Settings;
using Scheduler = Torritix.Enterprise.Client.Framework.Scheduler;
using Request = Torritix.Enterprise.Client.Framework.Request;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public sealed class SettingsExporter : IConfigExporter
    {
        private readonly Regex _PatternRegex;

        private readonly Predicate<ContractSettings.SettingsBaseItemMetadata> _MetadataFilter;

        private readonly SettingsItemBuilder _SettingsItemBuilder;

        /// <summary>
        /// Owned by the caller. This exporter only appends to it and never clears it.
        /// </summary>
        private readonly List<ContractSettings.SettingsItem> _ItemList;

        /// <summary>
        /// When true, the first part of the scope name is left out of every settings name.
        /// </summary>
        private readonly bool _SkipRootClassName;

        private ContractSettings.SettingsName _ScopeName;

        public SettingsExporter(string pattern, Predicate<ContractSettings.SettingsBaseItemMetadata> metadataFilter, SettingsItemBuilder itemBuilder, List<ContractSettings.SettingsItem> itemList, bool skipRootClassName = true)
        {
            if(pattern == null)
            {
                throw new ArgumentNullException(nameof(pattern));
            }

            if(pattern == string.Empty)
            {
                throw new ArgumentException("Name pattern must not be empty");
            }

            if(metadataFilter == null)
            {
                throw new ArgumentNullException(nameof(metadataFilter));
            }

            if(itemBuilder == null)
            {
                throw new ArgumentNullException(nameof(itemBuilder));
            }

            if(itemList == null)
            {
                throw new ArgumentNullException(nameof(itemList));
            }

            // '*' becomes ".+?" and '?' becomes '.', anchored at both ends, so "Net*" matches
            // "Network" but not "Net".
            var regexPattern = "^" + Regex.Escape(pattern).Replace("\\*", ".+?").Replace("\\?", ".") + "$";

            _PatternRegex = new Regex(regexPattern, RegexOptions.Compiled);
            
            _MetadataFilter = metadataFilter;

            _SettingsItemBuilder = itemBuilder;
            
            _ItemList = itemList;

            _SkipRootClassName = skipRootClassName;
        }

        public void Start()
        {
        }

        public void EnterScope(string scopeName)
        {
            _ScopeName = new ContractSettings.SettingsName(_ScopeName, scopeName);
        }

        public void Add(string propertyName, Type valueType, object propertyValue, bool isDefault, ConfigMetadata configMetadata)
        {
            if(configMetadata is SettingsMetadata metadata)
            {
                // Example with skipping on: scopes "Root" then "Net" and property "Proxy" give a
                // name with the parts "Net" and "Proxy" after TrimStart. With skipping off, "Root"
                // stays as the first part.
                var settingsName = new ContractSettings.SettingsName(_SkipRootClassName ? _ScopeName.TrimStart().SubName(1) : _ScopeName.TrimStart(), propertyName).TrimStart();

                if (_PatternRegex.Match(settingsName).Success && _MetadataFilter(metadata.ToSettingsBaseItemMetadata()))
                {
                    // The flags are copied as stored values. Every item here has Central
                    // ownership, so the builder tries its central localization first.
                    var settingsItem = _SettingsItemBuilder.Create(ContractSettings.SettingsOwner.Central, settingsName, propertyValue, metadata.Description, metadata.SupportedValues, metadata.IsReadOnly, metadata.IsInternal, metadata.IsLocked);

                    _ItemList.Add(settingsItem);
                }
            }
            else
            {
                // Any other metadata type stops the export with ArgumentException.
                throw new ArgumentException("\"" + configMetadata.GetType().FullName + "\" type does not match expected \"" + typeof(SettingsMetadata).FullName + "\" config metadata type");
            }
        }

        public void ExitScope(string scopeName)
        {
            // Drops the last scope part. The scopeName argument is not compared with it.
            _ScopeName = _ScopeName.SubName(0, _ScopeName.PartCount - 1);
        }

        public void Finish()
        {
        }
    }
}
