/*
 * Event data holding a plugin's state before and after a change. PluginManager.WaitForState
 * finishes its wait when ValueTo holds the state it is waiting for.
 */
using System;
using Torritix.Enterprise.Client.Framework.Contract.Common;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// EventArgs for PluginStateChanged event
    /// </summary>
    public class PluginStateChangedEventArgs : EventArgs
    {
        public PluginStateInfo ValueFrom { get; }
        public PluginStateInfo ValueTo { get; }
        /// <summary>
        /// Wraps each bare state in a PluginStateInfo built with its single-argument constructor,
        /// then delegates to the other constructor.
        /// </summary>
        [Obsolete("This constructor will be removed soon. Please use the other one taking PluginStateInfo values.")]
        public PluginStateChangedEventArgs(PluginState valueFrom, PluginState valueTo) : this( new PluginStateInfo( valueFrom), new PluginStateInfo( valueTo ) ) { }

        public PluginStateChangedEventArgs( PluginStateInfo valueFrom, PluginStateInfo valueTo )
        {
            ValueFrom = valueFrom;
            ValueTo = valueTo;
        }
    }
}
