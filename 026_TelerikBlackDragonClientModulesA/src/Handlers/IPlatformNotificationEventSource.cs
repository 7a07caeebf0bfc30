/*
 * Declares three events a notification source raises: one carries a new
 * TapNotificationSummaryData, and two carry no data, marking start and stop.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers
{
    using System;
    
    using Telerik.BlackDragon.Common.Data.TapService;

    public interface IPlatformNotificationEventSource
    {
        event EventHandler<EventArgs<TapNotificationSummaryData>> NotificationsChanged;

        event EventHandler NotificationsStarted;

        event EventHandler NotificationsStopped;
    }
}
