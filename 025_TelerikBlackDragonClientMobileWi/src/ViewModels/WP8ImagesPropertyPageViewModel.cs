using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.ViewModels
{
    /// <summary>
    /// The Windows Phone images of the project's assets page, kept in the "WP8" folder of
    /// App_Resources.
    /// </summary>
    [Export(typeof(WP8ImagesPropertyPageViewModel))]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class WP8ImagesPropertyPageViewModel : ImagesPropertyPageViewModelBase, IMobilePropertyPageViewModel
    {
        /// <summary>
        /// Windows Phone splash screens are JPEG images (SplashScreenImage.jpg).
        /// </summary>
        private static readonly string[] splashScreenExtensions = new[]
        {
            "jpg",
        };

        protected override string ResourcesPlatformFolderName
        {
            get { return "WP8"; }
        }

        protected override string[] SupportedSplashScreenExtensions
        {
            get { return WP8ImagesPropertyPageViewModel.splashScreenExtensions; }
        }
    }
}
