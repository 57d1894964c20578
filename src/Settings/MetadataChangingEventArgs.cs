using System.ComponentModel;
using Metadata = Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsBaseItemMetadata;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Event argument for metadata changing event.
    /// </summary>
    public class MetadataChangingEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Name of changing setting
        /// </summary>
        public Contract.Settings.SettingsName Name { get; private set; }

        /// <summary>
        /// Changed metadata value
        /// </summary>
        public Metadata Metadata { get; private set; }

        /// <summary>
        /// Handlers may set Cancel from the CancelEventArgs base to veto the metadata change.
        /// </summary>
        internal MetadataChangingEventArgs(Contract.Settings.SettingsName name, Metadata metadata)
        {
            this.Name = name;

            this.Metadata = metadata;
        }
    }
}
