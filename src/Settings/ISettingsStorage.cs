using System;
using System.Collections.Generic;
using ValueDict = System.Collections.Generic.Dictionary<Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsName, Torritix.Enterprise.Client.Framework.Settings.PersistentSettingsItem>;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract;
using System.ServiceModel;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Interface for SettingsStorage.
    /// </summary>
    /// 
    internal interface ISettingsStorage : ISettingsDescriptor<PersistentSettingsItem, Predicate<SettingsBaseItemMetadata>>
    {
        /// <summary>
        /// Creates a new PersistentSettingsItem record.
        /// </summary>
        /// <param name="item">The PersistentSettingsItem.</param>
        /// 
        void Create( PersistentSettingsItem item );

        /// <summary>
        /// Updates a PersistentSettingsItem record.
        /// </summary>
        /// <param name="item">The PersistentSettingsItem.</param>
        /// 
        void Update( PersistentSettingsItem item );

        /// <summary>
        /// Deletes a PersistentSettingsItem record.
        /// </summary>
        /// <param name="name">The name of the settings item.</param>
        /// 
        void Delete( SettingsName name );

        /// <summary>
        /// Determines if the specified SettingsItem exists.
        /// </summary>
        /// <param name="name">The name of the settings.</param>
        /// <returns></returns>
        /// 
        bool Exists( SettingsName name );
    }
}
