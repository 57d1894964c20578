// Plain stand-in for the agent host's Torritix.Client.Framework.Agent, which can't be had here:
// the interfaces the framework calls and one agent that loads plugin assemblies from a folder,
// starts them, finds them and keeps named values. It is no agent service.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Torritix.Client.Framework.Common.PluginSource;

namespace Torritix.Client.Framework.Agent
{
    /// <summary>
    /// The agent that hosts the plugins.
    /// </summary>
    public interface IAgent
    {
        IEnumerable<T> LoadPlugins<T>(IReadOnlyList<PluginDirectory> sources);

        bool StartPlugin(IAgentPlugin plugin);

        IFrameworkPlugin FindPluginByType(Type type);

        IEnumerable<IFrameworkPlugin> FindPluginsByType(Type type);

        void DynamicValueSet(string name, object value);

        object DynamicValueGet(string name);
    }

    /// <summary>
    /// A plugin the agent starts and stops.
    /// </summary>
    public interface IAgentPlugin
    {
        void OnStartPlugin();

        void OnStopPlugin();

        AgentPluginInfo GetAgentPluginInfo();
    }

    /// <summary>
    /// A plugin written on the framework.
    /// </summary>
    public interface IFrameworkPlugin
    {
    }

    /// <summary>
    /// A plugin that hears the agent's notifications.
    /// </summary>
    public interface IReceivesAgentNotifications
    {
        void OnAgentNotify(AgentNotification code);
    }

    /// <summary>
    /// Agent notification codes.
    /// </summary>
    public enum AgentNotification
    {
        ServiceStarted,
        ServiceStopping,
        SessionChanged,
    }

    /// <summary>
    /// What the agent knows of a plugin.
    /// </summary>
    public sealed class AgentPluginInfo
    {
        public string PluginName { get; set; }
        public Guid PluginGuid { get; set; }
        public string PluginVersion { get; set; }
        public string PluginDescription { get; set; }
        public bool PluginEnabled { get; set; }
    }

    /// <summary>
    /// Stand-in agent: keeps the plugins it loaded and a name to value map.
    /// </summary>
    public sealed class StandInAgent : IAgent
    {
        private readonly List<object> _Plugins = new List<object>();
        private readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        /// <summary>
        /// Creates every public class of each matching file's assembly that implements T and has
        /// an (IAgent) constructor, keeps it and returns it.
        /// </summary>
        public IEnumerable<T> LoadPlugins<T>(IReadOnlyList<PluginDirectory> sources)
        {
            var loaded = new List<T>();
            foreach (PluginDirectory source in sources)
            {
                if (!Directory.Exists(source.Directory))
                {
                    continue;
                }
                foreach (string file in source.Wildcards.SelectMany(wildcard => Directory.GetFiles(source.Directory, wildcard)).Distinct())
                {
                    Assembly assembly = Assembly.LoadFrom(file);
                    foreach (Type type in assembly.GetExportedTypes().Where(type => type.IsClass && !type.IsAbstract && typeof(T).IsAssignableFrom(type) && type.GetConstructor(new[] { typeof(IAgent) }) != null))
                    {
                        loaded.Add((T)Activator.CreateInstance(type, this));
                    }
                }
            }
            lock (_Plugins)
            {
                _Plugins.AddRange(loaded.Cast<object>());
            }
            return loaded;
        }

        public bool StartPlugin(IAgentPlugin plugin)
        {
            plugin.OnStartPlugin();
            return true;
        }

        public IFrameworkPlugin FindPluginByType(Type type)
        {
            return FindPluginsByType(type).FirstOrDefault();
        }

        public IEnumerable<IFrameworkPlugin> FindPluginsByType(Type type)
        {
            lock (_Plugins)
            {
                return _Plugins.Where(type.IsInstanceOfType).OfType<IFrameworkPlugin>().ToList();
            }
        }

        public void DynamicValueSet(string name, object value)
        {
            lock (_Values)
            {
                _Values[name] = value;
            }
        }

        public object DynamicValueGet(string name)
        {
            lock (_Values)
            {
                return _Values.TryGetValue(name, out object value) ? value : null;
            }
        }
    }
}
