/*
 * Pairs a list of unread notifications with a separate count named for all notifications.
 */
namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System.Collections.Generic;

    public class TapNotificationDetailData
    {
        public IEnumerable<TapNotificationData> UnreadNotifications { get; set; }

        public int AllNotificationCount { get; set; }
    }
}
