/*
 * Three client kinds, each carrying a Description attribute string that reflection can read apart
 * from the enum member name.
 */
namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Enumerates client types.
    /// </summary>
    public enum ClientType
    {
        [System.ComponentModel.Description("delloptimizer")]
        GUI,

        [System.ComponentModel.Description("doWmiProv.Client")]
        WMI,

        [System.ComponentModel.Description("do-cli")]
        CLI,
    }
}
