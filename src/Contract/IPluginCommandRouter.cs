namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// Routes the commands of a plugin's contract.
    /// </summary>
    public interface IPluginCommandRouter
    {
    }
}
