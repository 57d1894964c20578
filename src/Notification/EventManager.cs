/*
 * Decides which plugin notification handlers receive each event, under one of two registration
 * modes per plugin. Exclusion mode keys the plugin to a set of event ids it skips; RegisterAlways
 * is exclusion with an empty set. Inclusion mode indexes plugins by event id, with a reverse map
 * from plugin to ids so unregistering can undo the index. Every Register call first drops any
 * earlier registration, so a plugin is in at most one mode. All map access happens under
 * _RootSync, while the handlers are called after the lock is released.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Notification;


namespace Torritix.Enterprise.Client.Framework.Notification
{
    public sealed class EventManager : IEventManager
    {
        public EventManager()
        {
            _ExclusionNotifyMap = new Dictionary<IPluginNotificationHandler, HashSet<Guid>>();
            _InclusionNotifyMap = new Dictionary<Guid, HashSet<IPluginNotificationHandler>>();
            _PluginToGuidSetMap = new Dictionary<IPluginNotificationHandler, HashSet<Guid>>();
        }

        public void RegisterAlways<T>(T plugin) where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                // Clears any earlier registration so the Add below cannot hit a duplicate key.
                DoUnregister(plugin);
                _ExclusionNotifyMap.Add(plugin, new HashSet<Guid>());
            }
        }
        public void RegisterExcluding<T>(T plugin, params Guid[] eventIdArray) where T : IContract, IPluginNotificationHandler
        {
            RegisterExcluding(plugin, (IEnumerable<Guid>)eventIdArray);
        }
        public void RegisterExcluding<T>(T plugin, IEnumerable<Guid> eventIdList) where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                DoUnregister(plugin);
                // For example, RegisterExcluding(p, A) makes NotifyAll(A) skip p and NotifyAll(B)
                // reach p.
                _ExclusionNotifyMap.Add(plugin, new HashSet<Guid>(eventIdList));
            }
        }
        public void RegisterIncluding<T>(T plugin, params Guid[] eventIdArray) where T : IContract, IPluginNotificationHandler
        {
            RegisterIncluding(plugin, (IEnumerable<Guid>)eventIdArray);
        }
        public void RegisterIncluding<T>(T plugin, IEnumerable<Guid> eventIdList) where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                DoUnregister(plugin);
                // Building a set drops repeated ids, so RegisterIncluding(q, A, A) stores {A} and
                // puts q into A's group once.
                var guardSet = new HashSet<Guid>(eventIdList);

                _PluginToGuidSetMap.Add(plugin, guardSet);

                foreach (var eventId in guardSet)
                {
                    HashSet<IPluginNotificationHandler> notifyGroup;
                    if (_InclusionNotifyMap.TryGetValue(eventId, out notifyGroup))
                    {
                        if (!notifyGroup.Add(plugin))
                        {
                            // DoUnregister has just removed the plugin from every group, so a
                            // failed Add means the maps disagree.
                            throw new InvalidOperationException("Suspected data integrity issue when adding an event id for a plugin which was added before");
                        }
                    }
                    else
                    {
                        _InclusionNotifyMap.Add(eventId, new HashSet<IPluginNotificationHandler> { plugin });
                    }
                }
            }
        }
        public void Unregister<T>(T plugin) where T : IContract, IPluginNotificationHandler
        {
            lock (_RootSync)
            {
                DoUnregister(plugin);
            }
        }

        public void Notify<T>(T plugin, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args) where T : IContract
        {
            // A null plugin or one that is not a handler takes the else branch and throws.
            IPluginNotificationHandler typedPlugin = plugin as IPluginNotificationHandler;
            if (typedPlugin != null)
            {
                bool notify;
                lock (_RootSync)
                {
                    HashSet<IPluginNotificationHandler> notifyGroup;
                    HashSet<Guid> guardSet;
                    // The plugin is notified if its inclusion group has this id, or if it is in
                    // exclusion mode and has not excluded this id. A plugin with no registration
                    // gets nothing.
                    notify = (_InclusionNotifyMap.TryGetValue(eventId, out notifyGroup) && notifyGroup.Contains(typedPlugin)) ||
                             (_ExclusionNotifyMap.TryGetValue(typedPlugin, out guardSet) && !guardSet.Contains(eventId));
                }
                if (notify)
                {
                    // The handler is called outside the lock, so other threads can use the manager
                    // while it runs.
                    typedPlugin.OnNotification(eventId, source, eventType, args);
                }
            }
            else
            {
                throw new ArgumentException("Contract \"" + typeof(T).Name + "\" implementer should also implement IPluginNotificationHandler");
            }
        }
        public void NotifyGroup<T>(IEnumerable<T> pluginList, Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args) where T : IContract
        {
            foreach (var plugin in pluginList)
            {
                // Each plugin is checked separately. A plugin that is not a handler throws here,
                // after earlier plugins were notified and before later ones are.
                Notify(plugin, eventId, source, eventType, args);
            }
        }
        public void NotifyAll(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args)
        {
            List<IPluginNotificationHandler> notifyList;
            lock (_RootSync)
            {
                HashSet<IPluginNotificationHandler> notifyGroup;
                // ToList takes the snapshot while the lock is held, because the LINQ query is lazy
                // and would otherwise read the maps after the lock is released. No handler appears
                // twice, since a plugin sits in only one of the two maps.
                notifyList = ((_InclusionNotifyMap.TryGetValue(eventId, out notifyGroup)
                                  ? notifyGroup
                                  : Enumerable.Empty<IPluginNotificationHandler>())
                              .Concat(_ExclusionNotifyMap.Where(item => !item.Value.Contains(eventId))
                                                         .Select(item => item.Key))).ToList();
            }
            foreach (var plugin in notifyList)
            {
                plugin.OnNotification(eventId, source, eventType, args);
            }
        }

        private void DoUnregister<T>(T plugin) where T : IContract, IPluginNotificationHandler
        {
            HashSet<Guid> guardSet;
            // A plugin found in exclusion mode has no inclusion entries, so the inclusion cleanup
            // only runs when the exclusion remove fails.
            if (!_ExclusionNotifyMap.Remove(plugin) && _PluginToGuidSetMap.TryGetValue(plugin, out guardSet))
            {
                foreach (var eventId in guardSet)
                {
                    HashSet<IPluginNotificationHandler> notifyGroup;
                    if (_InclusionNotifyMap.TryGetValue(eventId, out notifyGroup))
                    {
                        bool removed = notifyGroup.Remove(plugin);
                        if (removed && notifyGroup.Count == 0)
                        {
                            // Empty groups are dropped, so the map keeps only ids that still have
                            // listeners.
                            _InclusionNotifyMap.Remove(eventId);
                        }
                    }
                }
                _PluginToGuidSetMap.Remove(plugin);
            }
        }

        private readonly object _RootSync = new object();
        /// <summary>
        /// Maps a plugin to the ids it skips; an empty set means every event.
        /// </summary>
        private readonly Dictionary<IPluginNotificationHandler, HashSet<Guid>> _ExclusionNotifyMap;
        private readonly Dictionary<Guid, HashSet<IPluginNotificationHandler>> _InclusionNotifyMap;
        /// <summary>
        /// Reverse of _InclusionNotifyMap, kept so DoUnregister knows which groups to visit.
        /// </summary>
        private readonly Dictionary<IPluginNotificationHandler, HashSet<Guid>> _PluginToGuidSetMap;
    }
}
