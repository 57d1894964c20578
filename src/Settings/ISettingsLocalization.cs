namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Interface for settings localization.
    /// </summary>
    /// 
    public interface ISettingsLocalization
    {
        /// <summary>
        /// Get a localized settings item.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        /// 
        LocalizedSettingsItem Get( Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsName name );
    }
}
