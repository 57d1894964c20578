namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Delegate for the ValueChangeDiagnostic event.
    /// </summary>
    /// 
    public delegate void ValueChangeDiagnosticEventHandler( object sender, ValueChangeDiagnosticEventArgs e );
}
