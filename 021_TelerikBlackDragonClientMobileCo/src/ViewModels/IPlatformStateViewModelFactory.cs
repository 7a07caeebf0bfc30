/*
 * Factory interface that creates a platform state view model for a given device platform.
 */
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    public interface IPlatformStateViewModelFactory
    {
        IPlatformStateViewModel Create(DevicePlatform platform);
    }
}
