using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents the vertically oriented linear scale of <see cref="P:Telerik.Windows.Controls.Gauge.RadLinearGauge.VerticalScale" />.
    /// </summary>
    public class VerticalLinearScale : LinearScale {
        static VerticalLinearScale()
        {
            // Registers this type as its own default style key so WPF looks up a theme style for
            // the vertical scale and not the LinearScale one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(VerticalLinearScale), new FrameworkPropertyMetadata(typeof(VerticalLinearScale)));
        }

        /// <summary>
        /// Initializes a new instance of the VerticalLinearScale class.
        /// </summary>
        public VerticalLinearScale()
        {
        }

        /// <summary>Raises the Initialized event and applies the default style key of the scale.</summary>
        protected override void OnInitialized(System.EventArgs e) {
            base.OnInitialized(e);
            // Also registers the key with StyleManager after base initialization, so StyleManager
            // themes resolve the vertical scale style.
            StyleManager.SetDefaultStyleKey(this, typeof(VerticalLinearScale));
        }
    }
}
