using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Toast;

namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// Base of every plugin contract: a contract is an interface that lists IContract among its
    /// interfaces.
    /// </summary>
    public interface IContract
    {
        /// <summary>
        /// Called when the user performs an action on a toast notification of the plugin.
        /// </summary>
        /// <param name="actionInfo">Information about the user action.</param>
        void OnUserAction(ActionInfo actionInfo);

        /// <summary>
        /// Gets the plugin state along with additional information.
        /// </summary>
        PluginStateInfo GetPluginState();
    }
}
