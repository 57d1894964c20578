namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Supply a value for the IsActive property of an internal ActivatableSettings.
    /// </summary>
    /// 
    public delegate bool IsActivePropertyDelegate();
}
