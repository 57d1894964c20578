
/*
 * Internal keys for three agent services, numbered in declaration order: PluginManager 0,
 * EventManager 1, Scheduler 2.
 */
namespace Torritix.Enterprise.Client.Framework.Agent.ObjectExtension
{
    ////////////////////////////////////////////////////////////////
    /// Internal declarations
    ////////////////////////////////////////////////////////////////
    internal enum AgentProperty
    {
        PluginManager,
        EventManager,
        Scheduler,
    }
}
