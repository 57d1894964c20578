/*
 * Extension methods convert a recurrence type between the scheduler's enum and the plugin-facing
 * enum, in both directions, through one EnumConverter pairing.
 */
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.Scheduler;


namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    internal static class RecurrenceTypeEx
    {
        public static PluginRecurrenceType Translate(this RecurrenceType value)
        {
            return EnumConverter<RecurrenceType, PluginRecurrenceType>.Translate(value);
        }

        public static RecurrenceType Translate(this PluginRecurrenceType value)
        {
            return EnumConverter<RecurrenceType, PluginRecurrenceType>.Translate(value);
        }
    }
}
