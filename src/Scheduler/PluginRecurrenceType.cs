using Torritix.Asimov.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    /// <summary>
    /// Plugin scheduled event recurrence type.
    /// </summary>
    public enum PluginRecurrenceType
    {
        /// <summary>
        /// Each recurrence type fills a different nullable field on IPluginScheduledEvent:
        /// ExactTime, DayInterval, DayOfWeek or Day.
        /// </summary>
        OneTimeOnly,
        EveryNumberOfDays,
        Weekly,
        Monthly
    }
}
