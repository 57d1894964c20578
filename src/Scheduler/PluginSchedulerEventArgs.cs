/*
 * Exposes a scheduler expiry notification to plugins. ScheduledEvent builds a new wrapper on each
 * read, so two reads return different instances. ScheduledFor passes through.
 */
using System;

using Torritix.Asimov.Scheduler;


namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public sealed class PluginSchedulerEventArgs : EventArgs
    {
        private readonly SchedulerEventArgs _Args;
        public IPluginScheduledEvent ScheduledEvent { get { return new PluginScheduledEvent(_Args.ScheduledEvent); } }
        public DateTime ScheduledFor { get { return _Args.ScheduledFor; } }

        internal PluginSchedulerEventArgs(SchedulerEventArgs args)
        {
            _Args = args;
        }
    }
}
