/*
 * Implements the ITest contract with a plugin that logs each lifecycle and notification call to
 * the console. At start it enables notifications, subscribes to the scheduler and registers one
 * event due three seconds later; at stop it undoes both. Its settings come from two handlers: a
 * proxy item Greeting that reads and writes the _Greeting field, and the static RetryCount value
 * of SampleSettings.
 */
using System;
using System.Collections.Generic;
using Torritix.Asimov.Configuration;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Notification;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;

namespace Torritix.Sample.Plugin.Test
{
    /// <summary>
    /// A sample plugin of the ITest contract: it hears notifications, schedules an event and
    /// serves a proxy item and a static settings class.
    /// </summary>
    [PluginInfo("3f0c2a9e-8d41-4b6a-b2e7-5c9d1f0a7e34", "Sample Test", "1.0.0", "Sample plugin of the ITest contract")]
    public sealed class SamplePlugin : Plugin<SamplePlugin>, ITest
    {
        /// <summary>
        /// Read and written only by the Greeting proxy item's getter and setter.
        /// </summary>
        private object _Greeting = "Hello";

        public SamplePlugin(IAgent agent) : base(agent)
        {
        }

        protected override SettingsRequestHandler[] CreateSettingsHandler()
        {
            return new SettingsRequestHandler[]
            {
                new ProxySettingsHandler(new[]
                {
                    new ProxySettingsItem(new SettingsName("Greeting"), value => _Greeting = value, () => _Greeting, new SettingsMetadata("Greeting of the sample plugin", null, false, false, false)),
                }),
                new StaticSettingsHandler<SampleSettings>(),
            };
        }

        protected override void OnStart()
        {
            // Notifications are enabled before the scheduler subscription, and OnStop turns them
            // off again.
            EnableNotifying(NotifyingActivationMode.Activate, new NotifyAlways());
            Scheduler.EventExpired += Scheduler_EventExpired;
            // Schedules a one-time event three seconds ahead in local time, well inside the host's
            // ten-second wait.
            IPluginScheduledEvent scheduledEvent = Scheduler.RegisterOneTimeEvent(1, DateTime.Now.AddSeconds(3));
            Console.WriteLine($"  [plugin] started; event {scheduledEvent.EventID} scheduled for {scheduledEvent.ExactTime:HH:mm:ss}");
        }

        protected override void OnActivate()
        {
            // The plugin sets its own state to Active here, and the host prints that state after
            // ActivatePlugins.
            PluginStateInfo = PluginStateInfo.Active;
            Console.WriteLine("  [plugin] activated");
        }

        protected override void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            // Arguments print through NotificationArgument.ToString, so the host's two arguments
            // show as "Reason=Example, Count=2".
            Console.WriteLine($"  [plugin] notification {eventType} from {source}: {string.Join(", ", args)}");
        }

        protected override void OnNotify(AgentNotification code)
        {
            Console.WriteLine($"  [plugin] agent notification {code}");
        }

        protected override void OnDeactivate()
        {
            Console.WriteLine("  [plugin] deactivated");
        }

        protected override void OnStop()
        {
            // Removes the same handler that OnStart added, so the scheduler no longer calls into a
            // stopped plugin.
            Scheduler.EventExpired -= Scheduler_EventExpired;
            DisableNotifying();
            Console.WriteLine("  [plugin] stopped");
        }

        private void Scheduler_EventExpired(object source, PluginSchedulerEventArgs e)
        {
            Console.WriteLine($"  [plugin] scheduled event {e.ScheduledEvent.EventID} fired, scheduled for {e.ScheduledFor:HH:mm:ss}");
        }
    }

    /// <summary>
    /// The sample plugin's static settings, kept in Test.SampleSettings.cfg.
    /// </summary>
    public sealed class SampleSettings : Config<SampleSettings>
    {
        public static ConfigValue<int> RetryCount
        {
            // The host shows this item before and after setting it to 5; the value 3 and the
            // metadata are passed to Get on every read.
            get { return Get(3, new SettingsMetadata("How often the sample plugin retries", null, false, false, false)); }
            set { Set(value); }
        }
    }
}
