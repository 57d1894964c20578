namespace Torritix.Enterprise.Client.Framework.Scheduler
{
    /// <summary>
    /// Source of a plugin scheduled event data change.
    /// </summary>
    public enum PluginChangeSource
    {
        /// <summary>
        /// Undefined is the default value, so an unset change source can be told apart from
        /// Internal and External.
        /// </summary>
        Undefined,
        Internal,
        External,
    }
}
