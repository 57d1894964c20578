/*
 * Checks three parts: the plugin manager that loads the contracts named in a plugins config, the
 * config reader that lists those contracts, and the agent storage that finds plugins and hands out
 * the shared managers. Most tests use the fixture's manager and storage. Tests that need other
 * plugin files or configs build their own manager and storage. The config's lists are kept once
 * per process, so Dispose writes the fixture's config back after every test.
 */
using System;
using System.IO;
using System.Linq;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Contract.Toast;
using Torritix.Tests.Plugin.Bootstrap;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    [Collection("Agent")]
    public sealed class PluginManagerTests : IDisposable
    {
        private readonly AgentFixture _Fixture;

        public PluginManagerTests(AgentFixture fixture)
        {
            _Fixture = fixture;
        }

        /// <summary>
        /// Tests that read another plugins config put the fixture's back.
        /// </summary>
        public void Dispose()
        {
            AgentFixture.RestorePluginsConfig();
        }

        [Fact]
        public void CreateLoadsConfiguredPluginsAndRegistersBootstrapOnesAndActivatePluginsActivatesThem()
        {
            // Create loaded ITest from the config and started it. The Blocked list leaves IBlocked
            // in the Blocked state, so activating it is refused with ArgumentOutOfRangeException.
            Assert.Same(TestPlugin.Instance, _Fixture.Storage.FindPluginByType(typeof(ITest)));
            Assert.Contains("plugin OnStart", TestPlugin.Calls);
            Assert.Equal(PluginState.Blocked, ((IManagedPlugin)BlockedPlugin.Instance).PluginStateInfo.State);
            Assert.Throws<ArgumentOutOfRangeException>(() => _Fixture.Manager.ActivatePlugin(typeof(IBlocked)));

            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            // ActivatePlugins activates the plugins that are not blocked: both the test plugin and
            // FailingPlugin end Active.
            _Fixture.Manager.ActivatePlugins();

            Assert.Equal(PluginState.Active, ((IManagedPlugin)TestPlugin.Instance).PluginStateInfo.State);
            Assert.Equal(PluginState.Active, ((IManagedPlugin)FailingPlugin.Instance).PluginStateInfo.State);
        }

        [Fact]
        public void FailedActivationIsReportedOrThrownAndDeactivationEndsInactive()
        {
            var plugin = (IManagedPlugin)FailingPlugin.Instance;
            _Fixture.Manager.DeactivatePlugin(typeof(IFailing));
            try
            {
                FailingPlugin.ThrowOnActivate = true;

                // TryActivatePlugin reports the failure with false but still hands back the plugin
                // through its out parameter.
                Assert.False(_Fixture.Manager.TryActivatePlugin(typeof(IFailing), out IManagedPlugin managedPlugin));
                Assert.Same(plugin, managedPlugin);
                // Resetting to Inactive makes ActivatePlugin try again, and that failure is thrown
                // as an exception carrying FailedOnActivate.
                plugin.PluginStateInfo = PluginStateInfo.Inactive;
                var exception = Assert.Throws<InvalidPluginStateException>(() => _Fixture.Manager.ActivatePlugin(typeof(IFailing)));
                Assert.Equal(PluginState.FailedOnActivate, exception.State);
            }
            finally
            {
                FailingPlugin.ThrowOnActivate = false;
                plugin.PluginStateInfo = PluginStateInfo.Inactive;
            }

            Assert.True(_Fixture.Manager.TryActivatePlugin(typeof(IFailing), out _));
            Assert.Equal(PluginState.Inactive, _Fixture.Manager.DeactivatePlugin(typeof(IFailing)).PluginStateInfo.State);
            // Deactivating a plugin that is already inactive still succeeds.
            Assert.True(_Fixture.Manager.TryDeactivatePlugin(typeof(IFailing), out _));
        }

        [Fact]
        public void UnknownContractAndCallBeforeCreateAreRefused()
        {
            // The fixture's manager has no plugin for ITwin, so both calls give ArgumentException,
            // unlike the ArgumentOutOfRangeException for a blocked contract.
            Assert.Throws<ArgumentException>(() => _Fixture.Manager.ActivatePlugin(typeof(ITwin)));
            Assert.Throws<ArgumentException>(() => _Fixture.Manager.DeactivatePlugin(typeof(ITwin)));

            // A manager on which Create has not run refuses activation with
            // InvalidOperationException, even with an empty config.
            using (var manager = new PluginManager(AgentFixture.WriteFile("Empty.config", "<Plugins />"), AppContext.BaseDirectory))
            {
                Assert.Throws<InvalidOperationException>(() => manager.ActivatePlugins());
                Assert.Throws<InvalidOperationException>(() => manager.TryActivatePlugin(typeof(ITest), out _));
            }
        }

        [Fact]
        public void ContractWithoutFileIsSkippedAndTwoMatchingFilesStopTheLoad()
        {
            string folder = Path.Combine(AgentFixture.TemporaryFolder, "TwinPlugins");
            Directory.CreateDirectory(folder);
            // Both copies match the file pattern for ITwin, "Torritix.*.Plugin.Twin.dll", which is
            // formed like the IMissing pattern checked in the log below.
            File.Copy(typeof(TwinPlugin).Assembly.Location, Path.Combine(folder, "Torritix.A.Plugin.Twin.dll"), true);
            File.Copy(typeof(TwinPlugin).Assembly.Location, Path.Combine(folder, "Torritix.B.Plugin.Twin.dll"), true);
            var storage = new AgentPluginStorage(new StandInAgent());

            // IMissing maps to "Torritix.*.Plugin.Missing.dll". No file matches, which is only
            // logged, and Create still completes.
            using (var manager = new PluginManager(AgentFixture.WriteFile("Missing.config", "<Plugins><Unlicensed><Entry>IMissing</Entry></Unlicensed></Plugins>"), folder))
            {
                string log = AgentFixture.CaptureLog(() => manager.Create(storage));
                Assert.True(manager.IsCreated);
                Assert.Contains("No plugins found with \"Torritix.*.Plugin.Missing.dll\" pattern", log);
            }
            using (var manager = new PluginManager(AgentFixture.WriteFile("Twin.config", "<Plugins><Unlicensed><Entry>ITwin</Entry></Unlicensed></Plugins>"), folder))
            {
                // Two matching files stop Create with InvalidOperationException. The manager stays
                // not created, and its CreateTask holds the same exception inside the task's
                // AggregateException.
                var exception = Assert.Throws<InvalidOperationException>(() => manager.Create(storage));
                Assert.Contains("more than one plug-in", exception.Message);
                Assert.False(manager.IsCreated);
                Assert.Same(exception, manager.CreateTask.Exception.InnerException);
            }
        }

        [Fact]
        public void PluginsConfigListsUnlicensedBeforeLicensedWithoutBlockedAndExcluded()
        {
            // Unlicensed gives IFree, IExcluded and IShared, and IExcluded is dropped as excluded.
            // Licensed adds ILicensed and IShared, but ILicensed is blocked and IShared is already
            // listed, which leaves IFree, IShared.
            string pathName = AgentFixture.WriteFile("Lists.config",
                "<Plugins><Licensed><Entry>ILicensed</Entry><Entry>IShared</Entry></Licensed><Unlicensed><Entry>IFree</Entry><Entry>IExcluded</Entry><Entry>IShared</Entry></Unlicensed><Blocked><Entry>IBlockedToo</Entry><Entry>ILicensed</Entry></Blocked></Plugins>");
            var manager = new PluginSourcesManager(pathName, new[] { "IExcluded" });

            Assert.Equal(new[] { "IFree", "IShared" }, manager.GetPlugins());
            Assert.Equal(new[] { "IBlockedToo", "ILicensed" }, manager.GetBlockedPlugins());
            // A missing config file fails at construction with FileNotFoundException.
            Assert.Throws<FileNotFoundException>(() => new PluginSourcesManager(Path.Combine(AgentFixture.TemporaryFolder, "None.config")));
        }

        [Fact]
        public void AgentStorageFindsPluginsByContractNameAndSharesItsManagers()
        {
            // The second argument chooses between throwing and returning null. INothing fails as
            // an invalid contract name, while ITwin is a declared contract with no plugin in this
            // storage and fails as not found.
            Assert.Same(TestPlugin.Instance, _Fixture.Storage.FindPluginByContractName("ITest", true));
            Assert.Throws<InvalidContractNameException>(() => _Fixture.Storage.FindPluginByContractName("INothing", true));
            Assert.Null(_Fixture.Storage.FindPluginByContractName("INothing", false));
            Assert.Throws<ContractNotFoundException>(() => _Fixture.Storage.FindPluginByContractName("ITwin", true));
            Assert.Null(_Fixture.Storage.FindPluginByContractName("ITwin", false));

            // A second storage over the same agent returns the fixture's managers, so the managers
            // are not held per storage instance.
            var pluginStorage = new AgentPluginStorage(_Fixture.Agent);
            Assert.Same(_Fixture.Manager, pluginStorage.GetPluginManager());
            Assert.Same(_Fixture.EventManager, pluginStorage.GetEventManager());
            Assert.Same(_Fixture.Scheduler, pluginStorage.GetScheduler());
        }
    }

    /// <summary>
    /// A contract used only by TwinPlugin, which the fixture's config does not list.
    /// </summary>
    public interface ITwin : IContract
    {
    }

    /// <summary>
    /// A plugin that may exist more than once: copies of this assembly under two names make two
    /// plugins match one contract.
    /// </summary>
    public sealed class TwinPlugin : ITwin, IAgentPlugin, IFrameworkPlugin
    {
        public TwinPlugin(IAgent agent)
        {
        }

        public void OnUserAction(ActionInfo actionInfo)
        {
        }

        public PluginStateInfo GetPluginState()
        {
            return PluginStateInfo.Inactive;
        }

        public void OnStartPlugin()
        {
        }

        public void OnStopPlugin()
        {
        }

        public AgentPluginInfo GetAgentPluginInfo()
        {
            return new AgentPluginInfo();
        }
    }
}
