using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents user marker that can be used in RadialScale when rotation mode is set to RotationMode.Automatic.
    /// </summary>
    /// <remarks>
    /// <para>In RadGauge Markers represent user controls, that can be visualized when indicator rotation mode is set to RotationMode.Automatic.
    /// In this implementation of user marker in RadialScale, the marker is rotated to fit on the circumference of the radial scale.</para>
    /// </remarks>
    public class RadialScaleMarker : Marker
    {
        /// <summary>
        /// Initializes static members of the <see cref="RadialScaleMarker"/> class.
        /// </summary>
        static RadialScaleMarker()
        {
            // Its own default style key lets the theme supply a template made for radial scales.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialScaleMarker), new FrameworkPropertyMetadata(typeof(RadialScaleMarker)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadialScaleMarker"/> class.
        /// </summary>
        public RadialScaleMarker()
        {
            // Already set by the Marker constructor; setting it again keeps automatic rotation, so
            // the marker turns to follow the circumference.
            RadialScale.SetRotationMode(this, RotationMode.Automatic);
        }
    }
}
