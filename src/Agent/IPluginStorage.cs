using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Torritix.Asimov.Scheduler;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Notification;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// Manages plugin collection.
    /// </summary>
    public interface IPluginStorage
    {
        /// <summary>
        /// Populates the internal collections with information about the specified plugins.
        /// </summary>
        /// <param name="sourceList">The list of plugin source information to load.</param>
        /// <returns>The list of plugins that were loaded.</returns>
        List< IContract > LoadPlugins( IEnumerable< PluginSource > sourceList );

        /// <summary>
        /// Starts the specified plugin and brings it to the Managed state.
        /// </summary>
        /// <param name="agentPlugin">The plugin to start.</param>
        /// <returns>True if the method succeeds; otherwise false.</returns>
        bool StartPlugin( IContract agentPlugin );

        /// <summary>
        /// Looks up the single loaded plugin registered for the given type; FindPluginsByType
        /// covers the case where several plugins share that type.
        /// </summary>
        IContract FindPluginByType( Type type );
        /// <summary>
        /// Returns every loaded plugin matching the type, so callers that expect more than one
        /// match use this instead of FindPluginByType.
        /// </summary>
        IEnumerable<IContract> FindPluginsByType( Type type );

        /// <summary>
        /// Find a plugin by contract name.
        /// </summary>
        /// <param name="contractName">The requested contract name.</param>
        /// <param name="throwException">If true, throw an exception if the name is invalid. If false, return null (successfully).</param>
        /// <returns>The plugin.</returns>
        IContract FindPluginByContractName( string contractName, bool throwException );

        /// <summary>
        /// Starts the specified plugin and brings it to the Managed state.
        /// </summary>
        /// <param name="contractType">The contract type of the plugin to activate.</param>
        /// <param name="managedPlugin">A ManagedPlugin instance if the method succeeds, otherwise null.</param>
        /// <returns>True if the method succeeds; otherwise false.</returns>
        bool TryActivatePlugin( Type contractType, out IManagedPlugin managedPlugin );

        /// <summary>
        /// Starts the specified plugin and brings it to the Managed state.
        /// </summary>
        /// <param name="contractType">The contract type of the plugin to activate.</param>
        /// <returns>The managed plugin.</returns>
        IManagedPlugin ActivatePlugin( Type contractType );

        /// <summary>
        /// Gets the PluginManager.
        /// </summary>
        /// <returns>The PluginManager.</returns>
        IPluginManager GetPluginManager();
        /// <summary>
        /// Gives access to the event manager that routes notifications to the loaded plugins.
        /// </summary>
        IEventManager GetEventManager();
        /// <summary>
        /// Gives access to the scheduler that the plugin storage holds alongside the plugin manager
        /// and event manager.
        /// </summary>
        IScheduler GetScheduler();
    }
}
