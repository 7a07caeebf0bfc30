/*
 * Gives the three notification events matching handler methods: one receives the new summary, and
 * two take no arguments, for start and stop.
 */
namespace Telerik.BlackDragon.Client.Modules.AuthenticationModule.Handlers
{
    using Telerik.BlackDragon.Common.Data.TapService;

    public interface IPlatformNotificationHandler
    {
        void HandleNotificationsChanged(TapNotificationSummaryData notificationSummary);

        void HandleNotificationsStarted();

        void HandleNotificationsStopped();
    }
}
