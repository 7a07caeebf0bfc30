/*
 * One notification, with its message text, timestamp, link and unread flag.
 */
namespace Telerik.BlackDragon.Common.Data.TapService
{
    using System;

    public class TapNotificationData
    {
        public string Message { get; set; }

        public DateTime Date { get; set; }

        public string Url { get; set; }

        public bool Unread { get; set; }
    }
}
