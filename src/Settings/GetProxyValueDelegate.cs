namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Obtains the value of a ProxySettings.
    /// </summary>
    /// 
    public delegate object GetProxyValueDelegate();
}
