/*
 * Serves a fixed set of proxy settings items for a plug-in aggregator and keeps their metadata
 * overrides in an XML file under the local application data path. When the handler is added, it
 * derives the file name from the contract name, applies existing Property entries to matching
 * items and creates a delayed saver. Set, get and list calls then resolve names through a
 * dictionary built from the items. A metadata change rewrites the item's Property element under a
 * lock on the document and schedules a save. The save snapshots the document under the same lock
 * and replaces the file through a temporary copy.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Collections.Generic;
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.FrameworkCore.Serialization;
using Torritix.Asimov.FrameworkCore.Threading;
using Torritix.Asimov.Logger;
using Torritix.Enterprise.Client.Framework.Configuration;
using Contract = Torritix.Enterprise.Client.Framework.Contract;
using ContractSettings = Torritix.Enterprise.Client.Framework.Contract.Settings;
using Scheduler = Torritix.Enterprise.Client.Framework.Scheduler;
using Request = Torritix.Enterprise.Client.Framework.Request;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public class ProxySettingsHandler : SettingsRequestHandler
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(ProxySettingsHandler));

        private static readonly TimeSpan SAVE_DELAY = TimeSpan.FromSeconds(1);

        /// <summary>
        /// Kept in constructor order for listing, while the map below serves single-name lookups
        /// over the same items.
        /// </summary>
        private readonly ProxySettingsItem[] _ItemArray;

        private readonly string _MetadataRootName;

        /// <summary>
        /// Built with ToDictionary, so two items with the same name make the constructor throw
        /// ArgumentException.
        /// </summary>
        private readonly Dictionary<ContractSettings.SettingsName, ProxySettingsItem> _SettingsItemMap;

        private XDocument _Document;

        private DelayedSave _DelayedSave;

        private string _FilePathName;

        private string _TemporaryPathName;

        public ProxySettingsHandler(ProxySettingsItem[] proxyItemArray, string metadataRootName = null)
        {
            _ItemArray = proxyItemArray;

            _MetadataRootName = metadataRootName;

            _SettingsItemMap = proxyItemArray.ToDictionary(item => item.Name, item => item);
        }

        protected internal sealed override void OnAdded(IPluginSettingsAggregator aggregator)
        {
            base.OnAdded(aggregator);

            var contractName = aggregator.ContractName;

            var valueBuilder = new StringBuilder();

            // Example: contract "IPrinter" with root name "Queue" gives
            // "Printer.Queue.Proxy.metadata", and without a root name it gives
            // "Printer.Proxy.metadata". Only one leading "I" is dropped.
            valueBuilder.Append(contractName.StartsWith("I") ? contractName.Substring(1) : contractName);

            if (!string.IsNullOrEmpty(_MetadataRootName))
            {
                valueBuilder.Append('.');
                
                valueBuilder.Append(_MetadataRootName);
            }

            valueBuilder.Append(".Proxy.metadata");

            var fileName = ApplicationData.GetLocalPathName(valueBuilder.ToString());

            if (File.Exists(fileName))
            {
                _Document = XDocument.Load(fileName);

                var rootNode = _Document.Root;

                if (rootNode != null)
                {
                    var propertyList = rootNode.Elements("Property");

                    foreach (var propertyNode in propertyList)
                    {
                        // Property elements whose Name matches no proxy item are skipped but stay
                        // in the document, so they are written back on the next save.
                        if (_SettingsItemMap.TryGetValue(new ContractSettings.SettingsName((string) propertyNode.Attribute("Name")), out var settingsItem))
                        {
                            var metadata = new XDeserializer(propertyNode).ReadValue<SettingsMetadata>(settingsItem.Name);

                            // Loaded metadata replaces the item's description, supported values
                            // and read-only, internal and locked flags.
                            settingsItem.Metadata = settingsItem.Metadata.Update(metadata.Description, metadata.SupportedValues, metadata.IsReadOnly, metadata.IsInternal, metadata.IsLocked);
                        }
                    }
                }
            }
            else
            {
                var rootNode = new XElement("ProxyMetadata", new XAttribute("ContractName", contractName));

                // The file name ignores an empty root name, but this adds the RootName attribute
                // for any non-null value, including an empty one.
                if(_MetadataRootName != null)
                {
                    rootNode.Add(new XAttribute("RootName", _MetadataRootName));
                }

                _Document = new XDocument(rootNode);
            }

            _FilePathName = fileName;

            _TemporaryPathName = fileName + ".tmp";

            // Created only after both paths are set, because the save reads them from this handler
            // when it fires.
            _DelayedSave = new DelayedSave(this);
        }

        protected internal sealed override void OnRemoved(IPluginSettingsAggregator aggregator)
        {
            // Cancels a pending save before the paths it would use are cleared.
            _DelayedSave.Cancel();

            _DelayedSave = null;

            _FilePathName = null;

            _TemporaryPathName = null;

            base.OnRemoved(aggregator);
        }

        protected internal sealed override Contract.Result OnSetValue(ContractSettings.SettingsName name, object value)
        {
            if(_SettingsItemMap.TryGetValue(name, out var settingsItem))
            {
                // Known but inactive items throw InactivePropertyException. Names not in the map
                // return null.
                if (!settingsItem.IsActive())
                {
                    throw InactivePropertyException.Create(name);
                }

                return settingsItem.SetValue(value);
            }

            return null;
        }

        protected internal sealed override Contract.Result OnSetMetadata(ContractSettings.SettingsName name, ContractSettings.SettingsBaseItemMetadata metadata)
        {
            if (_SettingsItemMap.TryGetValue(name, out var settingsItem))
            {
                // The save takes the same lock, so its snapshot never sees the document between
                // the remove and the add below.
                lock (_Document)
                {
                    var rootNode = _Document.Root;

                    if(rootNode != null)
                    {
                        // Removing every Property element with this name first leaves at most one
                        // entry per name, even if the loaded file held several.
                        rootNode.Elements("Property").Where(item => (string) item.Attribute("Name") == name).Remove();

                        var propertyNode = new XElement("Property", new XAttribute("Name", name));

                        // The stored entry holds the item's current metadata merged with the given
                        // one, not only the given fields.
                        var newMetadata = settingsItem.Metadata.Update(metadata);

                        new XSerializer(propertyNode).Write(name, newMetadata);

                        rootNode.Add(propertyNode);

                        // The file write happens later on the delayed task, after SAVE_DELAY, not
                        // within this call.
                        _DelayedSave.Start(SAVE_DELAY);

                        settingsItem.Metadata = newMetadata;

                        return ContractSettings.SettingsChangeResult.Success();
                    }
                    
                    var text = "Unable to find document root for storing proxy settings metadata and to update the document";
                    
                    _Logger.Warn(text);
                    
                    return ContractSettings.SettingsChangeResult.Fail(Contract.FailCode.RequiredPartNotFound, new Contract.DisplayableValue<string>(text));
                }
            }

            return null;
        }

        protected internal sealed override ContractSettings.SettingsItem OnGetItem(ContractSettings.SettingsName name)
        {
            if(_SettingsItemMap.TryGetValue(name, out var settingsItem))
            {
                if (!settingsItem.IsActive())
                {
                    throw InactivePropertyException.Create(name);
                }

                return SettingsItemBuilder.Create(settingsItem);
            }

            return null;
        }

        protected internal override IReadOnlyList<ContractSettings.SettingsItem> OnGetItemList(string pattern, Predicate<ContractSettings.SettingsBaseItemMetadata> metadataFilter)
        {
            // '*' becomes ".+?" and so needs at least one character, and '?' matches exactly one,
            // anchored at both ends. Example: "Net*" matches "Network" but not "Net".
            var regexPattern = "^" + Regex.Escape(pattern).Replace("\\*", ".+?").Replace("\\?", ".") + "$";

            var regex = new Regex(regexPattern, RegexOptions.Compiled);

            if(metadataFilter == null)
            {
                metadataFilter = item => true;
            }

            // Unlike OnGetItem, this drops inactive items instead of throwing. A null filter was
            // replaced above by one that accepts every item.
            return _ItemArray.Where(item => regex.Match(item.Name).Success && metadataFilter(item.Metadata.ToSettingsBaseItemMetadata())).Where(item => item.IsActive()).Select(item => SettingsItemBuilder.Create(item)).ToList().AsReadOnly();
        }

        private sealed class DelayedSave : DelayedTask
        {
            private readonly ProxySettingsHandler _Owner;

            public DelayedSave(ProxySettingsHandler owner)
            {
                _Owner = owner;
            }

            protected override void OnFire(object objState)
            {
                XDocument copyDocument;
                
                lock(_Owner._Document)
                {                    
                    // Copies the document under the owner's lock so that the file write below runs
                    // without holding it.
                    copyDocument = new XDocument(_Owner._Document);
                }

                using (var stream = File.Open(_Owner._TemporaryPathName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    copyDocument.Save(stream);
                }

                // The full document goes to the temporary file first. The old file is then deleted
                // and the temporary one moved into its place.
                File.Delete(_Owner._FilePathName);

                File.Move(_Owner._TemporaryPathName, _Owner._FilePathName);
            }
        }
    }
}
