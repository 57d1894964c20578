namespace Torritix.Enterprise.Client.Framework.Contract.Toast
{
    /// <summary>
    /// Information about a user action on a toast notification.
    /// </summary>
    public class ActionInfo
    {
    }
}
