using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Defines the element on which <see cref="P:Telerik.Windows.Controls.Gauge.RadSemicircleBar.SouthScale" /> is based.
    /// </summary>
    public class SemicircleSouthScale : RadialScale {
        static SemicircleSouthScale()
        {
            // Registers this type as its own default style key so WPF looks up a theme style for
            // the south scale and not the RadialScale one.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(SemicircleSouthScale), new FrameworkPropertyMetadata(typeof(SemicircleSouthScale)));
        }

        /// <summary>
        /// Initializes a new instance of the SemicircleSouthScale class.
        /// </summary>
        public SemicircleSouthScale() {
            // Each cell measures twice its size in both directions, as for the other three
            // half-circle scales.
            this.CellSizeMultiplier = new Size(2, 2);
        }

        /// <summary>Raises the Initialized event and applies the default style key of the scale.</summary>
        protected override void OnInitialized(System.EventArgs e) {
            base.OnInitialized(e);
            // Also registers the key with StyleManager after base initialization, so StyleManager
            // themes resolve the south scale style.
            StyleManager.SetDefaultStyleKey(this, typeof(SemicircleSouthScale));
        }
    }
}
