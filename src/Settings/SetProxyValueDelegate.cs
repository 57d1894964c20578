using Torritix.Enterprise.Client.Framework.Contract;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Supply a value for a ProxySettings.
    /// </summary>
    /// 
    public delegate Result SetProxyValueDelegate(object value);
}
