// Stand-in for the maker's scheduler library Torritix.Asimov.Scheduler, which can't be had here:
// the types the plugin scheduler calls and one scheduler that keeps its events in memory and
// checks them with a timer.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Torritix.Asimov.Scheduler
{
    public enum RecurrenceType
    {
        OneTimeOnly,
        EveryNumberOfDays,
        Weekly,
        Monthly,
    }

    public enum ChangeSource
    {
        Undefined,
        Internal,
        External,
    }

    /// <summary>
    /// The ID an owner gives its event.
    /// </summary>
    public struct EventID : IEquatable<EventID>
    {
        private readonly int _Value;

        private EventID(int value)
        {
            _Value = value;
        }

        public static explicit operator EventID(int value)
        {
            return new EventID(value);
        }

        public bool Equals(EventID other)
        {
            return _Value == other._Value;
        }

        public override bool Equals(object obj)
        {
            return obj is EventID other && Equals(other);
        }

        public override int GetHashCode()
        {
            return _Value;
        }

        public override string ToString()
        {
            return _Value.ToString();
        }
    }

    /// <summary>
    /// A scheduled event; only the fields of its recurrence type have values.
    /// </summary>
    public interface IScheduledEvent
    {
        EventID EventID { get; }
        RecurrenceType RecurrenceType { get; }
        TimeSpan TimeOfDay { get; }
        DateTime? ExactTime { get; }
        int? DayInterval { get; }
        int? Day { get; }
        DayOfWeek? DayOfWeek { get; }
        DateTime CreatedTime { get; }
        DateTime? LastTriggeredTime { get; }
    }

    public sealed class SchedulerEventArgs : EventArgs
    {
        public IScheduledEvent ScheduledEvent { get; }
        public DateTime ScheduledFor { get; }

        public SchedulerEventArgs(IScheduledEvent scheduledEvent, DateTime scheduledFor)
        {
            ScheduledEvent = scheduledEvent;
            ScheduledFor = scheduledFor;
        }
    }

    public sealed class DataChangedEventArgs : EventArgs
    {
        public ChangeSource ChangeSource { get; }

        public DataChangedEventArgs(ChangeSource changeSource)
        {
            ChangeSource = changeSource;
        }
    }

    public delegate void SchedulerEventHandler(object source, SchedulerEventArgs e);

    public delegate void DataChangedEventHandler(object source, DataChangedEventArgs e);

    /// <summary>
    /// Keeps events per owner and raises EventExpired when one is due.
    /// </summary>
    public interface IScheduler : IDisposable
    {
        event SchedulerEventHandler EventExpired;
        event DataChangedEventHandler EventDataChanged;

        IScheduledEvent RegisterMonthlyEvent(string owner, EventID eventID, int day, TimeSpan time);
        IScheduledEvent RegisterWeeklyEvent(string owner, EventID eventID, DayOfWeek dayOfWeek, TimeSpan time);
        IScheduledEvent RegisterEveryNumberOfDaysEvent(string owner, EventID eventID, int dayInterval, TimeSpan time);
        IScheduledEvent RegisterOneTimeEvent(string owner, EventID eventID, DateTime time);
        bool UnregisterEvent(string owner, EventID eventID);
        IEnumerable<IScheduledEvent> GetEvents(string owner);
    }

    /// <summary>
    /// A scheduler that keeps its events in memory, in local time, and checks them every 100 ms.
    /// </summary>
    public sealed class InMemoryScheduler : IScheduler
    {
        private static readonly TimeSpan CHECK_INTERVAL = TimeSpan.FromMilliseconds(100);

        private readonly Dictionary<string, Dictionary<EventID, ScheduledEvent>> _OwnerEvents = new Dictionary<string, Dictionary<EventID, ScheduledEvent>>();
        private readonly Timer _Timer;

        public event SchedulerEventHandler EventExpired;
        public event DataChangedEventHandler EventDataChanged;

        public InMemoryScheduler()
        {
            _Timer = new Timer(state => RaiseDueEvents(), null, CHECK_INTERVAL, CHECK_INTERVAL);
        }

        public IScheduledEvent RegisterMonthlyEvent(string owner, EventID eventID, int day, TimeSpan time)
        {
            return Register(owner, new ScheduledEvent(eventID, RecurrenceType.Monthly, time) { Day = day });
        }

        public IScheduledEvent RegisterWeeklyEvent(string owner, EventID eventID, DayOfWeek dayOfWeek, TimeSpan time)
        {
            return Register(owner, new ScheduledEvent(eventID, RecurrenceType.Weekly, time) { DayOfWeek = dayOfWeek });
        }

        public IScheduledEvent RegisterEveryNumberOfDaysEvent(string owner, EventID eventID, int dayInterval, TimeSpan time)
        {
            if (dayInterval < 1)
            {
                throw new ArgumentOutOfRangeException(nameof(dayInterval));
            }
            return Register(owner, new ScheduledEvent(eventID, RecurrenceType.EveryNumberOfDays, time) { DayInterval = dayInterval });
        }

        public IScheduledEvent RegisterOneTimeEvent(string owner, EventID eventID, DateTime time)
        {
            return Register(owner, new ScheduledEvent(eventID, RecurrenceType.OneTimeOnly, time.TimeOfDay) { ExactTime = time });
        }

        public bool UnregisterEvent(string owner, EventID eventID)
        {
            bool removed;
            lock (_OwnerEvents)
            {
                removed = _OwnerEvents.TryGetValue(owner, out var events) && events.Remove(eventID);
            }
            if (removed)
            {
                EventDataChanged?.Invoke(this, new DataChangedEventArgs(ChangeSource.Internal));
            }
            return removed;
        }

        public IEnumerable<IScheduledEvent> GetEvents(string owner)
        {
            lock (_OwnerEvents)
            {
                return _OwnerEvents.TryGetValue(owner, out var events) ? events.Values.ToList() : new List<ScheduledEvent>();
            }
        }

        public void Dispose()
        {
            _Timer.Dispose();
        }

        private IScheduledEvent Register(string owner, ScheduledEvent scheduledEvent)
        {
            lock (_OwnerEvents)
            {
                if (!_OwnerEvents.TryGetValue(owner, out var events))
                {
                    _OwnerEvents.Add(owner, events = new Dictionary<EventID, ScheduledEvent>());
                }
                if (events.ContainsKey(scheduledEvent.EventID))
                {
                    throw new InvalidOperationException($"Event {scheduledEvent.EventID} of {owner} is already registered");
                }
                scheduledEvent.NextTime = scheduledEvent.GetFirstTime();
                events.Add(scheduledEvent.EventID, scheduledEvent);
            }
            EventDataChanged?.Invoke(this, new DataChangedEventArgs(ChangeSource.Internal));
            return scheduledEvent;
        }

        private void RaiseDueEvents()
        {
            // Only one check runs at a time; a slow handler makes the next ticks pass.
            if (!Monitor.TryEnter(_Timer))
            {
                return;
            }
            try
            {
                DateTime now = DateTime.Now;
                List<ScheduledEvent> dueEvents;
                lock (_OwnerEvents)
                {
                    dueEvents = _OwnerEvents.Values.SelectMany(events => events.Values).Where(item => item.NextTime <= now).ToList();
                }
                foreach (ScheduledEvent dueEvent in dueEvents)
                {
                    DateTime scheduledFor = dueEvent.NextTime.Value;
                    dueEvent.LastTriggeredTime = now;
                    dueEvent.NextTime = dueEvent.GetNextTime(scheduledFor);
                    EventExpired?.Invoke(this, new SchedulerEventArgs(dueEvent, scheduledFor));
                }
            }
            finally
            {
                Monitor.Exit(_Timer);
            }
        }

        private sealed class ScheduledEvent : IScheduledEvent
        {
            public ScheduledEvent(EventID eventID, RecurrenceType recurrenceType, TimeSpan timeOfDay)
            {
                EventID = eventID;
                RecurrenceType = recurrenceType;
                TimeOfDay = timeOfDay;
                CreatedTime = DateTime.Now;
            }

            public EventID EventID { get; }
            public RecurrenceType RecurrenceType { get; }
            public TimeSpan TimeOfDay { get; }
            public DateTime? ExactTime { get; set; }
            public int? DayInterval { get; set; }
            public int? Day { get; set; }
            public DayOfWeek? DayOfWeek { get; set; }
            public DateTime CreatedTime { get; }
            public DateTime? LastTriggeredTime { get; set; }

            /// <summary>
            /// When the event is due next; null when it will not be due again.
            /// </summary>
            public DateTime? NextTime { get; set; }

            /// <summary>
            /// The first time after the event was created; a one-time event keeps its exact time,
            /// so one already past is due at once.
            /// </summary>
            public DateTime? GetFirstTime()
            {
                switch (RecurrenceType)
                {
                    case RecurrenceType.OneTimeOnly:
                        return ExactTime;
                    case RecurrenceType.Weekly:
                        DateTime weekly = CreatedTime.Date.AddDays(((int)DayOfWeek.Value - (int)CreatedTime.DayOfWeek + 7) % 7) + TimeOfDay;
                        return weekly > CreatedTime ? weekly : weekly.AddDays(7);
                    case RecurrenceType.Monthly:
                        DateTime monthly = DayOfMonth(CreatedTime.Year, CreatedTime.Month);
                        return monthly > CreatedTime ? monthly : GetNextTime(monthly);
                    default:
                        DateTime daily = CreatedTime.Date + TimeOfDay;
                        return daily > CreatedTime ? daily : daily.AddDays(1);
                }
            }

            /// <summary>
            /// The time after the given one; a day past the month's end falls on its last day.
            /// </summary>
            public DateTime? GetNextTime(DateTime last)
            {
                switch (RecurrenceType)
                {
                    case RecurrenceType.OneTimeOnly:
                        return null;
                    case RecurrenceType.Weekly:
                        return last.AddDays(7);
                    case RecurrenceType.Monthly:
                        DateTime nextMonth = new DateTime(last.Year, last.Month, 1).AddMonths(1);
                        return DayOfMonth(nextMonth.Year, nextMonth.Month);
                    default:
                        return last.AddDays(DayInterval.Value);
                }
            }

            private DateTime DayOfMonth(int year, int month)
            {
                return new DateTime(year, month, Math.Min(Day.Value, DateTime.DaysInMonth(year, month))) + TimeOfDay;
            }
        }
    }
}
