using System;
using Torritix.Enterprise.Client.Framework.Contract;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// Delegate for plugin state changed events.
    /// </summary>
    /// 
    public delegate void PluginStateChangedEventHandler( object sender, PluginStateChangedEventArgs e );
}
