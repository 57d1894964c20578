namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Obtains the current value for a setting.
    /// </summary>
    /// <returns></returns>
    /// 
    internal delegate object ValueHandler(SettingsModifierContext context);
}
