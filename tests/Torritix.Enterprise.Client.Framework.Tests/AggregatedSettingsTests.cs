/*
 * Checks AggregatedSettings, which resolves a full setting name by its first part: a contract name
 * sends it to that plugin's settings, and an empty first part (as in ".IsExtended") sends it to
 * the shared storage. Every test runs in the "Agent" collection over the fixture's one storage and
 * one instance per plugin. Whatever a test changes (network type, extended flag, culture, a
 * plugin's state) is therefore put back in a finally block. Reading and listing also activate
 * inactive plugins, so tests deactivate first and then assert the Active state.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Request;
using Torritix.Enterprise.Client.Framework.Settings;
using Torritix.Tests.Plugin.Bootstrap;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    /// <summary>
    /// All settings by full name, over the agent storage that the host built.
    /// </summary>
    [Collection("Agent")]
    public sealed class AggregatedSettingsTests
    {
        private readonly AgentFixture _Fixture;
        private readonly AggregatedSettings _Settings;

        public AggregatedSettingsTests(AgentFixture fixture)
        {
            _Fixture = fixture;
            // xUnit builds a new test class instance per test, so each test gets its own
            // AggregatedSettings over the same shared storage.
            _Settings = new AggregatedSettings(fixture.Storage);
        }

        private static SettingsName Name(string name)
        {
            return new SettingsName(name);
        }

        [Fact]
        public void FirstPartPicksThePluginActivatingItOrTheSharedStorage()
        {
            // Deactivating first shows that reading a plugin's setting activates it: the read
            // succeeds and the state afterwards is Active.
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));

            Assert.Equal(TestPlugin.ProxyValue, _Settings.GetValue(Name("ITest.Proxy.Value")));
            Assert.Equal(PluginState.Active, ((IManagedPlugin)TestPlugin.Instance).PluginStateInfo.State);
            // The empty first part reads the shared storage, and the extended flag is false as
            // long as no test has set it.
            Assert.Equal(false, _Settings.GetValue(Name(".IsExtended")));
            // A default name is refused outright, while a name whose first part is no contract
            // gives InvalidContractNameException.
            Assert.Throws<ArgumentException>(() => _Settings.GetItem(default(SettingsName)));
            Assert.Throws<InvalidContractNameException>(() => _Settings.GetItem(Name("INothing.Value")));

            // A separate storage loads TwinPlugin, which exposes no settings. The fixture's
            // plugins stay untouched, and reading one of TwinPlugin's items gives
            // PluginSettingsMissingException.
            var twinStorage = new AgentPluginStorage(new StandInAgent());
            File.Copy(typeof(TwinPlugin).Assembly.Location, Path.Combine(AgentFixture.TemporaryFolder, "Torritix.Single.Plugin.Twin.dll"), true);
            twinStorage.LoadPlugins(new[] { new DirectoryPluginSource(AgentFixture.TemporaryFolder, new[] { "Torritix.Single.Plugin.Twin.dll" }) });
            Assert.Throws<PluginSettingsMissingException>(() => new AggregatedSettings(twinStorage).GetItem(Name("ITwin.Value")));
        }

        [Fact]
        public void ListWithAContractPrefixAsksThatPluginElseAllPluginsWithNamesDeduplicated()
        {
            // With a contract prefix only that plugin is asked, and the items come back in the
            // asserted order, Value before Refused, not sorted by name.
            Assert.Equal(new[] { "ITest.Proxy.Value", "ITest.Proxy.Refused" }, _Settings.GetItemList("ITest.Proxy.*").Select(item => item.Name.Invariant.ToString()));

            var blocked = (IManagedPlugin)BlockedPlugin.Instance;
            // With FailingPlugin deactivated and BlockedPlugin set Inactive, the "*" listing has
            // to reach inactive plugins; FailingPlugin ends Active afterwards.
            _Fixture.Manager.DeactivatePlugin(typeof(IFailing));
            blocked.PluginStateInfo = PluginStateInfo.Inactive;
            try
            {
                string[] names = _Settings.GetItemList("*").Select(item => item.Name.Invariant.ToString()).ToArray();

                Assert.Equal(PluginState.Active, ((IManagedPlugin)FailingPlugin.Instance).PluginStateInfo.State);
                // Shared items such as the timeout occur once although every plugin is asked, and
                // the Distinct comparison proves that no name repeats.
                Assert.Single(names, ".InitializationTimeout");
                Assert.Contains("ITest.Proxy.Value", names);
                Assert.Equal(names.Distinct(), names);
            }
            finally
            {
                // The fixture's config blocks this plugin and other tests assert Blocked, so the
                // state is put back even when an assertion fails.
                blocked.PluginStateInfo = PluginStateInfo.Blocked;
            }
        }

        [Fact]
        public void TimeoutFollowsTheNetworkTypeAndNetworkTypeIsInternalUntilExtended()
        {
            // With Ethernet and the extended flag false the timeout is 30 seconds; with Cellular
            // and the flag true it reads 60 seconds.
            Assert.Equal(TimeSpan.FromSeconds(30), _Settings.GetValue(Name(".InitializationTimeout")));
            // The network type is internal until the extended flag is set, after which its
            // metadata no longer marks it internal.
            Assert.True(_Settings.GetItem(Name("ITest.AllowedNetworkType")).Metadata.IsInternal);
            try
            {
                _Settings.SetValue(Name("ITest.AllowedNetworkType"), NetworkType.Cellular);
                _Settings.SetValue(Name(".IsExtended"), true);

                Assert.Equal(TimeSpan.FromSeconds(60), _Settings.GetValue(Name(".InitializationTimeout")));
                Assert.False(_Settings.GetItem(Name("ITest.AllowedNetworkType")).Metadata.IsInternal);
            }
            finally
            {
                // Restoring both values brings the timeout back to 30 seconds, which the check
                // after the block confirms.
                _Settings.SetValue(Name("ITest.AllowedNetworkType"), NetworkType.Ethernet);
                _Settings.SetValue(Name(".IsExtended"), false);
            }
            Assert.Equal(TimeSpan.FromSeconds(30), _Settings.GetValue(Name(".InitializationTimeout")));
        }

        [Fact]
        public void ItemsCarryTheTextsOfTheUserInterfaceCultureAndOfThePlugin()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("ru-RU");
                // The plugin builds its texts when it starts, so a culture change only shows after
                // a restart.
                RestartTestPlugin();
                SettingsItem item = _Settings.GetItem(Name("ITest.AllowedNetworkType"));

                Assert.Equal("Разрешенный тип сети", item.Name.Display);
                Assert.Equal("Типы сети разрешенные для выкачивания и установки обновлений", item.Metadata.Description.Display);
                Assert.Equal("Локальный", item.Value.Display);
                Assert.Equal("Сотовый", item.Metadata.SupportedValues[1].Display);
                // The shared timeout item also carries its display name in the new culture, read
                // here through a fresh AggregatedSettings.
                Assert.Equal("Время ожидания инициализации", new AggregatedSettings(_Fixture.Storage).GetItem(Name(".InitializationTimeout")).Name.Display);

                CultureInfo.CurrentUICulture = new CultureInfo("en");
                RestartTestPlugin();

                Assert.Equal("Allowed Network Type", _Settings.GetItem(Name("ITest.AllowedNetworkType")).Name.Display);
                SettingsItem proxyItem = _Settings.GetItem(Name("ITest.Proxy.Value"));
                Assert.Equal("Proxy value", proxyItem.Name.Display);
                // Value 1 has a display text of its own, "One". Value 2 has none and is shown as
                // "2".
                TestPlugin.ProxyValue = 1;
                Assert.Equal("One", _Settings.GetItem(Name("ITest.Proxy.Value")).Value.Display);
                TestPlugin.ProxyValue = 2;
                Assert.Equal("2", _Settings.GetItem(Name("ITest.Proxy.Value")).Value.Display);
            }
            finally
            {
                // The original culture goes back first, and the restart then rebuilds the texts in
                // it for later tests.
                CultureInfo.CurrentUICulture = culture;
                RestartTestPlugin();
            }
        }

        [Fact]
        public void ExternalRequestNeitherSeesNorChangesInternalItemsAndChangesOnlyLocks()
        {
            // Disposing the context at the end of the using block ends the external request, so
            // the checks after it run outside it.
            using (RequestContext.Create(new ExternalRequestContext(ClientType.CLI)))
            {
                // Inside an external request an internal item is left out of lists, and both
                // reading and writing it throw InternalPropertyException.
                Assert.DoesNotContain("ITest.AllowedNetworkType", _Settings.GetItemList("ITest.*").Select(item => item.Name.Invariant.ToString()));
                Assert.Throws<InternalPropertyException>(() => _Settings.GetItem(Name("ITest.AllowedNetworkType")));
                Assert.Throws<InternalPropertyException>(() => _Settings.SetValue(Name("ITest.AllowedNetworkType"), NetworkType.Wifi));
                // The lock is the only metadata an external caller can change: a new description
                // or the internal flag gives ArgumentException.
                Assert.Throws<ArgumentException>(() => _Settings.SetMetadata(Name("ITest.Proxy.Value"), new SettingsBaseItemMetadata(description: "External")));
                Assert.Throws<ArgumentException>(() => _Settings.SetMetadata(Name("ITest.Proxy.Value"), new SettingsBaseItemMetadata(isInternal: true)));
                _Settings.SetMetadata(Name("ITest.Proxy.Value"), new SettingsBaseItemMetadata(isLocked: true));
                Assert.True(_Settings.GetItem(Name("ITest.Proxy.Value")).Metadata.IsLocked);
                // Unlocking again leaves the item as other tests expect it.
                _Settings.SetMetadata(Name("ITest.Proxy.Value"), new SettingsBaseItemMetadata(isLocked: false));
            }

            Assert.Contains("ITest.AllowedNetworkType", _Settings.GetItemList("ITest.*").Select(item => item.Name.Invariant.ToString()));
            // The refused write of Wifi changed nothing, so the value is still Ethernet.
            Assert.Equal(NetworkType.Ethernet, _Settings.GetValue(Name("ITest.AllowedNetworkType")));
        }

        /// <summary>
        /// The plugin builds its settings texts at its start, in the culture of that moment.
        /// </summary>
        private void RestartTestPlugin()
        {
            // Deactivate, stop, then start through the fixture's storage is the same order the
            // lifecycle test uses to bring the plugin back.
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            ((IAgentPlugin)TestPlugin.Instance).OnStopPlugin();
            _Fixture.Storage.StartPlugin(TestPlugin.Instance);
        }
    }
}
