/*
 * Property page view model with change and validation notification, a project-property change
 * event, and saving.
 */
using System.ComponentModel;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IMobilePropertyPageViewModel : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        event System.EventHandler ProjectPropertyChanged;

        void SaveProjectProperties();
    }
}
