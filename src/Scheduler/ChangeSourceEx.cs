/*
 * Extension methods convert a change source between the scheduler's enum and the plugin-facing
 * enum, in both directions, using the same EnumConverter pairing.
 */
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.Scheduler;


namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    internal static class ChangeSourceEx
    {
        public static PluginChangeSource Translate(this ChangeSource value)
        {
            return EnumConverter<ChangeSource, PluginChangeSource>.Translate(value);
        }

        public static ChangeSource Translate(this PluginChangeSource value)
        {
            return EnumConverter<ChangeSource, PluginChangeSource>.Translate(value);
        }
    }
}
