using System;
using System.Linq;
using System.Collections.Generic;
using Torritix.Asimov.Configuration.Transform;
using IO = System.IO;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    public sealed class PluginSourcesManager : IPluginSourcesManager
    {
        private readonly IList<string> _ExclusionList; 

        /// <summary>
        /// Initializes a new instance of <see cref="PluginSourcesManager"/> class using the specified configuration object.
        /// </summary>
        /// <param name="configPathName">The fully-qualified path name of plugins configuration file.</param>
        /// <param name="exclusionList">Plug-ins that should be excluded from loading</param>
        public PluginSourcesManager(string configPathName, IList<string> exclusionList = null)
        {
            // The file is checked here, but it is only opened in ReloadConfig, so a file removed
            // in between makes the open throw.
            var configFileInfo = new IO.FileInfo(configPathName);

            if (!configFileInfo.Exists)
            {
                throw new IO.FileNotFoundException("Plugins config file not found");
            }

            _ExclusionList = exclusionList ?? new List<string>();

            // When using Asimov IConfigManager.Import, any configuration set that wasn't part of the import data remains in its prior state.
            // Since this is not what the UpdateManager expects, we have to manually drop all the settings before setting the new configuration.
            // This forces Asimov to set any missing settings to their defaults (this has to be done individually per configuration setting class).
            ReloadConfig(configPathName);
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IEnumerable<string> GetBootstrapPlugins()
        {   
            throw new NotImplementedException( "Not be implemented in DO v1.0" );
        }        

        /// <summary>
        /// Unlicensed names come before licensed ones. Except also removes duplicate names, and
        /// blocked and excluded names are left out.
        /// </summary>
        public IEnumerable<string> GetPlugins()
        {
            var licensed = (string[])Plugins.Licensed ?? new string[0];
            var unlicensed = (string[])Plugins.Unlicensed ?? new string[0];
            var blocked = (string[])Plugins.Blocked ?? new string[0];

            // The query is deferred, so the exclusion list and the configuration are read each
            // time the result is enumerated.
            return unlicensed.Concat( licensed ).Except( blocked ).Except( _ExclusionList );                
        }

        [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
        public IEnumerable<string> GetLicensedPlugins(LicenseType licenseType)
        {
            throw new NotImplementedException( "Not be implemented in DO v1.0" );
        }

        public IEnumerable<string> GetBlockedPlugins()
        {
            return (string[])Plugins.Blocked ?? new string[ 0 ];
        }

        private static void ReloadConfig( string configPathName )
        {
            // Resets every setting to its default before importing, so a list left out of the file
            // ends up empty instead of keeping its old value.
            Asimov.Configuration.ConfigManager.ResetAll( typeof( Plugins ), true );

            using ( IO.Stream stream = IO.File.OpenRead( configPathName ) )
            {
                Asimov.Configuration.ConfigManager.Import( typeof( Plugins ), new XmlImporter( stream, false ), true );
            }
        }
    }
}
