namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Supply a value for a SimpleProxySetting.
    /// </summary>
    /// 
    public delegate void SimpleSetProxyValueDelegate(object value);
}
