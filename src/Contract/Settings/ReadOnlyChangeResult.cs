namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// A settings change refused because the item is read-only.
    /// </summary>
    public class ReadOnlyChangeResult : Result
    {
    }
}
