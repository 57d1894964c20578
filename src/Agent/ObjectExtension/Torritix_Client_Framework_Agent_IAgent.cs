/*
 * Extension methods on IAgent that find a plugin by contract name and store or read the agent's
 * plugin manager, event manager and scheduler as dynamic values. Each value is keyed by the
 * AgentProperty enum name. The typed setters and getters all go through SetProperty and
 * GetProperty, so a value must be read back as the type it was stored as.
 */
using System;
using Torritix.Asimov.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Notification;

namespace Torritix.Enterprise.Client.Framework.Agent.ObjectExtension
{
    public static class Torritix_Client_Framework_Agent_IAgent
    {
        /// <summary>
        /// Looks up the contract type first, then the plugin that implements it. When
        /// throwException is false, an unknown name and a contract with no plugin both return null.
        /// When it is true, they throw InvalidContractNameException and ContractNotFoundException
        /// respectively.
        /// </summary>
        public static IFrameworkPlugin FindPluginByContractName( this IAgent agent, string contractName, bool throwException )
        {

            Type contract = ContractManager.GetContract( contractName );
            if( contract != null )
            {
                IFrameworkPlugin contractPlugin = agent.FindPluginByType( contract );
                if( contractPlugin != null )
                {
                    return contractPlugin;
                }
                if( throwException )
                {
                    throw new ContractNotFoundException( "\"" + contractName + "\" contract name is not found" );
                }
            }
            else if( throwException )
            {
                throw new InvalidContractNameException( "\"" + contractName + "\" contract name is not valid" );
            }
            return null;
        }

        internal static void SetProperty<T>( this IAgent agent, AgentProperty property, T value )
        {
            // The key is the enum member's name string, so GetProperty must be given the same
            // AgentProperty member to find the value.
            agent.DynamicValueSet( property.ToString(), value );
        }

        internal static T GetProperty<T>(this IAgent agent, AgentProperty property)
        {
            object result = agent.DynamicValueGet(property.ToString());
            // A null result or a value of another type yields default(T) instead of an invalid
            // cast, so the getters below return null when nothing matching was stored.
            return result is T ? (T)result : default(T);
        }

        internal static void SetPluginManager(this IAgent agent, IPluginManager pluginManager)
        {
            agent.SetProperty(AgentProperty.PluginManager, pluginManager);
        }

        internal static void SetEventManager(this IAgent agent, IEventManager eventManager)
        {
            agent.SetProperty(AgentProperty.EventManager, eventManager);
        }

        internal static void SetScheduler(this IAgent agent, IScheduler scheduler)
        {
            agent.SetProperty(AgentProperty.Scheduler, scheduler);
        }

        internal static IPluginManager GetPluginManager(this IAgent agent)
        {
            return agent.GetProperty<IPluginManager>(AgentProperty.PluginManager);
        }

        internal static IEventManager GetEventManager(this IAgent agent)
        {
            return agent.GetProperty<IEventManager>(AgentProperty.EventManager);
        }

        internal static IScheduler GetScheduler(this IAgent agent)
        {
            return agent.GetProperty<IScheduler>(AgentProperty.Scheduler);
        }
    }
}
