using Torritix.Enterprise.Client.Framework.Contract.Common;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// An interface to access plugin state
    /// </summary>
    public interface IManagedPlugin
    {
        /// <summary>
        /// Occurs when the plugin state is changing.
        /// </summary>
        event PluginStateChangedEventHandler PluginStateChanged;

        /// <summary>
        /// Returns the plug-in state.
        /// </summary> 
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1044" )]
        [System.Obsolete( "This property will be removed soon. Please use PluginStateInfo instead.")]
        PluginState PluginState { get; set; }

        /// <summary>
        /// Returns the plugin state along with additional information
        /// </summary>
        [System.Diagnostics.CodeAnalysis.SuppressMessage( "Microsoft.Design", "CA1044" )]
        PluginStateInfo PluginStateInfo { get; set; }

        /// <summary>
        /// Called by PluginManager to activate the plugin.
        /// </summary>
        void OnActivatePlugin();

        /// <summary>
        /// Called by PluginManager to deactivate the plugin.
        /// </summary>
        void OnDeactivatePlugin();
    }
}
