/*
 * Walks single plugins through the start, activate, deactivate and stop steps on the fixture's
 * shared instances. Every other test in the "Agent" collection sees these same instances, so each
 * test leaves its plugin as it found it. The test plugin is started again after its stop, and
 * BlockedPlugin goes back to Blocked. FailingPlugin is restarted and then set Inactive.
 */
using System.Collections.Generic;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Settings;
using Torritix.Client.Framework.Agent;
using Torritix.Tests.Plugin.Bootstrap;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    [Collection("Agent")]
    public sealed class PluginLifecycleTests
    {
        private readonly AgentFixture _Fixture;

        public PluginLifecycleTests(AgentFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void LoadedPluginIsActivatedDeactivatedAndStopped()
        {
            // ActivatePlugin returns the plugin instance itself, and while the plugin is active
            // its settings answer with the current proxy value.
            IManagedPlugin plugin = _Fixture.Manager.ActivatePlugin(typeof(ITest));

            Assert.Same(TestPlugin.Instance, plugin);
            Assert.Equal(PluginState.Active, plugin.PluginStateInfo.State);
            Assert.Equal(TestPlugin.ProxyValue, TestPlugin.Instance.PluginSettings.GetItem(new SettingsName("Proxy.Value")).Value.Invariant);

            _Fixture.Manager.DeactivatePlugin(typeof(ITest));

            Assert.Equal(PluginState.Inactive, plugin.PluginStateInfo.State);
            // After deactivation the settings object still exists but no longer has the item; only
            // the stop sets PluginSettings to null.
            Assert.Throws<PropertyNotFoundException>(() => TestPlugin.Instance.PluginSettings.GetItem(new SettingsName("Proxy.Value")));

            ((IAgentPlugin)plugin).OnStopPlugin();

            Assert.Null(TestPlugin.Instance.PluginSettings);
            Assert.Contains("plugin OnStop", TestPlugin.Calls);
            // Starting again through the storage lets later tests find the plugin started.
            _Fixture.Storage.StartPlugin(TestPlugin.Instance);
        }

        [Fact]
        public void PluginWithoutItsOwnActivationEndsActive()
        {
            var plugin = (IManagedPlugin)BlockedPlugin.Instance;
            // Set to Inactive, this plugin still reaches Active and then Inactive through the
            // manager without an activation of its own.
            plugin.PluginStateInfo = PluginStateInfo.Inactive;
            try
            {
                Assert.Equal(PluginState.Active, _Fixture.Manager.ActivatePlugin(typeof(IBlocked)).PluginStateInfo.State);
                Assert.Equal(PluginState.Inactive, _Fixture.Manager.DeactivatePlugin(typeof(IBlocked)).PluginStateInfo.State);
            }
            finally
            {
                plugin.PluginStateInfo = PluginStateInfo.Blocked;
            }
        }

        [Fact]
        public void ThrowInAStepGivesItsFailedStateIsLoggedAndEveryChangeIsRaised()
        {
            var plugin = (IManagedPlugin)FailingPlugin.Instance;
            var states = new List<PluginState>();
            // Every state change is recorded here, and the full list is checked at the end.
            plugin.PluginStateChanged += (sender, e) => states.Add(e.ValueTo.State);
            try
            {
                FailingPlugin.ThrowOnStart = true;
                string log = AgentFixture.CaptureLog(() => ((IAgentPlugin)plugin).OnStartPlugin());
                Assert.Equal(PluginState.FailedOnStart, plugin.PluginStateInfo.State);
                Assert.Contains("Plugin start error", log);
                // While the plugin is in FailedOnStart, activation is refused.
                Assert.False(_Fixture.Manager.TryActivatePlugin(typeof(IFailing), out _));

                // Setting the state directly also raises a change, which is why Inactive follows
                // FailedOnStart in the list.
                plugin.PluginStateInfo = PluginStateInfo.Inactive;
                FailingPlugin.ThrowOnActivate = true;
                log = AgentFixture.CaptureLog(() => plugin.OnActivatePlugin());
                Assert.Equal(PluginState.FailedOnActivate, plugin.PluginStateInfo.State);
                Assert.Contains("Plugin activate error", log);

                plugin.PluginStateInfo = PluginStateInfo.Inactive;
                FailingPlugin.ThrowOnActivate = false;
                // A clean activation adds Activating and Active before the failing deactivation
                // adds Deactivating and FailedOnDeactivate.
                plugin.OnActivatePlugin();
                FailingPlugin.ThrowOnDeactivate = true;
                log = AgentFixture.CaptureLog(() => plugin.OnDeactivatePlugin());
                Assert.Equal(PluginState.FailedOnDeactivate, plugin.PluginStateInfo.State);
                Assert.Contains("Plugin deactivate error", log);

                // A stop that throws replaces FailedOnDeactivate with FailedOnStop.
                FailingPlugin.ThrowOnStop = true;
                log = AgentFixture.CaptureLog(() => ((IAgentPlugin)plugin).OnStopPlugin());
                Assert.Equal(PluginState.FailedOnStop, plugin.PluginStateInfo.State);
                Assert.Contains("Plugin stop error", log);

                // Ten changes in order: the failed start, then two resets to Inactive each
                // followed by an activation attempt, then the failed deactivation and the failed
                // stop.
                Assert.Equal(new[]
                {
                    PluginState.FailedOnStart, PluginState.Inactive, PluginState.Activating, PluginState.FailedOnActivate,
                    PluginState.Inactive, PluginState.Activating, PluginState.Active, PluginState.Deactivating, PluginState.FailedOnDeactivate,
                    PluginState.FailedOnStop,
                }, states);
            }
            finally
            {
                // Clearing all four flags, starting again and setting Inactive returns the
                // instance to the state other tests expect.
                FailingPlugin.ThrowOnStart = FailingPlugin.ThrowOnActivate = FailingPlugin.ThrowOnDeactivate = FailingPlugin.ThrowOnStop = false;
                ((IAgentPlugin)plugin).OnStartPlugin();
                plugin.PluginStateInfo = PluginStateInfo.Inactive;
            }
        }
    }
}
