namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Validates a value of a Activatable Setting.
    /// </summary>
    /// <param name="value">The value to validate.</param>
    /// <returns>True if the value is valid; false otherwise.</returns>
    /// 
    internal delegate bool? ValidationHandler( object value );
}
