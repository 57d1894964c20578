/*
 * Serves plugin settings backed by a single config type TSettings. OnCreate binds that type to an
 * XML file named after the contract and the settings type. Get and set calls turn a SettingsName
 * into a dot path and go through Config<TSettings>, returning null when the name does not map or
 * the path does not exist. Listing exports the config through SettingsExporter. The lifecycle
 * overrides call SettingsProxy<TSettings> around the base handler calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Text;

using Torritix.Asimov.Configuration;
using Torritix.Asimov.Configuration.Selector;
using Torritix.Asimov.Configuration.Storage;
using Torritix.Asimov.FrameworkCore.IO;

using Torritix.Enterprise.Client.Framework.Configuration;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;


namespace Torritix.Enterprise.Client.Framework.Settings
{
    public sealed class StaticSettingsHandler<TSettings> : SettingsRequestHandler
        where TSettings : Config<TSettings>, IConfig, new()
    {
        public StaticSettingsHandler(Boolean skipRootClassName = true)
        {
            // Defaults to true, so names are used as config paths without a leading type-name
            // part.
            _SkipRootClassName = skipRootClassName;
        }

        protected internal override void OnCreate(IPluginSettingsAggregator aggregator)
        {
            base.OnCreate(aggregator);

            string name = aggregator.ContractName;
            if (name.StartsWith("I"))
            {
                name = name.Substring(1);
            }

            StringBuilder fileName = new StringBuilder();
            {
                fileName.Append(name);
                fileName.Append('.');

                fileName.Append(typeof(TSettings).Name);
                fileName.Append(".cfg");
            }

            string localFileName = ApplicationData.GetLocalPathName(fileName.ToString());

            var configStorageList = new ConfigStorage[] { new XmlFileStorage(localFileName) };
            var configSelector = new FirstReadLastWriteSelector(configStorageList);

            ConfigManager.Configure(typeof(TSettings), configSelector, true);
        }

		#region SettingsRequestHandler

		protected internal override void OnAdding(IPluginSettingsAggregator aggregator)
        {
            // The proxy is told about adding and added before the base handler runs, and about
            // removing and removed after it, so its calls wrap the base calls.
            SettingsProxy<TSettings>.OnAdding();
            base.OnAdding(aggregator);
        }
        protected internal override void OnAdded(IPluginSettingsAggregator aggregator)
        {
            SettingsProxy<TSettings>.OnAdded();
            base.OnAdded(aggregator);

        }
        protected internal override void OnRemoving(IPluginSettingsAggregator aggregator)
        {
            base.OnRemoving(aggregator);
            SettingsProxy<TSettings>.OnRemoving();
        }
        protected internal override void OnRemoved(IPluginSettingsAggregator aggregator)
        {
            base.OnRemoved(aggregator);
            SettingsProxy<TSettings>.OnRemoved();
        }

        protected internal override Result OnSetValue(SettingsName name, object value)
        {
            Result result = null;

            var configPath = TranslateName(name);
            if(configPath.HasValue && Config<TSettings>.Exists(configPath.Value))
            {

                // A null result from SetValue counts as success. A null return from this method
                // means the name did not resolve to an existing path.
                result = Config<TSettings>.SetValue(configPath.Value, value)
                       ?? SettingsChangeResult.Success();
                
            }

            return result;
        }

        protected internal override Result OnSetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
        {

            Result result = null;

            var configPath = TranslateName(name);
            if(configPath.HasValue && Config<TSettings>.Exists(configPath.Value))
            {
                

                // The cast throws if the stored metadata is not SettingsMetadata. Update's result
                // is what gets written back.
                SettingsMetadata updated = (SettingsMetadata)Config<TSettings>.GetMetadata(configPath.Value);

                result = Config<TSettings>.SetMetadata(configPath.Value, updated.Update(metadata))
                         ?? SettingsChangeResult.Success();
                
            }

            return result;
        }

        
        protected internal override SettingsItem OnGetItem(SettingsName name)
        {
            SettingsItem result = null;

            var configPath = TranslateName(name);
            if(configPath.HasValue && Config<TSettings>.Exists(configPath.Value))
            {
                object value = Config<TSettings>.GetValue(configPath.Value);
                ConfigMetadata configMetadata = Config<TSettings>.GetMetadata(configPath.Value);


                // An existing path whose metadata is of another type throws rather than returning
                // null.
                if(configMetadata is SettingsMetadata settingsMetadata)
                {
                    result = SettingsItemBuilder.Create(SettingsOwner.Component, 
                                                        name, 
                                                        value,
                                                        settingsMetadata.Description,
                                                        settingsMetadata.SupportedValues,
                                                        settingsMetadata.IsReadOnly,
                                                        settingsMetadata.IsInternal,
                                                        settingsMetadata.IsLocked);
                }
                else
                {
                    throw new ArgumentException("\"" + configMetadata.GetType().FullName + "\" type does not match expected \"" + typeof(SettingsMetadata).FullName + "\" config metadata type");
                }
                
            }

            return result;
        }
        protected internal override IReadOnlyList<SettingsItem> OnGetItemList(String pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
        {
            List<SettingsItem> result = new List<SettingsItem>();

            if (metadataFilter == null)
            {
                // A null filter becomes accept-all, so the exporter can call it without a check.
                metadataFilter = item => true;
            }

            var exporter = new SettingsExporter(pattern, metadataFilter, SettingsItemBuilder, result, _SkipRootClassName);

            // The exporter appends matching items into result during the export, which is why
            // result is returned after the call.
            ConfigManager.Export(typeof(TSettings), exporter, true);

            return result;
        }
        #endregion SettingsRequestHandler

        #region internal

        
        ///<summary>
        ///     Converts name from DCF to internal name for settings save.
        ///</summary>
        private Path<Dot>? TranslateName(SettingsName name)
        {
            // With _SkipRootClassName set, the whole name is the path. Otherwise the first part
            // must equal the TSettings type name and is dropped. For example, with FooSettings,
            // parts FooSettings and Timeout become Timeout, and a name starting with any other
            // part gives null.
            if (_SkipRootClassName)
            {
                return new Path<Dot>(name);
            }
            if (name.PartCount > 0 && typeof(TSettings).Name == name.FirstPart)
            {
                return new Path<Dot>(name).Subpath(1);
            }

            return null;
        }

        #endregion internal


        private readonly Boolean _SkipRootClassName;
        private static readonly Torritix.Asimov.Logger.ILog _Logger = Torritix.Asimov.Logger.LogManager.GetLogger(typeof(StaticSettingsHandler<TSettings>));
    }
}
