namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// Codes of a failed change.
    /// </summary>
    public enum FailCode
    {
        Undefined,
        RequiredPartNotFound,
    }
}
