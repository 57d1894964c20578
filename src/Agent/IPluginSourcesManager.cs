/*
 * Declares four queries that each return plugin names as string sequences: bootstrap plugins, all
 * plugins, licensed plugins and blocked plugins.
 */
using System.Collections.Generic;
using Torritix.Asimov.Scheduler;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Notification;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Notification;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    public interface IPluginSourcesManager
    {
        IEnumerable<string> GetBootstrapPlugins();

        IEnumerable<string> GetPlugins();

        /// <summary>
        /// The licensed set depends on the given LicenseType, Trial or Premium.
        /// </summary>
        IEnumerable<string> GetLicensedPlugins( LicenseType licenseType );

        IEnumerable<string> GetBlockedPlugins();
    }
}
