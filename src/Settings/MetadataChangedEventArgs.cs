using System;
using Metadata = Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsBaseItemMetadata;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Event argument for metadata changed event
    /// </summary>
    public class MetadataChangedEventArgs: EventArgs
    {
        /// <summary>
        /// Name of changed setting
        /// </summary>
        public Contract.Settings.SettingsName Name { get; private set; }

        /// <summary>
        /// Changed metadata value
        /// </summary>
        public Metadata Metadata { get; private set; }

        /// <summary>
        /// Internal, so only this assembly can raise the event; both values are fixed after
        /// construction.
        /// </summary>
        internal MetadataChangedEventArgs(Contract.Settings.SettingsName name, Metadata metadata)
        {
            this.Name = name;

            this.Metadata = metadata;
        }
    }
}
