using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Settings;
using Torritix.Client.Framework.Agent;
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
            IManagedPlugin plugin = _Fixture.Manager.ActivatePlugin(typeof(ITest));

            Assert.Same(TestPlugin.Instance, plugin);
            Assert.Equal(PluginState.Active, plugin.PluginStateInfo.State);
            Assert.Equal(TestPlugin.ProxyValue, TestPlugin.Instance.PluginSettings.GetItem(new SettingsName("Proxy.Value")).Value.Invariant);

            _Fixture.Manager.DeactivatePlugin(typeof(ITest));

            Assert.Equal(PluginState.Inactive, plugin.PluginStateInfo.State);
            Assert.Throws<PropertyNotFoundException>(() => TestPlugin.Instance.PluginSettings.GetItem(new SettingsName("Proxy.Value")));

            ((IAgentPlugin)plugin).OnStopPlugin();

            Assert.Null(TestPlugin.Instance.PluginSettings);
            Assert.Contains("plugin OnStop", TestPlugin.Calls);
            _Fixture.Storage.StartPlugin(TestPlugin.Instance);
        }
    }
}
