namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    /// <summary>
    /// The optional page that picks the web view an Android app uses; a framework module exports
    /// it, and the general page shows and saves it with its own properties.
    /// </summary>
    public interface ICustomAndroidWebViewPropertyPageViewModel : IMobilePropertyPageViewModel
    {
    }
}
