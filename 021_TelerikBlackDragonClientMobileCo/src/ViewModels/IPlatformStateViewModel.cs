/*
 * Interface for a platform's activation state, whether the framework supports it, and a command to
 * activate it.
 */
using System.ComponentModel;
using System.Windows.Input;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public interface IPlatformStateViewModel : INotifyPropertyChanged
    {
        DevicePlatform Platform { get; }

        bool IsPlatformActivated { get; }

        bool IsSupportedByFramework { get; }

        ICommand ActivatePlatformCommand { get; }
    }
}
