namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// Who owns a settings item.
    /// </summary>
    public enum SettingsOwner
    {
        Central,
        Plugin,
        Component,
    }
}
