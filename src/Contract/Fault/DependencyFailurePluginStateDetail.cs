using Torritix.Enterprise.Client.Framework.Contract.Common;

namespace Torritix.Enterprise.Client.Framework.Contract.Fault
{
    /// <summary>
    /// Fault detail of a call refused because a dependency of the plugin failed.
    /// </summary>
    public class DependencyFailurePluginStateDetail : InvalidPluginStateDetail
    {
        /// <summary>
        /// How the dependency failed.
        /// </summary>
        public DependencyFailCode FailCode { get; }

        public DependencyFailurePluginStateDetail(PluginState state, DependencyFailCode failCode) : base(state)
        {
            FailCode = failCode;
        }
    }
}
