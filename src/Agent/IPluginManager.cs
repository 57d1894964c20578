using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Contract;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// Manages the plugins.
    /// </summary>
    /// 
    public interface IPluginManager : IDisposable
    {
        /// <summary>
        /// Gets the task executing PluginManager.Create.
        /// </summary>
        /// 
        Task CreateTask { get; }

        /// <summary>
        /// Determines if the plugin manager has been created.
        /// </summary>
        /// 
        bool IsCreated { get; }

        /// <summary>
        /// Creates the plugin manager
        /// </summary>
        /// <param name="pluginStorage"></param>
        /// 
        void Create(IPluginStorage pluginStorage);

        /// <summary>
        /// Starts the specified plugin and brings it to the Managed state.
        /// </summary>
        /// <param name="contractType">The contract type of the plugin to activate.</param>
        /// <returns>The managed plugin.</returns>
        /// 
        IManagedPlugin ActivatePlugin(Type contractType);

        /// <summary>
        /// Starts the specified plugin and brings it to the Managed state.
        /// </summary>
        /// <param name="contractType">The contract type of the plugin to activate.</param>
        /// <param name="managedPlugin">A ManagedPlugin instance if the method succeeds, otherwise null.</param>
        /// <returns>True if the method succeeds; otherwise false.</returns>
        /// 
        bool TryActivatePlugin(Type contractType, out IManagedPlugin managedPlugin);

        /// <summary>
        /// Disables the specified plugin.
        /// </summary>
        /// <param name="contractType">The contract type of the plugin to disable managemnet of.</param>
        /// <returns>The plugin.</returns>
        /// 
        IManagedPlugin DeactivatePlugin(Type contractType);

        /// <summary>
        /// Disables the specified plugin.
        /// </summary>
        /// <param name="contractType">The contract type of the plugin to disable managemnet of.</param>
        /// <param name="managedPlugin">A ManagedPlugin instance if the method succeeds, otherwise null.</param>
        /// <returns>True if the method succeeds; otherwise false.</returns>
        /// 
        bool TryDeactivatePlugin(Type contractType, out IManagedPlugin managedPlugin);

        /// <summary>
        /// Starts the all plugins that are currently in the Registered state.
        /// </summary>
        /// 
        void ActivatePlugins();
    }

}
