/*
 * Checks how the event manager delivers notifications by a plugin's registration, and how an
 * inactive plugin reacts to them by its activation mode. It also checks that agent notifications
 * and user actions reach the plugin and that their throws are logged. Every check reads the shared
 * static TestPlugin.Calls, so the constructor clears it under the same lock the recording
 * principle uses. Dispose clears the throw flag and unregisters the plugin, so no registration
 * carries into the next test.
 */
using System;
using System.Linq;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Notification;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Contract.Toast;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    [Collection("Agent")]
    public sealed class NotificationTests : IDisposable
    {
        /// <summary>
        /// Both values are fresh per run and shared by all tests here; they only need to differ
        /// from each other.
        /// </summary>
        private static readonly Guid FIRST = Guid.NewGuid();
        private static readonly Guid SECOND = Guid.NewGuid();

        private readonly AgentFixture _Fixture;

        public NotificationTests(AgentFixture fixture)
        {
            _Fixture = fixture;
            lock (TestPlugin.Calls)
            {
                TestPlugin.Calls.Clear();
            }
        }

        public void Dispose()
        {
            TestPlugin.ThrowOnCall = false;
            _Fixture.EventManager.Unregister(TestPlugin.Instance);
        }

        [Fact]
        public void EventManagerDeliversByRegistration()
        {
            IEventManager events = _Fixture.EventManager;
            TestPlugin plugin = TestPlugin.Instance;
            _Fixture.Manager.ActivatePlugin(typeof(ITest));

            // Each Register call replaces the one before: after RegisterExcluding(FIRST) the FIRST
            // event is dropped although RegisterAlways came earlier, while SECOND arrives with its
            // argument.
            events.RegisterAlways(plugin);
            events.NotifyAll(FIRST, "Tests", "Always");
            events.RegisterExcluding(plugin, FIRST);
            events.NotifyAll(FIRST, "Tests", "ExcludedFirst");
            events.NotifyAll(SECOND, "Tests", "ExcludedSecond", new[] { new NotificationArgument("Name", "Value") });
            // Including FIRST lets only FIRST through. Direct Notify and NotifyGroup follow the
            // same filter, so NotifySecond is dropped.
            events.RegisterIncluding(plugin, FIRST);
            events.NotifyAll(FIRST, "Tests", "IncludedFirst");
            events.NotifyAll(SECOND, "Tests", "IncludedSecond");
            events.Notify(plugin, FIRST, "Tests", "NotifyFirst");
            events.Notify(plugin, SECOND, "Tests", "NotifySecond");
            events.NotifyGroup(new[] { plugin }, FIRST, "Tests", "GroupFirst");
            // After Unregister nothing arrives, not even a direct Notify.
            events.Unregister(plugin);
            events.NotifyAll(FIRST, "Tests", "Unregistered");
            events.Notify(plugin, FIRST, "Tests", "UnregisteredNotify");

            // Entries without arguments end in a space where the arguments would follow; the one
            // argument shows as Name=Value.
            Assert.Equal(new[]
            {
                "plugin OnNotification Always ",
                "plugin OnNotification ExcludedSecond Name=Value",
                "plugin OnNotification IncludedFirst ",
                "plugin OnNotification NotifyFirst ",
                "plugin OnNotification GroupFirst ",
            }, TestPlugin.Calls.Where(call => call.StartsWith("plugin OnNotification")));
            // TwinPlugin, which has no notification handling, is refused with ArgumentException.
            Assert.Throws<ArgumentException>(() => events.Notify(new TwinPlugin(null), FIRST, "Tests", "NoHandler"));
        }

        [Fact]
        public void InactivePluginIgnoresOrIsActivatedByNotificationsByItsMode()
        {
            TestPlugin plugin = TestPlugin.Instance;
            _Fixture.Manager.DeactivatePlugin(typeof(ITest));

            // In Ignore mode a notification leaves the inactive plugin inactive and is not
            // delivered, as the single entry checked below shows.
            plugin.StartNotifying(NotifyingActivationMode.Ignore, new NotifyAlways());
            _Fixture.EventManager.NotifyAll(FIRST, "Tests", "Ignored");

            Assert.Equal(PluginState.Inactive, ((IManagedPlugin)plugin).PluginStateInfo.State);

            // In Activate mode the matching FIRST event activates the plugin and is then delivered
            // to it.
            plugin.StartNotifying(NotifyingActivationMode.Activate, new NotifyIncluding(FIRST));
            _Fixture.EventManager.NotifyAll(FIRST, "Tests", "Activating");

            Assert.Equal(PluginState.Active, ((IManagedPlugin)plugin).PluginStateInfo.State);
            Assert.Equal(new[] { "plugin OnNotification Activating " }, TestPlugin.Calls.Where(call => call.StartsWith("plugin OnNotification")));

            // After StopNotifying the count of delivered notifications stays at one.
            plugin.StopNotifying();
            _Fixture.EventManager.NotifyAll(FIRST, "Tests", "Stopped");

            Assert.Single(TestPlugin.Calls, call => call.StartsWith("plugin OnNotification"));
            // Undefined is not accepted as a mode and gives ArgumentException.
            Assert.Throws<ArgumentException>(() => plugin.StartNotifying(NotifyingActivationMode.Undefined, new NotifyExcluding(SECOND)));
        }

        [Fact]
        public void AgentNotificationsAndUserActionsReachThePluginAndTheirThrowsAreLogged()
        {
            var plugin = TestPlugin.Instance;

            ((IReceivesAgentNotifications)plugin).OnAgentNotify(AgentNotification.SessionChanged);
            ((IContract)plugin).OnUserAction(new ActionInfo());

            Assert.Equal(new[] { "plugin OnNotify SessionChanged", "plugin OnUserAction" }, TestPlugin.Calls.Where(call => call.StartsWith("plugin")));

            // With ThrowOnCall set, the throws do not leave the calls; they appear as text on
            // standard error, which CaptureLog gathers.
            TestPlugin.ThrowOnCall = true;
            string log = AgentFixture.CaptureLog(() =>
            {
                ((IReceivesAgentNotifications)plugin).OnAgentNotify(AgentNotification.ServiceStopping);
                ((IContract)plugin).OnUserAction(new ActionInfo());
            });

            Assert.Contains("Plugin notify error", log);
            Assert.Contains("Plugin user action error", log);
        }
    }
}
