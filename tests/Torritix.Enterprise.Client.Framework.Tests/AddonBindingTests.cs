/*
 * Runs one xUnit test on the shared agent fixture that drives the ITest plugin through activation,
 * a notification, deactivation, stop and a new start. It then checks, from TestPlugin.Calls, that
 * for each step the entry of the TestPlugin principle comes just before the plugin's own.
 */
using System;
using System.Linq;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection run one after another and share the fixture, which keeps
    /// the static Calls list from being filled by two tests at once.
    /// </summary>
    [Collection("Agent")]
    public sealed class AddonBindingTests
    {
        private readonly AgentFixture _Fixture;

        public AddonBindingTests(AgentFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void PrincipleOfTheAddonHearsEachCallBeforeThePlugin()
        {
            TestPlugin plugin = TestPlugin.Instance;
            // Deactivating and then clearing Calls starts the log from a known state; entries left
            // by earlier tests would break the exact comparison.
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            lock (TestPlugin.Calls)
            {
                TestPlugin.Calls.Clear();
            }

            _Fixture.Manager.ActivatePlugin(typeof(ITest));
            _Fixture.EventManager.RegisterAlways(plugin);
            _Fixture.EventManager.NotifyAll(Guid.NewGuid(), "Tests", "Addon");
            _Fixture.EventManager.Unregister(plugin);
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));
            ((IAgentPlugin)plugin).OnStopPlugin();
            _Fixture.Storage.StartPlugin(plugin);

            // Entries starting with FailingPlugin or BlockedPlugin are dropped, so only
            // TestPlugin's entries are compared, in order.
            Assert.Equal(new[]
            {
                "TestPlugin principle OnPluginStateChanged Activating", "plugin OnPluginStateChanged Activating",
                "TestPlugin principle OnActivate", "plugin OnActivate",
                "TestPlugin principle OnPluginStateChanged Active", "plugin OnPluginStateChanged Active",
                "TestPlugin principle OnNotification Addon", "plugin OnNotification Addon ",
                "TestPlugin principle OnPluginStateChanged InactiveByDependency", "plugin OnPluginStateChanged InactiveByDependency",
                "TestPlugin principle OnDeactivate", "plugin OnDeactivate",
                "TestPlugin principle OnPluginStateChanged Inactive", "plugin OnPluginStateChanged Inactive",
                "TestPlugin principle OnStop", "plugin OnStop",
                "TestPlugin principle OnStart", "plugin OnStart",
            }, TestPlugin.Calls.Where(call => !call.StartsWith("FailingPlugin") && !call.StartsWith("BlockedPlugin")));
        }
    }
}
