namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// Base of every change result.
    /// </summary>
    public class Result
    {
    }
}
