namespace Torritix.Enterprise.Client.Framework.Contract.Common
{
    /// <summary>
    /// A plugin state caused by a failed dependency.
    /// </summary>
    public class DependencyFailurePluginStateInfo : PluginStateInfo
    {
        /// <summary>
        /// How the dependency failed.
        /// </summary>
        public DependencyFailCode FailCode { get; }

        public DependencyFailurePluginStateInfo(PluginState state, DependencyFailCode failCode, string reason = null) : base(state, reason)
        {
            FailCode = failCode;
        }
    }
}
