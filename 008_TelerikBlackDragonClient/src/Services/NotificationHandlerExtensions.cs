/*
 * Passes each notification, in enumeration order, to the single-notification Handle overload. An
 * empty sequence does nothing.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Services {
    public static class NotificationHandlerExtensions {
        public static void Handle(this INotificationHandler handler, IEnumerable<Notification> notifications) {
            foreach (var item in notifications) {
                handler.Handle(item);
            }
        }
    }
}
