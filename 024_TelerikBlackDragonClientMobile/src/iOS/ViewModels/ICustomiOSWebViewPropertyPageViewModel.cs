namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    /// <summary>
    /// The part of the iOS properties page that picks the web view the app runs in; the iOS page saves it and
    /// passes on its changes.
    /// </summary>
    public interface ICustomiOSWebViewPropertyPageViewModel : IMobilePropertyPageViewModel
    {
    }
}
