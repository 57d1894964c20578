using System;
using System.Collections.Generic;
using System.Net.Sockets;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Notification;

namespace Torritix.Enterprise.Client.Framework.Notification
{
    /// <summary>
    /// Interface class for Event Manager.
    /// </summary>
    /// <example> Sample code:
    /// <code>
    /// public void OnCreateEventManager(IPluginNotificaitonHandler pluginObject)
    /// {
    ///     var eventIds = {new EvtId_AgentEnableCompleted_V1(), new EvtId_AgentDisableCompleted_V1();}
    ///     _agent.EventManager.RegisterIncluding(pluginObject, eventIds );
    /// }
    /// 
    /// public void EnableAgent()
    /// {
    ///     _agent.EventManager.RegisterExcluding(this);
    /// 
    ///     foreach( String module in moduleNames ) {
    /// <para>
    ///         _agent.PluginManager.TryActivatePlugin( type, out managedPlugin ) )
    /// </para>
    ///     }
    /// }
    /// </code>
    /// </example>
    public interface IEventManager
    {
        /// <summary>
        /// Register for event notification.
        /// </summary>
        /// <typeparam name="T">Plugin notification handler type.</typeparam>
        /// <param name="plugin">Plugin object.</param>
        void RegisterAlways<T>(T plugin) where T : IContract, IPluginNotificationHandler;
        
        /// <summary>
        /// Register for all events except specified events.
        /// </summary>
        /// <param name="plugin">Plugin object.</param>
        /// <param name="eventIdArray">Event Id list.</param>
        /// <typeparam name="T">Plugin notification handler type.</typeparam>
        /// <remarks>
        /// Plugin notifications happend before "OnCreate" method call will be ignored.
        /// </remarks>
        void RegisterExcluding<T>(T plugin, params Guid[] eventIdArray) where T : IContract, IPluginNotificationHandler;

        /// <summary>
        /// Register for all events except specified events.
        /// </summary>
        /// <param name="plugin">Plugin object.</param>
        /// <param name="eventIdList">Event Id list.</param>
        /// <typeparam name="T">Plugin notification handler type.</typeparam>
        /// <remarks>
        /// Plugin notifications happend before "OnCreate" method call will be ignored.
        /// </remarks>
        void RegisterExcluding<T>(T plugin, IEnumerable<Guid> eventIdList) where T : IContract, IPluginNotificationHandler;
        
        /// <summary>
        /// Register for specified events.
        /// </summary>
        /// <typeparam name="T">Plugin notification handler type.</typeparam>
        /// <param name="plugin">Plugin object.</param>
        /// <param name="eventIdArray">Event Id list.</param>
        /// <remarks>
        /// Plugin notifications happend before "OnCreate" method call will be ignored.
        /// </remarks>
        void RegisterIncluding<T>(T plugin, params Guid[] eventIdArray) where T : IContract, IPluginNotificationHandler;

        /// <summary>
        /// Register for specified events.
        /// </summary>
        /// <typeparam name="T">Plugin notification handler type.</typeparam>
        /// <param name="plugin">Plugin object.</param>
        /// <param name="eventIdList">Event Id list.</param>
        /// <remarks>
        /// Plugin notifications happend before "OnCreate" method call will be ignored.
        /// </remarks>
        void RegisterIncluding<T>(T plugin, IEnumerable<Guid> eventIdList) where T : IContract, IPluginNotificationHandler;
        
        /// <summary>
        /// Unregister all event notifications.
        /// </summary>
        /// <param name="plugin">Plugin object.</param>
        /// <typeparam name="T">Plugin notification handler type.</typeparam>
        void Unregister<T>(T plugin) where T : IContract, IPluginNotificationHandler;
        /// <summary>
        /// Sends one event to a single plugin; args defaults to null, so handlers must accept a
        /// missing argument list.
        /// </summary>
        void Notify<T>( T plugin, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args = null) where T : IContract;
        /// <summary>
        /// Sends the same event to each plugin in the list; an empty list sends nothing.
        /// </summary>
        void NotifyGroup<T>( IEnumerable<T> pluginList, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args = null) where T : IContract;
        /// <summary>
        /// Sends the event to every plugin that registered for it, subject to each plugin's
        /// including or excluding list.
        /// </summary>
        void NotifyAll( Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args = null);
    }

    /// <summary>
    /// Says whether a notification aimed at a plugin that is not active is dropped or first
    /// activates that plugin; Undefined is the default value of the enum.
    /// </summary>
    public enum NotifyingActivationMode
    {
        Undefined,
        Ignore,
        Activate,
    }
}
