/*
 * Contract for a layer tied to a settable RadMap, with public methods shaped as routed-event
 * handlers for a multiscale image's viewport changes and finished motion.
 */
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public interface ILayer
    {
        RadMap MapControl
        {
            get;
            set;
        }

        void MultiscaleImage_MotionFinished(object sender, RoutedEventArgs e);

        void MultiscaleImage_ViewportChanged(object sender, RoutedEventArgs e);
    }
}
