using Torritix.Enterprise.Client.Framework.Contract.Common;

namespace Torritix.Enterprise.Client.Framework.Contract.Fault
{
    /// <summary>
    /// Fault detail of a call refused because of the plugin state.
    /// </summary>
    public class InvalidPluginStateDetail
    {
        /// <summary>
        /// The plugin state.
        /// </summary>
        public PluginState State { get; }

        public InvalidPluginStateDetail(PluginState state)
        {
            State = state;
        }
    }
}
