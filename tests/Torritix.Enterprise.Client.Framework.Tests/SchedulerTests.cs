/*
 * Tests the per-plugin schedulers that TestPlugin and FailingPlugin received over the host's
 * scheduler. The tests cover one-time and recurring registration, listing and removal, change
 * notifications, and the point that a stopped plugin's scheduler delivers nothing more while other
 * plugins keep firing. Expiry handlers run apart from the test thread, so they add to their lists
 * under a lock. The tests poll with SpinWait.SpinUntil up to WAIT and then sleep a little more, so
 * that an extra, late firing would still be counted. Event IDs are fixed for each test and are
 * unregistered in finally blocks, because registering an ID that is already in use throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Torritix.Asimov.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Tests.Plugin.Bootstrap;
using Torritix.Tests.Plugin.Test;
using Xunit;

namespace Torritix.Enterprise.Client.Framework.Tests
{
    /// <summary>
    /// The schedulers that the plugins got at their start, over the scheduler the host set on the
    /// agent storage.
    /// </summary>
    [Collection("Agent")]
    public sealed class SchedulerTests
    {
        /// <summary>
        /// Upper bound for polling; the events in these tests are due within a second or are
        /// already past.
        /// </summary>
        private static readonly TimeSpan WAIT = TimeSpan.FromSeconds(5);

        private readonly AgentFixture _Fixture;

        public SchedulerTests(AgentFixture fixture)
        {
            _Fixture = fixture;
        }

        [Fact]
        public void OneTimeEventFiresOnceAndOneAlreadyPastFiresAtOnce()
        {
            IPluginScheduler scheduler = TestPlugin.Instance.Scheduler;
            var fired = new List<PluginSchedulerEventArgs>();
            PluginSchedulerEventHandler onExpired = (source, e) => { lock (fired) { fired.Add(e); } };
            scheduler.EventExpired += onExpired;
            try
            {
                DateTime time = DateTime.Now.AddMilliseconds(500);
                // Due 500 ms from now, while event 2 is a day in the past and must fire at once
                // rather than be skipped.
                IPluginScheduledEvent scheduledEvent = scheduler.RegisterOneTimeEvent(1, time);
                scheduler.RegisterOneTimeEvent(2, DateTime.Now.AddDays(-1));

                Assert.True(SpinWait.SpinUntil(() => fired.Count == 2, WAIT));
                // The extra 300 ms lets a second firing of either event show up in the count
                // checked below.
                Thread.Sleep(300);

                // Single also asserts that event 1 fired just once.
                PluginSchedulerEventArgs first = fired.Single(e => e.ScheduledEvent.EventID.Equals((EventID)1));
                Assert.Equal(PluginRecurrenceType.OneTimeOnly, first.ScheduledEvent.RecurrenceType);
                // Both the event's ExactTime and the args' ScheduledFor carry the registered time,
                // not the moment it fired.
                Assert.Equal(time, first.ScheduledEvent.ExactTime);
                Assert.Equal(time, first.ScheduledFor);
                Assert.NotNull(scheduledEvent.LastTriggeredTime);
                Assert.Equal(2, fired.Count);
            }
            finally
            {
                scheduler.EventExpired -= onExpired;
                scheduler.UnregisterEvent(1);
                scheduler.UnregisterEvent(2);
            }
        }

        [Fact]
        public void RecurringEventsAreRegisteredListedAndFiredOnTheirDayAndRemoved()
        {
            IPluginScheduler scheduler = TestPlugin.Instance.Scheduler;
            var fired = new List<PluginSchedulerEventArgs>();
            PluginSchedulerEventHandler onExpired = (source, e) => { lock (fired) { fired.Add(e); } };
            DateTime now = DateTime.Now;
            // One second ahead, taken as a time of day, so all three recurring events become due
            // today within WAIT.
            TimeSpan time = now.AddSeconds(1).TimeOfDay;
            scheduler.EventExpired += onExpired;
            try
            {
                IPluginScheduledEvent daily = scheduler.RegisterEveryNumberOfDaysEvent(10, 3, time);
                IPluginScheduledEvent weekly = scheduler.RegisterWeeklyEvent(11, now.DayOfWeek, time);
                IPluginScheduledEvent monthly = scheduler.RegisterMonthlyEvent(12, now.Day, time);
                // Same day and time on the other plugin's scheduler; it must never reach
                // TestPlugin's handler or its event list.
                FailingPlugin.Instance.Scheduler.RegisterWeeklyEvent(13, now.DayOfWeek, time);

                Assert.Equal((PluginRecurrenceType.EveryNumberOfDays, 3, time), (daily.RecurrenceType, daily.DayInterval, daily.TimeOfDay));
                Assert.Equal((PluginRecurrenceType.Weekly, now.DayOfWeek, time), (weekly.RecurrenceType, weekly.DayOfWeek, weekly.TimeOfDay));
                Assert.Equal((PluginRecurrenceType.Monthly, now.Day, time), (monthly.RecurrenceType, monthly.Day, monthly.TimeOfDay));
                // GetEvents lists this scheduler's own IDs only, without 13; they are sorted by
                // hash code, which the assertion expects to give 10, 11, 12.
                Assert.Equal(new[] { 10, 11, 12 }.Select(id => (EventID)id), scheduler.GetEvents().Select(item => item.EventID).OrderBy(id => id.GetHashCode()));
                // A used ID is refused even for a different kind of event.
                Assert.Throws<InvalidOperationException>(() => scheduler.RegisterOneTimeEvent(10, now));

                // Each recurring event is due today at the chosen time, so all three firings carry
                // ScheduledFor equal to today's date plus that time.
                Assert.True(SpinWait.SpinUntil(() => fired.Count(e => e.ScheduledFor == now.Date + time) == 3, WAIT));
                Thread.Sleep(300);
                Assert.DoesNotContain(fired, e => e.ScheduledEvent.EventID.Equals((EventID)13));
                // Unregistering returns true when the event existed and false on a second try.
                Assert.True(scheduler.UnregisterEvent(10));
                Assert.False(scheduler.UnregisterEvent(10));
            }
            finally
            {
                scheduler.EventExpired -= onExpired;
                scheduler.UnregisterEvent(11);
                scheduler.UnregisterEvent(12);
                FailingPlugin.Instance.Scheduler.UnregisterEvent(13);
            }
        }

        [Fact]
        public void ChangesAreRaisedAndAStoppedPluginsSchedulerFallsSilent()
        {
            IPluginScheduler scheduler = TestPlugin.Instance.Scheduler;
            var changes = new List<PluginChangeSource>();
            var fired = new List<string>();
            scheduler.EventDataChanged += (source, e) => changes.Add(e.ChangeSource);
            scheduler.EventExpired += (source, e) => { lock (fired) { fired.Add("test"); } };
            PluginSchedulerEventHandler onFailingExpired = (source, e) => { lock (fired) { fired.Add("failing"); } };
            FailingPlugin.Instance.Scheduler.EventExpired += onFailingExpired;

            scheduler.RegisterWeeklyEvent(20, DayOfWeek.Sunday, TimeSpan.Zero);
            scheduler.UnregisterEvent(20);

            // Registering and then unregistering each raise one EventDataChanged with the Internal
            // source: two entries.
            Assert.Equal(new[] { PluginChangeSource.Internal, PluginChangeSource.Internal }, changes);

            // Deactivating the contract and calling OnStopPlugin directly stops TestPlugin, while
            // FailingPlugin keeps running.
            _Fixture.Manager.DeactivatePlugin(typeof(Contract.Test.ITest));
            ((IAgentPlugin)TestPlugin.Instance).OnStopPlugin();
            try
            {
                // Due now, so it fires at once on the running plugin's scheduler.
                FailingPlugin.Instance.Scheduler.RegisterOneTimeEvent(21, DateTime.Now);

                Assert.True(SpinWait.SpinUntil(() => fired.Contains("failing"), WAIT));
                // TestPlugin's expiry handler is still attached but gets nothing once stopped, and
                // the stop adds no change notification.
                Assert.DoesNotContain("test", fired);
                Assert.Equal(2, changes.Count);
            }
            finally
            {
                FailingPlugin.Instance.Scheduler.EventExpired -= onFailingExpired;
                FailingPlugin.Instance.Scheduler.UnregisterEvent(21);
                // Restarts TestPlugin through the fixture's storage so that later tests find a
                // live scheduler and settings; the contract is activated again by the other test
                // classes' constructors.
                _Fixture.Storage.StartPlugin(TestPlugin.Instance);
            }
        }
    }
}
