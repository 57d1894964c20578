// Plain stand-in for the agent host's Torritix.Client.Framework.Common.PluginSource, which can't
// be had here: the builder of the folders the agent loads plugins from.
using System;
using System.Collections.Generic;

namespace Torritix.Client.Framework.Common.PluginSource
{
    /// <summary>
    /// A folder and the file name wildcards of the plugins in it.
    /// </summary>
    public sealed class PluginDirectory
    {
        public string Directory { get; }
        public IEnumerable<string> Wildcards { get; }
        public Type ExternalInterfaceType { get; }

        public PluginDirectory(string directory, IEnumerable<string> wildcards, Type externalInterfaceType)
        {
            Directory = directory;
            Wildcards = wildcards;
            ExternalInterfaceType = externalInterfaceType;
        }
    }

    /// <summary>
    /// Collects the folders the agent loads plugins of type T from.
    /// </summary>
    public sealed class PluginSourcesBuilder<T>
    {
        private readonly List<PluginDirectory> _Directories = new List<PluginDirectory>();

        public void AddDirectory(string directory, IEnumerable<string> wildcards, Type externalInterfaceType)
        {
            _Directories.Add(new PluginDirectory(directory, wildcards, externalInterfaceType));
        }

        public IReadOnlyList<PluginDirectory> Build()
        {
            return _Directories.AsReadOnly();
        }
    }
}
