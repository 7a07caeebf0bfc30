/*
 * The first unread notification paired with a count of unread notifications.
 */
namespace Telerik.BlackDragon.Common.Data.TapService
{
    public class TapNotificationSummaryData
    {
        public TapNotificationData FirstUnreadNotification { get; set; }

        public int UnreadNotificationsCount { get; set; }
    }
}
