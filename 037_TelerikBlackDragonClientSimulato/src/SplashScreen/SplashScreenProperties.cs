/*
 * Holds a splash screen's image source, background color and stretch mode as settable properties
 * with no validation.
 */
namespace Telerik.BlackDragon.Client.Simulator.SplashScreen
{
    public class SplashScreenProperties
    {
        public string SplashScreenImageSource
        { 
            get; 
            set; 
        }

        public string BackgroundColor
        { 
            get; 
            set; 
        }

        public ImageStretchMode Stretch
        { 
            get; 
            set;
        }
    }
}
