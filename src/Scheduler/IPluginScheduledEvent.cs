using Torritix.Asimov.Scheduler;
using System;
using System.Collections.Generic;

using DataSet = System.Collections.Generic.Dictionary< Torritix.Asimov.Scheduler.EventID, Torritix.Enterprise.Client.Framework.Scheduler.IPluginScheduledEvent >;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    /// <summary>
    /// Class for plugin scheduled event.
    /// </summary>
    public interface IPluginScheduledEvent
    {
        /// <summary>
        /// Gets the event ID.
        /// </summary>
        /// 
        EventID EventID { get; }

        /// <summary>
        /// Gets the recurrence type.
        /// </summary>
        /// 
        PluginRecurrenceType RecurrenceType { get; }

        /// <summary>
        /// Gets the time of day the event occur.
        /// </summary>
        /// 
        TimeSpan TimeOfDay { get; }

        /// <summary>
        /// Gets the exact time of the event will occur if it is one time only event.
        /// </summary>
        /// 
        DateTime? ExactTime { get; }

        /// <summary>
        /// Gets the days interval of the event will occur if it is EveryNumberOfDays event.
        /// </summary>
        /// 
        int? DayInterval { get; }

        /// <summary>
        /// Gets the day of the month that the event will occur if it is monthly event.
        /// </summary>
        /// 
        int? Day { get; }

        /// <summary>
        /// Gets the day of the week that the event will occur if it is weekly event.
        /// </summary>
        /// 
        DayOfWeek? DayOfWeek { get; }

        /// <summary>
        /// Gets the time the instance was created. Although the local date time is used at present,
        /// it should be converted to utc date time that is stored in sqlite database.
        /// </summary>
        /// 
        DateTime CreatedTime { get; }

        /// <summary>
        /// Gets the time of the last triggered event.
        /// </summary>
        /// 
        DateTime? LastTriggeredTime { get; }
    }
}
