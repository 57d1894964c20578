namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Delegate for the ValueChanged event.
    /// </summary>
    /// 
    public delegate void ValueChangedEventHandler( object sender, ValueChangedEventArgs e );
}
