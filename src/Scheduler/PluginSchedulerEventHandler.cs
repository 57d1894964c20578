namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    /// <summary>
    /// Delegate for plugin scheduler event fires.
    /// </summary>
    /// 
    public delegate void PluginSchedulerEventHandler( object source, PluginSchedulerEventArgs e );
}
