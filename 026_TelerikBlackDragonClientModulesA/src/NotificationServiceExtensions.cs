using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Modules.AuthenticationModule.Properties;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule
{
    /// <summary>
    /// Defines extension methods for <see cref="INotificationService"/>.
    /// </summary>
    public static class NotificationServiceExtensions
    {
        /// <summary>
        /// Pushes the subscription expired notification with the specified text and action URL.
        /// </summary>
        /// <param name="notificationService">The notification service.</param>
        /// <param name="notificationMessage">The subscrition expiration notification message.</param>
        /// <param name="notificationActionUri">The notification action URL.</param>
        public static void PushSubscriptionExpiredNotification(this INotificationService notificationService, string notificationMessage, string notificationActionUri)
        {
            // Every subscription expiration notice has the same localized title and the Info
            // image; only the message text and action URL differ between calls.
            notificationService.Push(Resources.SubscriptionExpirationNotificationMessageTitle, notificationMessage, NotificationImage.Information, notificationActionUri);
        }
    }
}
