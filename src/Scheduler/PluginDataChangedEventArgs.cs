/*
 * Exposes a scheduler data-change notification to plugins. The change source is translated to the
 * plugin enum each time it is read.
 */
using System;

using Torritix.Asimov.Scheduler;


namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    public sealed class PluginDataChangedEventArgs : EventArgs
    {
        private readonly DataChangedEventArgs _Args;
        public PluginChangeSource ChangeSource { get { return _Args.ChangeSource.Translate(); } }

        internal PluginDataChangedEventArgs(DataChangedEventArgs args)
        {
            _Args = args;
        }
    }
}
