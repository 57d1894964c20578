/*
 * Presents one setting whose value lives elsewhere, reading and writing it through delegates
 * supplied at construction and asking another delegate whether the setting is active. Overloads
 * without an activity check default to one that always returns true. A setter that returns nothing
 * is wrapped so that every write reports success.
 */
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public sealed class ProxySettingsItem
    {
        private readonly SetProxyValueDelegate _SetValue;
        private readonly GetProxyValueDelegate _GetValue;
        private readonly IsActivePropertyDelegate _IsActive;

        public SettingsName Name { get; }

        public object GetValue()
        {
            return _GetValue.Invoke();
        }

        public Result SetValue(object value)
        {
            return _SetValue.Invoke(value);
        }

        public bool IsActive()
        {
            return _IsActive.Invoke();
        }

        public SettingsMetadata Metadata
        {
            get;
            // Only code in this assembly can replace the metadata after construction.
            internal set;
        }

        /// <summary>
        /// Chains to the overload that takes an activity check, passing one that always reports
        /// active.
        /// </summary>
        public ProxySettingsItem
        (
            SettingsName name,
            SimpleSetProxyValueDelegate setValue,
            GetProxyValueDelegate getValue,
            SettingsMetadata metadata) : this(name, setValue, getValue, () => true, metadata)
        {
        }

        public ProxySettingsItem
        (
            SettingsName name,
            SetProxyValueDelegate setValue,
            GetProxyValueDelegate getValue,
            SettingsMetadata metadata) : this(name, setValue, getValue, () => true, metadata)
        {
        }

        public ProxySettingsItem
        (
            SettingsName name,
            SimpleSetProxyValueDelegate setValue,
            GetProxyValueDelegate getValue,
            IsActivePropertyDelegate isActive,
            SettingsMetadata metadata)
        {
            this.Name = name;

            // Wraps the simple setter so SetValue still returns a Result; success is reported
            // whenever the setter returns without throwing.
            this._SetValue = (value) => { setValue(value); return SettingsChangeResult.Success(); };
            this._GetValue = getValue;
            this._IsActive = isActive;
            this.Metadata = metadata;
        }

        public ProxySettingsItem
        (
            SettingsName name,
            SetProxyValueDelegate setValue,
            GetProxyValueDelegate getValue,
            IsActivePropertyDelegate isActive,
            SettingsMetadata metadata)
        {
            this.Name = name;

            // Kept as given, so the setter's own Result reaches callers of SetValue.
            this._SetValue = setValue;
            this._GetValue = getValue;
            this._IsActive = isActive;
            this.Metadata = metadata;
        }
    }
}
