namespace Torritix.Enterprise.Client.Framework.Contract.Common
{
    /// <summary>
    /// States of a plugin. Some states have an old and a new name for the same value.
    /// </summary>
    public enum PluginState
    {
        Creating,
        Starting,
        Inactive,
        Activating,
        Active,
        ActiveByDependency,
        System,
        Disabled,
        Deactivating,
        Deactivated,
        Stopping,
        Stopped,
        Destroying,
        Disposing,
        Disposed,
        Uninstalling,
        FailedOnStart,
        FailedOnActivate,
        FailedOnDeactivate,
        FailedOnStop,
        Blocked,
        IgnoredOnStart,
        IgnoredOnActivate,

        /// <summary>
        /// Old name of <see cref="FailedOnStart" />.
        /// </summary>
        StartFailed = FailedOnStart,

        /// <summary>
        /// Old name of <see cref="FailedOnStop" />.
        /// </summary>
        StopFailed = FailedOnStop,

        /// <summary>
        /// Old name of <see cref="FailedOnDeactivate" />.
        /// </summary>
        DeactivateFailed = FailedOnDeactivate,

        /// <summary>
        /// A deactivation that the plugin left as it was; it ends in <see cref="Inactive" />.
        /// </summary>
        InactiveByDependency = Deactivating,
    }
}
