using System;
using System.Collections.Generic;
using Torritix.Asimov.Scheduler;

namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    /// <summary>
    /// Scheduler for plugin own events in agent.
    /// </summary>
    /// 
    public interface IPluginScheduler : IDisposable
    {
        /// <summary>
        /// Event handler for plugin scheduler event fires.
        /// </summary>
        /// 
        event PluginSchedulerEventHandler EventExpired;

        /// <summary>
        /// Event handler for event data changed.
        /// </summary>
        /// 
        event PluginDataChangedEventHandler EventDataChanged;

        /// <summary>
        /// Register a monthly event.
        /// </summary>
        /// <param name="eventID">Event unique ID assigned by plugin.</param>
        /// <param name="day">Day of month this event occur.</param>
        /// <param name="time">Time of day this event occur.</param>
        /// <returns>The new scheduled evnet.</returns>
        /// <remarks>
        /// Create event will failed (show an exception) if there is an event with the same ID. If day is 
        /// not legal for a month (29, 30, 31), it will be set to last day of current month automatically.
        /// Example: 
        ///       IPluginScheduledEvent scheduledEvent = _scheduler.RegisterMonthlyEvent(
        ///              PluginEventID.BIOS_PASSWORD_CHANGED, 10, new TimeSpan(12,0,0));
        /// </remarks>
        IPluginScheduledEvent RegisterMonthlyEvent(int eventID, int day, TimeSpan time);

        /// <summary>
        /// Register a weekly event.
        /// </summary>
        /// <param name="eventID">Event unique ID assigned by plugin.</param>
        /// <param name="dayOfWeek">Day of week this event occur.</param>
        /// <param name="time">Time of day this event occur.</param>
        /// <returns> The new scheduled event.</returns>
        /// <remarks>
        /// Create event will failed (show an exception) if there is an event with the same ID.
        /// Example: 
        ///       IPluginScheduledEvent scheduledEvent = _scheduler.RegisterWeeklyEvent(
        ///              PluginEventID.BIOS_PASSWORD_CHANGED, DayOfWeek.Monday, new Timespan(12,0,0));
        /// </remarks>
        IPluginScheduledEvent RegisterWeeklyEvent(int eventID, DayOfWeek dayOfWeek, TimeSpan time);

        /// <summary>
        /// Register a every specified number days event.
        /// </summary>
        /// <param name="eventID">Event unique ID assigned by plugin.</param>
        /// <param name="dayInterval">Number of days to do the event.</param>
        /// <param name="time">Time of day this event occur.</param>
        /// <returns>The recurring event.</returns>
        /// <remarks>
        /// Create event will failed (show an exception) if there is an event with the same ID.
        /// Example: 
        ///       IPluginScheduledEvent scheduledEvent = _scheduler.RegisterEveryNumberOfDaysEvent(
        ///              PluginEventID.BIOS_PASSWORD_CHANGED, 10, new Timespan(12,0,0));
        /// </remarks>
        IPluginScheduledEvent RegisterEveryNumberOfDaysEvent(int eventID, int dayInterval, TimeSpan time);

        /// <summary>
        /// Register a one time event which will execute only once.
        /// </summary>
        /// <param name="eventID">Event unique ID assigned by plugin.</param>
        /// <param name="time">The exact time of when this event occur.</param>
        /// <returns> If the scheduled time has passed, this method will still return success, but TriggerEvent()
        /// will still be called and 'lastTriggeredTime' propety will be set in IPluginScheduledEvent.</returns>
        /// <remarks>
        /// Create event will failed (show an exception) if there is an event with the same ID.
        /// Example:
        ///       IPluginScheduledEvent scheduledEvent = _scheduler.RegisterOneTimeEvent(
        ///              PluginEventID.BIOS_PASSWORD_CHANGED, new DateTime(2007,10,10,12,0,0));
        /// </remarks>
        IPluginScheduledEvent RegisterOneTimeEvent(int eventID, DateTime time);

        /// <summary>
        /// Unregister a scheduled event.
        /// </summary>
        /// <param name="eventID">The event to unregister.</param>
        /// <returns> Whether the unregister event finished successfully.</returns>
        bool UnregisterEvent(int eventID);

        /// <summary>
        /// Returns the events registered through this scheduler as a read-only list, so callers
        /// cannot add or remove entries through it.
        /// </summary>
        IReadOnlyList<IPluginScheduledEvent> GetEvents();
    }
}
