using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Simulator.SplashScreen
{
    /// <summary>
    /// The splash screen a local project ships for the simulated device: its image from App_Resources,
    /// stretched over the screen like the iOS and Windows Phone launch images, and kept whole on
    /// Android, whose splash image is drawn centred on a black screen.
    /// </summary>
    [Export(typeof(ISplashScreenPropertiesProvider))]
    public class SplashScreenPropertiesProvider : ISplashScreenPropertiesProvider
    {
        /// <summary>
        /// Null when the project has no splash image for the device, so the previous one stays.
        /// </summary>
        public SplashScreenProperties GetSplashScreenProperties(ISimulatorDeviceDefinition currentDeviceInfo, Orientation currentOrientation, string projectBasePath)
        {
            var imagePath = SplashScreenHelper.GetSplashScreenImagePath(currentDeviceInfo, currentOrientation, projectBasePath);
            if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath))
            {
                return null;
            }

            var isAndroid = currentDeviceInfo.DevicePlatform == DevicePlatform.Android;
            return new SplashScreenProperties
            {
                SplashScreenImageSource = imagePath,
                BackgroundColor = "Black",
                Stretch = isAndroid ? ImageStretchMode.Uniform : ImageStretchMode.Fill,
            };
        }
    }
}
