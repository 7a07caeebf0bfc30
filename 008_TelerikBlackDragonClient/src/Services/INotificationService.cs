/*
 * Publishing contract: callers push a Notification to the service.
 */
namespace Telerik.BlackDragon.Client.Services
{
    public interface INotificationService
    {
		void Push(Notification notification);
    }
}
