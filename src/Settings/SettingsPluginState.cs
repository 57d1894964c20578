namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Enabled is declared first, so it is the default value of the enum.
    /// </summary>
    public enum SettingsPluginState
    {
        /// <summary>
        /// True if the plugin does not want to block itself.
        /// </summary>
        /// 
        Enabled,

        /// <summary>
        /// True if the plugin wants to block itself.
        /// </summary>
        /// 
        Disabled,
    }
}
