using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Interface for adding handlers for dynamic IPluginSettings events.
    /// </summary>
    /// 
    public interface IPluginSettingsWirable : IPluginSettings
    {
        /// <summary>
        /// Occurs before an IPluginSettings value changes.
        /// </summary>
        /// 
        event ValueChangingEventHandler ValueChanging;

        /// <summary>
        /// Occurs after an IPluginSettings value changes.
        /// </summary>
        /// 
        event ValueChangedEventHandler ValueChanged;

        /// <summary>
        /// Occurs before a dynamic setting's metadata changes.
        /// </summary>
        /// 
        event MetadataChangingEventHandler MetadataChanging;

        /// <summary>
        /// Occurs after a dynamic setting's metadata changes.
        /// </summary>
        /// 
        event MetadataChangedEventHandler MetadataChanged;

        /// <summary>
        /// Occurs just before a value change needs to know if diagnostic mode is enabled.
        /// </summary>
        /// 
        event ValueChangeDiagnosticEventHandler ValueChangeDiagnostic;
    }
}
