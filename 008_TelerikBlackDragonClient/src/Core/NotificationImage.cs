/*
 * Icons a notification can show: the standard message-box set, plus Cancel and two
 * application-specific images.
 */
namespace Telerik.BlackDragon.Client.Core
{
    public enum NotificationImage
    {
        Asterisk,
        Error,
        Exclamation,
        Hand,
        Information,
        None,
        Question,
        Stop,
        Warning,
        Cancel,
        BlackDragon,
        Extensions
    }
}
