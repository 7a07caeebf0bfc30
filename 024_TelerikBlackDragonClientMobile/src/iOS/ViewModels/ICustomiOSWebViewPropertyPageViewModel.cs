namespace Telerik.BlackDragon.Client.Mobile.iOS.ViewModels
{
    /// <summary>
    /// The optional page that picks the web view an iOS app uses; a framework module exports it,
    /// and the iOS page shows and saves it with its own properties.
    /// </summary>
    public interface ICustomiOSWebViewPropertyPageViewModel : IMobilePropertyPageViewModel
    {
    }
}
