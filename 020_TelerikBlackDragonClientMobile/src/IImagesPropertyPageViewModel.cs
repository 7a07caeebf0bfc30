/*
 * Mobile property page view model that reacts when image assets of one type are generated.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IImagesPropertyPageViewModel : IMobilePropertyPageViewModel
    {
        void OnAssetsGenerated(ImageType imageType);
    }
}
