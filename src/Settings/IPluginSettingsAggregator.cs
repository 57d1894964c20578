using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Interface for causing a plugin's settings to function.
    /// </summary>
    /// 
    public interface IPluginSettingsAggregator
    {
        /// <summary>
        /// Gets the plugin contract name.
        /// </summary>
        /// 
        string ContractName { get; }

        /// <summary>
        /// Gets the SettingsItemBuilder for the plugin.
        /// </summary>
        /// 
        SettingsItemBuilder SettingsItemBuilder { get; }

        /// <summary>
        /// Requests that the provided handler handle setting dynamically created.
        /// </summary>
        /// <param name="handler">The SettingsRequestHandler.</param>
        /// 
        void AddHandler(SettingsRequestHandler handler);

        /// <summary>
        /// Requests that the provided handler stop handling setting dynamically created.
        /// </summary>
        /// <param name="handler">The SettingsRequestHandler.</param>
        /// <returns>True if the handler was found and removed; otherwise false.</returns>
        /// 
        bool RemoveHandler( SettingsRequestHandler handler );
    }
}
