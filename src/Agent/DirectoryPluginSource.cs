/*
 * Describes a folder to load plugins from: its path, the file wildcards to match and an optional
 * external interface type. LoadPlugins passes all three to AddDirectory unchanged.
 */
using System;
using Torritix.Client.Framework.Common.PluginSource;
using System.Collections.Generic;
using Torritix.Client.Framework.Agent;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	public sealed class DirectoryPluginSource : PluginSource
	{
		public string Directory { get; }

		public IEnumerable<string> Wildcards { get; }

		public Type ExternalInterfaceType { get; }

		public DirectoryPluginSource(string directory, IEnumerable<string> wildcards, Type externalInterfaceType = null)
		{
			Directory = directory;
			Wildcards = wildcards;
			ExternalInterfaceType = externalInterfaceType;
		}
	}
}
