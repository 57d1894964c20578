namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// Class representing plugin source
    /// </summary>
    public class PluginSource
    {
    }
}
