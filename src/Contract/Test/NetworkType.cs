/*
 * Lists the network types; the host sets ITest.AllowedNetworkType to Cellular.
 */
namespace Torritix.Enterprise.Client.Framework.Contract.Test
{
    /// <summary>
    /// Network types.
    /// </summary>
    public enum NetworkType
    {
        Undefined,
        Cellular,
        Wifi,
        Ethernet,
    }
}
