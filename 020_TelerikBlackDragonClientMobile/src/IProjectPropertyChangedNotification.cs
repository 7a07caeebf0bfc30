/*
 * Receives notice that a mobile property page view model changed a project property.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IProjectPropertyChangedNotification
    {
        void OnProjectPropertyChanged(IMobilePropertyPageViewModel sender);
    }
}
