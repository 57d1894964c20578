/*
 * Tests the settings object that the test plugin exposes once the agent manager activates the
 * ITest contract. The tests cover how a name is resolved across its sources, how value and
 * metadata changes are refused or applied, which events a change raises, and how the item list
 * merges and filters its sources. Every test works on the same IPluginSettingsWirable held by the
 * static TestPlugin.Instance, so a lock, handler, culture or static switch set for one check is
 * mostly undone in a finally block before other tests in the "Agent" collection run.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Settings;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    /// <summary>
    /// The settings that the test plugin created at its start, after the manager activated it.
    /// </summary>
    [Collection("Agent")]
    public sealed class PluginSettingsTests
    {
        /// <summary>
        /// xUnit builds a new class instance for each test, but this always points at the one
        /// settings object of the static plugin instance.
        /// </summary>
        private readonly IPluginSettingsWirable _Settings;

        public PluginSettingsTests(AgentFixture fixture)
        {
            // Runs before every test, because other tests in the collection deactivate the
            // contract or stop and restart the plugin.
            fixture.Manager.ActivatePlugin(typeof(ITest));
            _Settings = TestPlugin.Instance.PluginSettings;
        }

        private static SettingsName Name(string name)
        {
            return new SettingsName(name);
        }

        [Fact]
        public void NameResolvesInSharedThenContractStorageThenHandlersThenOverride()
        {
            // A bare name is looked up in shared storage first: "InitializationTimeout" comes back
            // under the invariant name ".InitializationTimeout", with no contract prefix.
            Assert.Equal(new SettingsName(".InitializationTimeout"), _Settings.GetItem(Name("InitializationTimeout")).Name.Invariant);
            // AllowedNetworkType comes from contract storage and holds Ethernet, the value that
            // later checks expect to stay unchanged.
            Assert.Equal(NetworkType.Ethernet, _Settings.GetValue(Name("AllowedNetworkType")));
            // Proxy items report the plugin as owner, while Port, served by the static settings
            // handler, reports the component.
            Assert.Equal(SettingsOwner.Plugin, _Settings.GetItem(Name("Proxy.Value")).Owner);
            Assert.Equal(SettingsOwner.Component, _Settings.GetItem(Name("Port")).Owner);
            // The override source reads and writes the static TestPluginSettings.OverrideValue, so
            // an applied set shows up there at once.
            Assert.Equal(TestPluginSettings.OverrideValue, _Settings.GetValue(Name("Override.Value")));
            Assert.Equal(SuccessChangeState.Applied, ((SuccessChangeResult)_Settings.SetValue(Name("Override.Value"), "Changed")).State);
            Assert.Equal("Changed", TestPluginSettings.OverrideValue);

            // An unknown name fails the same way for reading an item and for setting its metadata.
            Assert.Throws<PropertyNotFoundException>(() => _Settings.GetItem(Name("Nothing")));
            Assert.Throws<PropertyNotFoundException>(() => _Settings.SetMetadata(Name("Nothing"), new SettingsBaseItemMetadata(isLocked: true)));
            // Callers must pass the short name: the qualified ".InitializationTimeout" and a
            // default SettingsName are argument errors rather than lookups.
            Assert.Throws<ArgumentException>(() => _Settings.GetItem(Name(".InitializationTimeout")));
            Assert.Throws<ArgumentException>(() => _Settings.GetItem(default(SettingsName)));
        }

        [Fact]
        public void SetValueRefusesLockedItemsAndUnsupportedValues()
        {
            // The lock is removed in the finally block, because other tests write Proxy.Value and
            // would otherwise get PropertyLockedException.
            _Settings.SetMetadata(Name("Proxy.Value"), new SettingsBaseItemMetadata(isLocked: true));
            try
            {
                Assert.True(_Settings.GetItem(Name("Proxy.Value")).Metadata.IsLocked);
                Assert.Throws<PropertyLockedException>(() => _Settings.SetValue(Name("Proxy.Value"), 2));
            }
            finally
            {
                _Settings.SetMetadata(Name("Proxy.Value"), new SettingsBaseItemMetadata(isLocked: false));
            }

            // Neither a string that names no accepted member nor null is applied, and the stored
            // Ethernet is left as it was.
            Assert.Throws<UnsupportedValueException>(() => _Settings.SetValue(Name("AllowedNetworkType"), "Bluetooth"));
            Assert.Throws<UnsupportedValueException>(() => _Settings.SetValue(Name("AllowedNetworkType"), null));
            Assert.Equal(NetworkType.Ethernet, _Settings.GetValue(Name("AllowedNetworkType")));

            // Under de-DE the decimal separator is a comma, so this set passes only if converting
            // 1.5 does not depend on the current culture.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Assert.Equal(SuccessChangeState.Applied, ((SuccessChangeResult)_Settings.SetValue(Name("Ratio"), 1.5)).State);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        [Fact]
        public void ChangingCanCancelAndChangedAndDiagnosticFollowTheResult()
        {
            var changed = new List<object>();
            var diagnostics = new List<Result>();
            // The cancelling handler is attached for one SetValue only, so the next call with the
            // same value goes through.
            ValueChangingEventHandler cancel = (sender, e) => e.Cancel = true;
            ValueChangedEventHandler onChanged = (sender, e) => changed.Add(e.ValueTo);
            ValueChangeDiagnosticEventHandler onDiagnostic = (sender, e) => diagnostics.Add(e.Result);
            _Settings.ValueChanged += onChanged;
            _Settings.ValueChangeDiagnostic += onDiagnostic;
            try
            {
                _Settings.ValueChanging += cancel;
                Result cancelled = _Settings.SetValue(Name("Proxy.Value"), 5);
                _Settings.ValueChanging -= cancel;

                // A cancelled change comes back as a success result in the Cancelled state, not as
                // a failure, and the plugin's value is not touched.
                Assert.Equal(SuccessChangeState.Cancelled, ((SuccessChangeResult)cancelled).State);
                Assert.NotEqual(5, TestPlugin.ProxyValue);

                Result applied = _Settings.SetValue(Name("Proxy.Value"), 5);

                Assert.Equal(5, TestPlugin.ProxyValue);

                // Proxy.Refused answers with whatever TestPlugin.RefusedResult holds, so the exact
                // instance must come back and its message must be logged.
                FailResult fail = SettingsChangeResult.Fail(FailCode.RequiredPartNotFound, new DisplayableValue<string>("No part"));
                TestPlugin.RefusedResult = fail;
                string log = AgentFixture.CaptureLog(() => Assert.Same(fail, _Settings.SetValue(Name("Proxy.Refused"), 1)));
                Assert.Contains("Value failed to change with \"No part\" message", log);

                // A read-only result is passed back unchanged as well and logged with its own
                // wording.
                var readOnly = new ReadOnlyChangeResult();
                TestPlugin.RefusedResult = readOnly;
                log = AgentFixture.CaptureLog(() => Assert.Same(readOnly, _Settings.SetValue(Name("Proxy.Refused"), 1)));
                Assert.Contains("is read-only", log);

                // ValueChanged fires only for the applied change; the cancelled, failed and
                // read-only attempts raise nothing.
                Assert.Equal(new object[] { 5 }, changed);
                // ValueChangeDiagnostic receives the result of each of the four calls, in call
                // order, including the cancelled one.
                Assert.Equal(new[] { cancelled, applied, fail, readOnly }, diagnostics);
            }
            finally
            {
                _Settings.ValueChanged -= onChanged;
                _Settings.ValueChangeDiagnostic -= onDiagnostic;
            }
        }

        [Fact]
        public void SetMetadataRaisesItsEventsAndCanBeCancelled()
        {
            var changed = new List<SettingsName>();
            MetadataChangingEventHandler cancel = (sender, e) => e.Cancel = true;
            MetadataChangedEventHandler onChanged = (sender, e) => changed.Add(e.Name);
            _Settings.MetadataChanged += onChanged;
            try
            {
                _Settings.MetadataChanging += cancel;
                // A cancelled metadata change reports Cancelled and raises no MetadataChanged.
                Result cancelled = _Settings.SetMetadata(Name("Proxy.Value"), new SettingsBaseItemMetadata(description: "Cancelled"));
                _Settings.MetadataChanging -= cancel;

                Assert.Equal(SuccessChangeState.Cancelled, ((SuccessChangeResult)cancelled).State);
                Assert.Empty(changed);

                // An applied metadata change is visible at once through GetItem and raises
                // MetadataChanged exactly once, with the item's name.
                _Settings.SetMetadata(Name("AllowedNetworkType"), new SettingsBaseItemMetadata(isLocked: true));
                Assert.True(_Settings.GetItem(Name("AllowedNetworkType")).Metadata.IsLocked);
                Assert.Equal(new[] { Name("AllowedNetworkType") }, changed);
            }
            finally
            {
                _Settings.MetadataChanged -= onChanged;
                // Unlocks AllowedNetworkType again so that later tests setting it reach value
                // validation instead of the lock.
                _Settings.SetMetadata(Name("AllowedNetworkType"), new SettingsBaseItemMetadata(isLocked: false));
            }
        }

        [Fact]
        public void ItemListMergesTheSourcesAndThrowsForANameTwoSourcesGive()
        {
            string[] names = _Settings.GetItemList().Select(item => item.Name.Invariant.ToString()).ToArray();

            // The list holds every expected name: the shared item without a prefix, and items from
            // contract storage, the proxy, the static and rooted static files and the override,
            // all under "ITest.".
            Assert.Subset(new HashSet<string>(names), new HashSet<string> { ".InitializationTimeout", "ITest.AllowedNetworkType", "ITest.Proxy.Value", "ITest.Port", "ITest.RootedSettings.Mode", "ITest.Override.Value" });
            // The pattern is matched against the name relative to the contract, and the order is
            // checked too; Proxy.Inactive is absent while the proxy is inactive.
            Assert.Equal(new[] { "ITest.Proxy.Value", "ITest.Proxy.Refused" }, _Settings.GetItemList("Proxy.*").Select(item => item.Name.Invariant.ToString()));
            // The second argument filters on item metadata, and here only Port carries this
            // description.
            Assert.Equal(new[] { "ITest.Port" }, _Settings.GetItemList("*", metadata => metadata.Description.Value == "Port of the test service").Select(item => item.Name.Invariant.ToString()));

            // With the switch on, two sources give the same name and listing fails as a whole; the
            // switch is reset in the finally block.
            TestPluginSettings.IsDuplicating = true;
            try
            {
                Assert.Throws<DuplicatePropertyException>(() => _Settings.GetItemList());
            }
            finally
            {
                TestPluginSettings.IsDuplicating = false;
            }
        }
    }
}
