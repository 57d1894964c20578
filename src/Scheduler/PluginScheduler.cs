/*
 * Gives one plugin contract its own view of a shared scheduler. Every call passes the name of
 * TPlugin's contract type as the owner. The constructor subscribes to the scheduler's two events
 * and Dispose unsubscribes, disposing the scheduler unless leaveActive was set. Expired events are
 * filtered to this owner, while data-change events are forwarded as they come. Integer ids are
 * cast to EventID, and results are wrapped in plugin-facing types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torritix.Asimov.Scheduler;

using Torritix.Enterprise.Client.Framework.Contract;


namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public sealed class PluginScheduler<TPlugin> : IPluginScheduler, IDisposable
                                                   where TPlugin : IContract
    {
        public event PluginSchedulerEventHandler EventExpired;
        public event PluginDataChangedEventHandler EventDataChanged;

        public PluginScheduler(IScheduler scheduler, bool leaveActive)
        {
            _LeaveActive = leaveActive;
            // The null check comes before subscribing, so a null scheduler gives
            // ArgumentNullException and no handlers are attached.
            _Scheduler = scheduler ?? throw new ArgumentNullException("scheduler");

            _Scheduler.EventExpired += new SchedulerEventHandler(Scheduler_EventExpired);
            _Scheduler.EventDataChanged += new DataChangedEventHandler(Scheduler_EventDataChanged);
        }

        public void Dispose()
        {
            _Scheduler.EventExpired -= Scheduler_EventExpired;
            _Scheduler.EventDataChanged -= Scheduler_EventDataChanged;
            // With leaveActive false, the scheduler is treated as owned here, and the cast
            // requires it to implement IDisposable.
            if (!_LeaveActive)
            {
                ((IDisposable)_Scheduler).Dispose();
            }
        }

        public IPluginScheduledEvent RegisterMonthlyEvent(int eventID, int day, TimeSpan time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterMonthlyEvent(contractName, (EventID)eventID, day, time));
        }
        public IPluginScheduledEvent RegisterWeeklyEvent(int eventID, DayOfWeek dayOfWeek, TimeSpan time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterWeeklyEvent(contractName, (EventID)eventID, dayOfWeek, time));
        }
        public IPluginScheduledEvent RegisterEveryNumberOfDaysEvent(int eventID, int dayInterval, TimeSpan time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterEveryNumberOfDaysEvent(contractName, (EventID)eventID, dayInterval, time));
        }
        public IPluginScheduledEvent RegisterOneTimeEvent(int eventID, DateTime time)
        {
            return DelegateRegister(contractName => _Scheduler.RegisterOneTimeEvent(contractName, (EventID)eventID, time));
        }
        public Boolean UnregisterEvent(int eventID)
        {
            // The boolean result passes through unchanged.
            return Delegate(contractName => _Scheduler.UnregisterEvent(contractName, (EventID)eventID),
                            result => result);
        }
        public IReadOnlyList<IPluginScheduledEvent> GetEvents()
        {
            // The owner's events are wrapped one by one into a read-only list.
            return Delegate(contractName => _Scheduler.GetEvents(contractName),
                            result => result.Select(item => new PluginScheduledEvent(item)).ToList().AsReadOnly());
        }

        private void Scheduler_EventExpired(Object source, SchedulerEventArgs e)
        {
            // The shared scheduler raises every owner's events; only this plugin's own are passed on.
            if (Delegate(contractName => _Scheduler.GetEvents(contractName), result => result.Contains(e.ScheduledEvent)))
            {
                OnEventExpired(new PluginSchedulerEventArgs(e));
            }
        }
        private void Scheduler_EventDataChanged(Object source, DataChangedEventArgs e)
        {
            // There is no owner filter here, so every PluginScheduler on the same scheduler
            // forwards each data change.
            OnEventDataChanged(new PluginDataChangedEventArgs(e));
        }

        private void OnEventExpired(PluginSchedulerEventArgs e)
        {
            // The null-conditional call skips raising when nobody is subscribed.
            EventExpired?.Invoke(this, e);
        }
        private void OnEventDataChanged(PluginDataChangedEventArgs e)
        {
            EventDataChanged?.Invoke(this, e);
        }

        private IPluginScheduledEvent DelegateRegister(Func<string, IScheduledEvent> execute)
        {
            return Delegate(execute, result => new PluginScheduledEvent(result));
        }
        /// <summary>
        /// Runs the scheduler call with this plugin's contract name, then maps its result. For
        /// example, UnregisterEvent uses the identity mapping, and the Register methods wrap the
        /// result in PluginScheduledEvent.
        /// </summary>
        private TResult Delegate<TResult, TOriginalResult>(Func<string, TOriginalResult> execute,
                                                           Func<TOriginalResult, TResult> translate)
        {
            string contractName = PluginMetadata<TPlugin>.ContractType.Name;
            return translate(execute(contractName));
        }

        private readonly bool _LeaveActive;
        private readonly IScheduler _Scheduler;
    }
}
