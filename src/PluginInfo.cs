using System;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    ///   Identifies a plugin class: read by <see cref="PluginMetadata{TPlugin}" />.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed class PluginInfo : Attribute
    {
        /// <summary>
        ///   The plugin's ID, a GUID string.
        /// </summary>
        public string Id { get; }

        public string Name { get; }

        public string Version { get; }

        public string Description { get; }

        public PluginInfo(string id, string name, string version, string description)
        {
            Id = id;
            Name = name;
            Version = version;
            Description = description;
        }
    }
}
