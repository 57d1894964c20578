using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Delegate for the MetadataChanged event.
    /// </summary>
    /// 
    public delegate void MetadataChangedEventHandler( object sender, MetadataChangedEventArgs e );
}
