using System;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Delegate for the MetadataChanging event.
    /// </summary>
    /// 
    public delegate void MetadataChangingEventHandler( object sender, MetadataChangingEventArgs e );
}
