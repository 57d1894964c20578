namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    /// <summary>
    /// Delegate for plugin scheduled event data changes.
    /// </summary>
    /// 
    public delegate void PluginDataChangedEventHandler( object source, PluginDataChangedEventArgs e );
}
