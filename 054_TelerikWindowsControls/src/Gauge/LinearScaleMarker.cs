using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents custom marker used when rotation mode in LinearScale is set to RotationMode.Automatic.
    /// </summary>
    public class LinearScaleMarker : Marker
    {
        /// <summary>
        /// Initializes static members of the <see cref="LinearScaleMarker"/> class.
        /// </summary>
        static LinearScaleMarker()
        {
            // Keeps automatic rotation as the default for markers placed on a linear scale.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearScaleMarker), new FrameworkPropertyMetadata(typeof(LinearScaleMarker)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearScaleMarker"/> class.
        /// </summary>
        public LinearScaleMarker()
        {
            // Uses the RadialScale attached property on a linear marker, the same call as the base
            // constructor; it sets the value again.
            RadialScale.SetRotationMode(this, RotationMode.Automatic);
        }
    }
}
