/*
 * Shorthands for INotificationService.Show with no input text and no prompt. Show is non-modal and
 * ShowDialog is modal; they are otherwise identical.
 */
using Telerik.BlackDragon.Client.Simulator.Sensors;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public static class NotificationServiceExtensions
    {
        public static Task<NotificationDialogResult> Show(this INotificationService notificationService, string title, string message,
            params string[] buttonLabels)
        {
            return notificationService.Show(title, message, string.Empty, false, false, buttonLabels);
        }

        public static Task<NotificationDialogResult> ShowDialog(this INotificationService notificationService, string title, string message,
            params string[] buttonLabels)
        {
            return notificationService.Show(title, message, string.Empty, true, false, buttonLabels);
        }
    }
}
