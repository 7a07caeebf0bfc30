/*
 * Offers three Push overloads that build a notification from a title, content and image and hand
 * it to the service. The type of the last argument picks the kind: none gives a plain
 * Notification, an Action gives an ActionNotification, and a string gives a UrlNotification. A
 * bare null literal as the last argument matches both of the latter two and does not compile
 * without a cast.
 */
using System;
using Telerik.BlackDragon.Client.Core;

namespace Telerik.BlackDragon.Client.Services
{
    public static class NotificationServiceExtensions
    {
        public static void Push(this INotificationService service, string title, string content, NotificationImage image)
        {
            Notification notification = new Notification(title, content, image);
            service.Push(notification);
        }

        public static void Push(this INotificationService service, string title, string content, NotificationImage image, Action navigateAction)
        {
            ActionNotification notification = new ActionNotification(title, content, image, navigateAction);
            service.Push(notification);
        }

        public static void Push(this INotificationService service, string title, string content, NotificationImage image, string navigateUrl)
        {
            UrlNotification notification = new UrlNotification(title, content, image, navigateUrl);
            service.Push(notification);
        }
    }
}
