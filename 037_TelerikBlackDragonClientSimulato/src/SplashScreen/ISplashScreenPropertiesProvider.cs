namespace Telerik.BlackDragon.Client.Simulator.SplashScreen
{
    /// <summary>
    /// Ways the splash image is scaled to the screen, named as in WPF Stretch.
    /// </summary>
    public enum ImageStretchMode
    {
        Fill,
        None,
        Uniform,
        UniformToFill
    }

    /// <summary>
    /// projectBasePath is the folder where splash images are looked up.
    /// </summary>
    public interface ISplashScreenPropertiesProvider
    {
        /// <summary>
        /// Gets Splash Screen properties for each combination of platforms and devices
        /// </summary>
        /// <param name="currentDeviceInfo">Current device info</param>
        /// <param name="currentOrientation">Current orientation</param>
        /// <returns>Splash Screen properties</returns>
        SplashScreenProperties GetSplashScreenProperties(ISimulatorDeviceDefinition currentDeviceInfo, Orientation currentOrientation, string projectBasePath);
    }
}
