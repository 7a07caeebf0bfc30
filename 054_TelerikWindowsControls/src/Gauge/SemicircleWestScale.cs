using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Defines the element on which <see cref="P:Telerik.Windows.Controls.Gauge.RadSemicircleBar.WestScale" /> is based.
    /// </summary>
    public class SemicircleWestScale : RadialScale {
        static SemicircleWestScale()
        {
            // Registers this type as its own default style key so WPF looks up a theme style for
            // the west scale and not the RadialScale one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SemicircleWestScale), new FrameworkPropertyMetadata(typeof(SemicircleWestScale)));
        }

        /// <summary>
        /// Initializes a new instance of the SemicircleWestScale class.
        /// </summary>
        public SemicircleWestScale()
        {
            // Each cell measures twice its size in both directions, as for the other three
            // half-circle scales.
            this.CellSizeMultiplier = new Size(2, 2);
        }

        /// <summary>Raises the Initialized event and applies the default style key of the scale.</summary>
        protected override void OnInitialized(System.EventArgs e) {
            base.OnInitialized(e);
            // Also registers the key with StyleManager after base initialization, so StyleManager
            // themes resolve the west scale style.
            StyleManager.SetDefaultStyleKey(this, typeof(SemicircleWestScale));
        }
    }
}
