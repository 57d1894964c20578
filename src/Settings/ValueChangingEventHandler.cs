namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Delegate for the ValueChanging event.
    /// </summary>
    /// 
    public delegate void ValueChangingEventHandler( object sender, ValueChangingEventArgs e );
}
