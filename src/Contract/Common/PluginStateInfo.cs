/*
 * Pairs a PluginState with an optional reason and offers shared instances, without a reason, for
 * the common states.
 */
namespace Torritix.Enterprise.Client.Framework.Contract.Common
{
    /// <summary>
    /// A plugin state with the reason for it.
    /// </summary>
    public class PluginStateInfo
    {
        /// <summary>
        /// Shared instances carry no reason, so a state that needs a reason needs a new
        /// PluginStateInfo; the sample plugin assigns Active from here in OnActivate.
        /// </summary>
        public static readonly PluginStateInfo Inactive = new PluginStateInfo(PluginState.Inactive);
        public static readonly PluginStateInfo Activating = new PluginStateInfo(PluginState.Activating);
        public static readonly PluginStateInfo Active = new PluginStateInfo(PluginState.Active);
        /// <summary>
        /// InactiveByDependency has the same enum value as Deactivating, so this instance's State
        /// also compares equal to InactiveByDependency.
        /// </summary>
        public static readonly PluginStateInfo Deactivating = new PluginStateInfo(PluginState.Deactivating);
        /// <summary>
        /// The FailedOnStart, FailedOnStop and FailedOnDeactivate instances also stand for the old
        /// names StartFailed, StopFailed and DeactivateFailed, which share their enum values.
        /// </summary>
        public static readonly PluginStateInfo FailedOnStart = new PluginStateInfo(PluginState.FailedOnStart);
        public static readonly PluginStateInfo FailedOnStop = new PluginStateInfo(PluginState.FailedOnStop);
        public static readonly PluginStateInfo FailedOnActivate = new PluginStateInfo(PluginState.FailedOnActivate);
        public static readonly PluginStateInfo FailedOnDeactivate = new PluginStateInfo(PluginState.FailedOnDeactivate);
        public static readonly PluginStateInfo Blocked = new PluginStateInfo(PluginState.Blocked);
        public static readonly PluginStateInfo IgnoredOnStart = new PluginStateInfo(PluginState.IgnoredOnStart);
        public static readonly PluginStateInfo IgnoredOnActivate = new PluginStateInfo(PluginState.IgnoredOnActivate);

        /// <summary>
        /// The plugin state.
        /// </summary>
        public PluginState State { get; }

        /// <summary>
        /// Why the plugin is in the state; may be null.
        /// </summary>
        public string Reason { get; }

        public PluginStateInfo(PluginState state, string reason = null)
        {
            State = state;
            Reason = reason;
        }
    }
}
