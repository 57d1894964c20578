/*
 * Provides the ITest plugin the tests drive, with its settings, texts and two static settings
 * classes. Each lifecycle override of TestPlugin calls Record, which appends "plugin " plus the
 * call name to the shared Calls list, so a test can compare the exact order of callbacks. Its
 * settings come from CreateSettingsHandler, whose proxy items read and write static fields, and
 * from TestPluginSettings, which adds Override.Value and can add a second Proxy.Value. All
 * switches are static fields, so they hold across tests until one resets them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Notification;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Contract.Toast;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Settings;

namespace Torritix.Tests.Plugin.Test
{
    /// <summary>
    /// The ITest plugin of the tests: it records each call in <see cref="Calls" /> and serves a
    /// proxy item and two static settings classes.
    /// </summary>
    [PluginInfo("0b6d5f7e-3c1a-4e7b-9a53-2f1e8c4d6a10", "Test", "1.2.3", "Plugin of the framework's tests")]
    public sealed class TestPlugin : Plugin<TestPlugin>, ITest
    {
        /// <summary>
        /// Every call the plugin and its add-on principle heard, in order.
        /// </summary>
        public static readonly List<string> Calls = new List<string>();

        /// <summary>
        /// Read and written by both the Proxy.Value and Proxy.Inactive items, so a change through
        /// one shows in the other; it starts at 1.
        /// </summary>
        public static object ProxyValue = 1;

        /// <summary>
        /// Returned by the activity delegate of Proxy.Inactive; false by default.
        /// </summary>
        public static bool IsProxyActive;

        /// <summary>
        /// OnActivate records its call before it throws, so a failed activation still leaves
        /// "plugin OnActivate" in Calls but never sets PluginStateInfo to Active.
        /// </summary>
        public static bool ThrowOnActivate;

        /// <summary>
        /// What a change of the Proxy.Refused item returns.
        /// </summary>
        public static Result RefusedResult;

        /// <summary>
        /// Makes every Record throw after it has added its entry, so each failing callback still
        /// shows in Calls.
        /// </summary>
        public static bool ThrowOnCall;

        public TestPlugin(IAgent agent) : base(agent)
        {
        }

        public void StartNotifying(NotifyingActivationMode activationMode, NotifyingMode notifyingMode)
        {
            EnableNotifying(activationMode, notifyingMode);
        }

        public void StopNotifying()
        {
            DisableNotifying();
        }

        protected override IPluginSettingsWirable CreateSettings()
        {
            // The settings get the same Storage and CommandRouter as the plugin, and a new
            // TestLocalization from CreateSettingsLocalization.
            return new TestPluginSettings(Storage, CommandRouter, CreateSettingsLocalization());
        }

        protected override ISettingsLocalization CreateSettingsLocalization()
        {
            return new TestLocalization();
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            // Proxy.Refused ignores the value it is given and returns RefusedResult, and its
            // getter always gives 0; Proxy.Inactive differs from Proxy.Value only by its extra
            // delegate, which returns IsProxyActive.
            return new SettingsRequestHandler[]
            {
                new ProxySettingsHandler(new[]
                {
                    new ProxySettingsItem(new SettingsName("Proxy.Value"), value => ProxyValue = value, () => ProxyValue, new SettingsMetadata("A value kept by the plugin", null, false, false, false)),
                    new ProxySettingsItem(new SettingsName("Proxy.Refused"), value => RefusedResult, () => 0, new SettingsMetadata("An item whose changes return RefusedResult", null, false, false, false)),
                    new ProxySettingsItem(new SettingsName("Proxy.Inactive"), value => ProxyValue = value, () => ProxyValue, () => IsProxyActive, new SettingsMetadata("An item that is active only at times", null, false, false, false)),
                }),
                new StaticSettingsHandler<TestSettings>(),
                new StaticSettingsHandler<RootedSettings>(false),
            };
        }

        protected override void OnStart()
        {
            Record("OnStart");
        }

        protected override void OnActivate()
        {
            Record("OnActivate");
            if (ThrowOnActivate)
            {
                throw new InvalidOperationException("Activation fails");
            }
            PluginStateInfo = PluginStateInfo.Active;
        }

        protected override void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            // Null args become an empty array, so Join gives an empty string; for eventType
            // "Addon" with no args the entry is "plugin OnNotification Addon " with a trailing
            // space, as the binding test expects.
            Record("OnNotification " + eventType + " " + string.Join(", ", args ?? new NotificationArgument[0]));
        }

        protected override void OnNotify(AgentNotification code)
        {
            Record("OnNotify " + code);
        }

        protected override void OnUserAction(ActionInfo actionInfo)
        {
            Record("OnUserAction");
        }

        protected override void OnDeactivate()
        {
            Record("OnDeactivate");
        }

        protected override void OnStop()
        {
            Record("OnStop");
        }

        protected override void OnPluginStateChanged(Torritix.Enterprise.Client.Framework.Agent.PluginStateChangedEventArgs e)
        {
            // Records the state the plugin moved to, such as "OnPluginStateChanged Active".
            Record("OnPluginStateChanged " + e.ValueTo.State);
        }

        private static void Record(string call)
        {
            // The lock pairs with the tests' own lock on Calls when they clear it.
            lock (Calls)
            {
                Calls.Add("plugin " + call);
            }
            // The throw comes after the add, so the call is logged whether or not it fails.
            if (ThrowOnCall)
            {
                throw new InvalidOperationException(call + " fails");
            }
        }
    }

    /// <summary>
    /// The plugin's settings with one item of its own, Override.Value, and, while IsDuplicating,
    /// a second Proxy.Value in its lists.
    /// </summary>
    public sealed class TestPluginSettings : PluginSettings<TestPlugin>
    {
        private static readonly SettingsName OVERRIDE_NAME = new SettingsName("Override.Value");

        private const string DESCRIPTION = "An item of the plugin's settings";

        public static object OverrideValue = "Overridden";

        public static bool IsDuplicating;

        public TestPluginSettings(IPluginStorage storage, IPluginCommandRouter commandRouter, ISettingsLocalization settingsLocalization)
            : base(storage, commandRouter, settingsLocalization)
        {
        }

        /// <summary>
        /// Only Override.Value is stored here, and that change always succeeds; every other name
        /// goes to the base class.
        /// </summary>
        protected override Result OnSetValue(SettingsName name, object value)
        {
            if (name != OVERRIDE_NAME)
            {
                return base.OnSetValue(name, value);
            }
            OverrideValue = value;
            return SettingsChangeResult.Success();
        }

        protected override SettingsItem OnGetItem(SettingsName name)
        {
            // Override.Value is built from the static OverrideValue; any other name is looked up
            // by the base class.
            return name == OVERRIDE_NAME ? CreateItem(OVERRIDE_NAME, OverrideValue) : base.OnGetItem(name);
        }

        protected override IReadOnlyList<SettingsItem> OnGetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
        {
            var items = new List<SettingsItem>();
            // The pattern becomes a regex by escaping it, turning each escaped "*" into ".+?" and
            // anchoring both ends: "Override.*" gives "^Override\..+?$" and matches, while
            // "Override.Value*" needs at least one more character and does not. A null filter lets
            // the item through; otherwise the filter sees this item's metadata.
            if (Regex.IsMatch(OVERRIDE_NAME, "^" + Regex.Escape(pattern).Replace("\\*", ".+?") + "$")
                && (metadataFilter == null || metadataFilter(new SettingsBaseItemMetadata(DESCRIPTION, null, false, false, false))))
            {
                items.Add(CreateItem(OVERRIDE_NAME, OverrideValue));
            }
            // The duplicate is added whatever the pattern and filter are, and carries the same
            // name as the proxy handler's Proxy.Value item, with value 0.
            if (IsDuplicating)
            {
                items.Add(CreateItem(new SettingsName("Proxy.Value"), 0));
            }
            // The base class's list is not called here, so only these items are returned.
            return items;
        }

        private SettingsItem CreateItem(SettingsName name, object value)
        {
            return SettingsItemBuilder.Create(SettingsOwner.Plugin, name, value, DESCRIPTION, null, false, false, false);
        }
    }

    /// <summary>
    /// The plugin's own texts of its items.
    /// </summary>
    public sealed class TestLocalization : ISettingsLocalization
    {
        public LocalizedSettingsItem Get(SettingsName name)
        {
            // Only Proxy.Value has texts, with the value "1" shown as "One"; every other name
            // gives null.
            return name == new SettingsName("Proxy.Value")
                ? new LocalizedSettingsItem("Proxy value", "A value kept by the plugin", new Dictionary<string, string> { { "1", "One" } })
                : null;
        }
    }

    /// <summary>
    /// Static settings served without their class name.
    /// </summary>
    public sealed class TestSettings : Torritix.Asimov.Configuration.Config<TestSettings>
    {
        public static Torritix.Asimov.Configuration.ConfigValue<int> Port
        {
            get { return Get(8080, new SettingsMetadata("Port of the test service", null, false, false, false)); }
            set { Set(value); }
        }

        public static Torritix.Asimov.Configuration.ConfigValue<NetworkType> Network
        {
            get { return Get(NetworkType.Wifi, new SettingsMetadata("Network of the test service", new[] { "Wifi", "Ethernet" }, false, false, false)); }
            set { Set(value); }
        }

        public static Torritix.Asimov.Configuration.ConfigValue<double> Ratio
        {
            get { return Get(0.5, new SettingsMetadata("Ratio of the test service", new[] { "0.5", "1.5" }, false, false, false)); }
            set { Set(value); }
        }
    }

    /// <summary>
    /// Static settings served under their class name.
    /// </summary>
    public sealed class RootedSettings : Torritix.Asimov.Configuration.Config<RootedSettings>
    {
        public static Torritix.Asimov.Configuration.ConfigValue<string> Mode
        {
            get { return Get("Normal", new SettingsMetadata("Mode of the test service", null, false, false, false)); }
            set { Set(value); }
        }
    }
}
