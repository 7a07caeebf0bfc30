/*
 * Pauses and resumes change notifications, with NotificationsSuspended reporting whether they are
 * currently paused.
 */
namespace Telerik.BlackDragon.Client.Collections
{
    public interface ISuspendNotifications
    {
        bool NotificationsSuspended
        {
            get;
        }

        void ResumeNotifications();

        void SuspendNotifications();
    }
}
