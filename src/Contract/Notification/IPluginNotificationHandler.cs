using System;
using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Contract.Notification
{
    /// <summary>
    /// Receives event notifications.
    /// </summary>
    public interface IPluginNotificationHandler
    {
        /// <summary>
        /// Handles an event notification.
        /// </summary>
        void OnNotification(Guid eventId, string source, string eventType, IReadOnlyList<NotificationArgument> args);
    }
}
