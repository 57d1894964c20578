namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    ///   Binds an installed add-on to each plugin: the principle it creates hears the plugin's
    ///   lifecycle, notification and state-change calls before the plugin itself.
    /// </summary>
    public abstract class PluginAddonProvider
    {
        /// <summary>
        ///   The installed add-on provider; null when no add-on is installed.
        /// </summary>
        public static PluginAddonProvider Current { get; set; }

        /// <summary>
        ///   Creates the principle bound to the plugin; called from the plugin's constructor.
        /// </summary>
        public abstract PluginPrinciple Create(PluginPrinciple plugin);
    }
}
