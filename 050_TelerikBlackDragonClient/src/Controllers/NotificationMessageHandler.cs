/*
 * Shows each incoming notification as a message box through the imported synchronization context.
 * A navigable notification gets a Yes/No prompt and navigates only on Yes; any other notification
 * gets a plain OK box.
 */
using System.ComponentModel.Composition;
using System.Threading;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
  [Export(typeof(INotificationHandler))]
  public class NotificationMessageHandler : INotificationHandler
  {
    [Import]
    public IMessageDisplayService MessageDisplayService { get; set; }

    [Import]
    public SynchronizationContext SynchronizationContext { get; set; }
    
    public void Handle(Notification notification)
    {
      SynchronizationContext.Post(async () =>
      {
        if (notification.CanNavigate)
        {
          var result =
            await
              MessageDisplayService.ShowMessage(notification.Content, notification.Title, MessageBoxButton.YesNo, 
              notification.Image);
                      
          // Any answer other than Yes leaves the notification without navigating.
          if (result == MessageBoxResult.Yes)
          {
            notification.Navigate();
          }
        }
        else
        {
          // The result is not awaited here because no answer is acted on.
          MessageDisplayService.ShowMessage(notification.Content, notification.Title, MessageBoxButton.OK, 
            notification.Image);
        }
      });
    }
  }
}
