/*
 * Property page view that is notified when image assets of one type are generated.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IAssetsPageView : IPropertyPageView
    {
        void OnAssetsGenerated(ImageType imageType);
    }
}
