namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Delegate for a flag handler.
    /// </summary>
    /// <param name="context">The context for the handler.</param>
    /// <returns>True if the handler applies; otherwise false.</returns>
    /// 
    internal delegate bool FlagHandler(SettingsModifierContext context);
}
