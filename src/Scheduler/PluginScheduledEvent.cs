/*
 * A read-only plugin view of a scheduler event. Each property reads the wrapped event when it is
 * accessed, so values are not copied at construction and follow the wrapped object. Only
 * RecurrenceType is converted, to the plugin enum, and every other value passes through unchanged.
 */
using System;

using Torritix.Asimov.Scheduler;


namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    internal sealed class PluginScheduledEvent : IPluginScheduledEvent
    {
        private readonly IScheduledEvent _ScheduledEvent;
        public EventID EventID { get { return _ScheduledEvent.EventID; } }
        public PluginRecurrenceType RecurrenceType { get { return _ScheduledEvent.RecurrenceType.Translate(); } }
        public TimeSpan TimeOfDay { get { return _ScheduledEvent.TimeOfDay; } }
        public DateTime? ExactTime { get { return _ScheduledEvent.ExactTime; } }
        public int? DayInterval { get { return _ScheduledEvent.DayInterval; } }
        public int? Day { get { return _ScheduledEvent.Day; } }
        public DayOfWeek? DayOfWeek { get { return _ScheduledEvent.DayOfWeek; } }
        public DateTime CreatedTime { get { return _ScheduledEvent.CreatedTime; } }
        public DateTime? LastTriggeredTime { get { return _ScheduledEvent.LastTriggeredTime; } }

        public PluginScheduledEvent(IScheduledEvent scheduledEvent)
        {
            _ScheduledEvent = scheduledEvent;
        }
    }
}
