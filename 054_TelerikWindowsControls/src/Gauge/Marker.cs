using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Base for marker indicators; it turns on automatic rotation by default, so markers follow the
    /// scale's direction unless set otherwise.
    /// </summary>
    public class Marker : InteractiveIndicator
    {
        /// <summary>
        /// Initializes static members of the <see cref="Marker"/> class.
        /// </summary>
        static Marker()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Marker), new FrameworkPropertyMetadata(typeof(Marker)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Marker"/> class.
        /// </summary>
        public Marker()
        {
            // Automatic rotation is set in the constructor as a local value, so a value set in
            // XAML after construction still replaces it.
            RadialScale.SetRotationMode(this, RotationMode.Automatic);
        }
    }
}
