namespace Telerik.BlackDragon.Client.Mobile.Android.ViewModels
{
    /// <summary>
    /// The part of the Android properties page that picks the web view the app runs in; the Android general page
    /// saves it and passes on its changes.
    /// </summary>
    public interface ICustomAndroidWebViewPropertyPageViewModel : IMobilePropertyPageViewModel
    {
    }
}
