/*
 * Two test plugins: FailingPlugin runs each lifecycle step through Fail, which throws
 * InvalidOperationException when that step's static flag is true, and BlockedPlugin adds nothing
 * to its base. The flags are static, so they hold for every instance and across tests until a test
 * resets them.
 */
using System;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Common;

namespace Torritix.Tests.Plugin.Bootstrap
{
    public interface IFailing : IContract
    {
    }

    public interface IBlocked : IContract
    {
    }

    /// <summary>
    /// A plugin already in the agent when the manager is created; each step throws when its flag
    /// is set.
    /// </summary>
    [PluginInfo("9a4e21c3-55b0-4f0d-8e6c-1d2b3a4c5e6f", "Failing", "1.0", "Plugin whose steps fail on demand")]
    public sealed class FailingPlugin : Plugin<FailingPlugin>, IFailing
    {
        /// <summary>
        /// All four flags start false, so by default every step of FailingPlugin passes.
        /// </summary>
        public static bool ThrowOnStart;
        public static bool ThrowOnActivate;
        public static bool ThrowOnDeactivate;
        public static bool ThrowOnStop;

        public FailingPlugin(IAgent agent) : base(agent)
        {
        }

        protected override void OnStart()
        {
            Fail(ThrowOnStart);
        }

        protected override void OnActivate()
        {
            Fail(ThrowOnActivate);
            // Active is set only after Fail has passed, so a failed activation leaves
            // PluginStateInfo as it was.
            PluginStateInfo = PluginStateInfo.Active;
        }

        protected override void OnDeactivate()
        {
            Fail(ThrowOnDeactivate);
        }

        protected override void OnStop()
        {
            Fail(ThrowOnStop);
        }

        private static void Fail(bool isFailing)
        {
            if (isFailing)
            {
                throw new InvalidOperationException("The step fails on demand");
            }
        }
    }

    /// <summary>
    /// A plugin already in the agent whose contract the plugins config blocks.
    /// </summary>
    [PluginInfo("5b7c9d1e-2f3a-4b5c-8d6e-7f8091a2b3c4", "Blocked", "1.0", "Plugin that the plugins config blocks")]
    public sealed class BlockedPlugin : Plugin<BlockedPlugin>, IBlocked
    {
        public BlockedPlugin(IAgent agent) : base(agent)
        {
        }
    }
}
