/*
 * View of a property page that exposes its mobile property page view model.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IPropertyPageView
    {
        IMobilePropertyPageViewModel ViewModel { get; }
    }
}
