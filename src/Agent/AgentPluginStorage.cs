/*
 * Adapts an agent to the IPluginStorage interface by forwarding every call to the agent given at
 * construction, casting between the agent's plugin type and the framework contract type.
 * LoadPlugins turns a list of plugin sources into one source set for the agent and returns what
 * the agent loaded. The activation methods fetch the plugin manager from the agent on every call
 * instead of holding it here. The getters and setters for the plugin manager, event manager and
 * scheduler pass straight through to the agent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Torritix.Asimov.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common.PluginSource;
using Torritix.Enterprise.Client.Framework.Agent.ObjectExtension;
using Torritix.Enterprise.Client.Framework.Notification;

using FrameworkContractIContract = Torritix.Enterprise.Client.Framework.Contract.IContract;
using AgentIAgent = Torritix.Client.Framework.Agent.IAgent;
using AgentIAgentPlugin = Torritix.Client.Framework.Agent.IAgentPlugin;

namespace Torritix.Enterprise.Client.Framework.Agent
{
	public sealed class AgentPluginStorage : IPluginStorage
	{
		private readonly AgentIAgent _Agent;

		public AgentPluginStorage
		(
			AgentIAgent agent
		)
		{
			_Agent = agent;
		}

		public List<FrameworkContractIContract> LoadPlugins(IEnumerable<PluginSource> sourceList)
		{
			PluginSourcesBuilder<AgentIAgentPlugin> sourcesBuilder = new PluginSourcesBuilder<AgentIAgentPlugin>();
			// A DirectoryPluginSource is the only type accepted. Any other type throws before the
			// agent is called, so a mixed list loads nothing.
			foreach (PluginSource source in sourceList)
			{
				switch (source)
				{
					case DirectoryPluginSource directoryPluginSource:
						sourcesBuilder.AddDirectory(directoryPluginSource.Directory, directoryPluginSource.Wildcards, directoryPluginSource.ExternalInterfaceType);
						break;

					default:
						throw new ArgumentOutOfRangeException("item", "Unexpected plugin source type");
				}
			}

			// Cast throws InvalidCastException if a loaded plugin does not implement the contract
			// interface.
			return _Agent.LoadPlugins<AgentIAgentPlugin>(sourcesBuilder.Build()).Cast<FrameworkContractIContract>().ToList();
		}

		public bool StartPlugin(FrameworkContractIContract agentPlugin)
		{
			// The cast throws InvalidCastException if the contract passed in is not an agent
			// plugin.
			return _Agent.StartPlugin((AgentIAgentPlugin)agentPlugin);
		}

		public FrameworkContractIContract FindPluginByType(Type type)
		{
			// The agent's result is cast, so a found plugin that is not a contract throws here.
			return (FrameworkContractIContract)_Agent.FindPluginByType(type);
		}

		public IEnumerable<FrameworkContractIContract> FindPluginsByType(Type type)
		{
			return _Agent.FindPluginsByType(type).Cast<FrameworkContractIContract>();
		}

		public FrameworkContractIContract FindPluginByContractName(string contractName, bool throwException)
		{
			return (FrameworkContractIContract)_Agent.FindPluginByContractName(contractName, throwException);
		}

		public bool TryActivatePlugin(Type contractType, out IManagedPlugin managedPlugin)
		{
			// The manager is looked up on each call, so this uses whatever manager the agent has
			// at that moment.
			IPluginManager pluginManager = _Agent.GetPluginManager();
			return pluginManager.TryActivatePlugin(contractType, out managedPlugin);
		}

		public IManagedPlugin ActivatePlugin(Type contractType)
		{
			IPluginManager pluginManager = _Agent.GetPluginManager();
			return pluginManager.ActivatePlugin(contractType);
		}

		public IPluginManager GetPluginManager()
		{
			return _Agent.GetPluginManager();
		}

		public IEventManager GetEventManager()
		{
			return _Agent.GetEventManager();
		}

		public IScheduler GetScheduler()
		{
			return _Agent.GetScheduler();
		}

		public void SetPluginManager(IPluginManager pluginManager)
		{
			_Agent.SetPluginManager(pluginManager);
		}

		public void SetEventManager(IEventManager eventManager)
		{
			_Agent.SetEventManager(eventManager);
		}

		public void SetScheduler(IScheduler scheduler)
		{
			_Agent.SetScheduler(scheduler);
		}
	}
}
