/*
 * Receiver contract that handles one Notification at a time.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public interface INotificationHandler
    {
        void Handle(Notification notification);
    }
}
