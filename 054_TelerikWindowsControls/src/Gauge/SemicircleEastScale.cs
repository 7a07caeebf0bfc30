using System;
using System.Windows;
using System.Windows.Controls;
namespace Telerik.Windows.Controls.Gauge {
    /// <summary>
    /// Defines the element on which <see cref="P:Telerik.Windows.Controls.Gauge.RadSemicircleBar.EastScale" /> is based.
    /// </summary>
    public class SemicircleEastScale : RadialScale {
        /// <summary>
        /// Registers this type as its own default style key so WPF looks up a theme style for the
        /// east scale and not the RadialScale one.
        /// </summary>
        static SemicircleEastScale() {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SemicircleEastScale), new FrameworkPropertyMetadata(typeof(SemicircleEastScale)));
        }

        /// <summary>
        /// Initializes a new instance of the SemicircleEastScale class.
        /// </summary>
        public SemicircleEastScale() {
            // Each cell measures twice its size in both directions, as for the other three
            // half-circle scales.
            this.CellSizeMultiplier = new Size(2, 2);
        }

        /// <summary>Raises the Initialized event and applies the default style key of the scale.</summary>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            // Also registers the key with StyleManager after base initialization, so StyleManager
            // themes resolve the east scale style.
            StyleManager.SetDefaultStyleKey(this, typeof(SemicircleEastScale));
        }
    }
}
