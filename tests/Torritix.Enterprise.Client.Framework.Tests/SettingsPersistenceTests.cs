/*
 * Tests where the test plugin's settings are kept. Proxy items are served through TestPlugin
 * callbacks, and their metadata is saved to a file after a delay. Static settings go to .cfg files
 * under ApplicationData's local path, which is a temporary folder here. Values are read back after
 * a restart, done each time as: deactivate the contract, call OnStopPlugin, StartPlugin on the
 * fixture's storage, then activate again.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Torritix.Asimov.Configuration;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Configuration;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Settings;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    /// <summary>
    /// The proxy and static settings handlers of the test plugin, and the files they keep in
    /// local application data (a temporary folder here).
    /// </summary>
    [Collection("Agent")]
    public sealed class SettingsPersistenceTests
    {
        private readonly AgentFixture _Fixture;

        public SettingsPersistenceTests(AgentFixture fixture)
        {
            _Fixture = fixture;
            fixture.Manager.ActivatePlugin(typeof(ITest));
        }

        /// <summary>
        /// Read on each use instead of being cached, so after a restart inside a test the plugin's
        /// current PluginSettings is used.
        /// </summary>
        private static IPluginSettingsWirable Settings
        {
            get { return TestPlugin.Instance.PluginSettings; }
        }

        private static SettingsName Name(string name)
        {
            return new SettingsName(name);
        }

        /// <summary>
        /// The file's text; empty while the save replaces it.
        /// </summary>
        private static string ReadText(string pathName)
        {
            // The save may be replacing the file while a test polls it; returning empty on any
            // IOException, a missing file included, lets SpinUntil try again instead of failing.
            try
            {
                return File.ReadAllText(pathName);
            }
            catch (IOException)
            {
                return string.Empty;
            }
        }

        [Fact]
        public void ProxyItemsAreServedThroughTheirCallbacksAndInactiveOnesAreRefused()
        {
            // The set reaches TestPlugin.ProxyValue through the item's callback, and the get reads
            // it back through the other callback.
            Assert.Equal(SuccessChangeState.Applied, ((SuccessChangeResult)Settings.SetValue(Name("Proxy.Value"), 7)).State);
            Assert.Equal(7, TestPlugin.ProxyValue);
            Assert.Equal(7, Settings.GetValue(Name("Proxy.Value")));

            // While TestPlugin.IsProxyActive is false, Proxy.Inactive can be neither read nor set
            // and is left out of the list.
            Assert.Throws<InactivePropertyException>(() => Settings.GetItem(Name("Proxy.Inactive")));
            Assert.Throws<InactivePropertyException>(() => Settings.SetValue(Name("Proxy.Inactive"), 1));
            Assert.DoesNotContain("ITest.Proxy.Inactive", Settings.GetItemList("Proxy.*").Select(item => item.Name.Invariant.ToString()));
            TestPlugin.IsProxyActive = true;
            try
            {
                // Once active, it is served and returns 7, the value set above through
                // Proxy.Value.
                Assert.Equal(7, Settings.GetValue(Name("Proxy.Inactive")));
                Assert.Contains("ITest.Proxy.Inactive", Settings.GetItemList("Proxy.*").Select(item => item.Name.Invariant.ToString()));
            }
            finally
            {
                TestPlugin.IsProxyActive = false;
            }
        }

        [Fact]
        public void ProxyMetadataIsSavedAfterTheDelayKeepsUnknownPropertiesAndIsReadBack()
        {
            string pathName = ApplicationData.GetLocalPathName("Test.Proxy.metadata");
            // The contract is deactivated before the file is written, so activation loads a file
            // that already holds a property the plugin does not know.
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            File.WriteAllText(pathName, "<ProxyMetadata ContractName=\"ITest\"><Property Name=\"Unknown\"><Unknown><Description>Kept</Description></Unknown></Property></ProxyMetadata>");
            _Fixture.Manager.ActivatePlugin(typeof(ITest));

            Settings.SetMetadata(Name("Proxy.Value"), new SettingsBaseItemMetadata(description: "Saved by the test"));

            // The save is delayed, so the new description is not in the file right after
            // SetMetadata.
            Assert.DoesNotContain("Saved by the test", File.ReadAllText(pathName));
            Assert.True(SpinWait.SpinUntil(() => ReadText(pathName).Contains("Saved by the test"), TimeSpan.FromSeconds(5)));
            // The unknown property from the loaded file is written back unchanged.
            Assert.Contains("<Description>Kept</Description>", File.ReadAllText(pathName));
            // The save leaves no ".tmp" file beside the metadata file.
            Assert.False(File.Exists(pathName + ".tmp"));

            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            ((IAgentPlugin)TestPlugin.Instance).OnStopPlugin();
            _Fixture.Storage.StartPlugin(TestPlugin.Instance);
            _Fixture.Manager.ActivatePlugin(typeof(ITest));

            // After the restart the description is loaded from the saved file.
            Assert.Equal("Saved by the test", Settings.GetItem(Name("Proxy.Value")).Metadata.Description.Invariant);
        }

        [Fact]
        public void StaticSettingsAreServedKeptInTheirFileAndReadBackAfterARestart()
        {
            string pathName = ApplicationData.GetLocalPathName("Test.TestSettings.cfg");

            Assert.Equal(SettingsOwner.Component, Settings.GetItem(Name("Port")).Owner);
            // The string "9090" is converted to the item's integer type and applied.
            Assert.Equal(SuccessChangeState.Applied, ((SuccessChangeResult)Settings.SetValue(Name("Port"), "9090")).State);
            Assert.Equal(9090, Settings.GetValue(Name("Port")));
            // The enum value Cellular is refused for Network, while the string "Ethernet" on the
            // next line is accepted.
            Assert.Throws<UnsupportedValueException>(() => Settings.SetValue(Name("Network"), NetworkType.Cellular));
            Settings.SetValue(Name("Network"), "Ethernet");
            Settings.SetMetadata(Name("Port"), new SettingsBaseItemMetadata(isLocked: true));
            // Items under RootedSettings are kept in their own file, Test.RootedSettings.cfg.
            Settings.SetValue(Name("RootedSettings.Mode"), "Quiet");

            // The value is written with its metadata element right after it, which is how the lock
            // survives the restart.
            Assert.Contains("<Port>9090<Metadata>", File.ReadAllText(pathName));
            Assert.Contains("<Mode>Quiet</Mode>", File.ReadAllText(ApplicationData.GetLocalPathName("Test.RootedSettings.cfg")));
            // A pattern without a wildcard matches only the item with that exact name.
            Assert.Equal(new[] { "ITest.Port" }, Settings.GetItemList("Port").Select(item => item.Name.Invariant.ToString()));
            Assert.Equal(new[] { "ITest.RootedSettings.Mode" }, Settings.GetItemList("RootedSettings.*").Select(item => item.Name.Invariant.ToString()));
            // A rooted item is found only through its RootedSettings prefix, not by its bare name.
            Assert.Throws<PropertyNotFoundException>(() => Settings.GetItem(Name("Mode")));

            // Resetting the in-memory TestSettings to the default 8080 makes sure the values
            // checked after the restart come from the files.
            ConfigManager.ResetAll(typeof(TestSettings), true);
            Assert.Equal(8080, (int)TestSettings.Port);
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            ((IAgentPlugin)TestPlugin.Instance).OnStopPlugin();
            _Fixture.Storage.StartPlugin(TestPlugin.Instance);
            _Fixture.Manager.ActivatePlugin(typeof(ITest));

            SettingsItem port = Settings.GetItem(Name("Port"));
            Assert.Equal(9090, port.Value.Invariant);
            Assert.True(port.Metadata.IsLocked);
            Assert.Equal(NetworkType.Ethernet, Settings.GetValue(Name("Network")));
            Assert.Throws<PropertyLockedException>(() => Settings.SetValue(Name("Port"), 1));
        }
    }
}
