namespace Torritix.Enterprise.Client.Framework.Contract.Common
{
    /// <summary>
    /// Kinds of dependency failure.
    /// </summary>
    public enum DependencyFailCode
    {
        Undefined,
        DependencyNotFound,
        DependencyFailed,
    }
}
