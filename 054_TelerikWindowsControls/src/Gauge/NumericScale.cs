using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Scale with no graphic placement. Every object is positioned at the origin.
    /// </summary>
    public class NumericScale : ScaleBase
    {
        static NumericScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumericScale), new FrameworkPropertyMetadata(typeof(NumericScale)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NumericScale"/> class.
        /// </summary>
        public NumericScale()
        {
            this.SizeChanged += this.NumericScale_SizeChanged;
        }

        /// <summary>
        /// Gets the position of an object coorresponding to a specified scale value.
        /// </summary>
        /// <param name="element">Element to calculate the position for.</param>
        /// <param name="location">Location of the element to the scale.</param>
        /// <param name="offset">Distance from the element to the scale.</param>
        /// <param name="value">Value corresponding to the element.</param>
        /// <returns>The position of the element.</returns>
        protected override Point GetObjectPosition(FrameworkElement element, ScaleObjectLocation location, GaugeMeasure offset, double value)
        {
            // Objects always sit at the cell origin regardless of location or value.
            return new Point(0, 0);
        }

        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.Initialize"/> method has been called.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(NumericScale));
        }

        private void NumericScale_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Every size change re-measures both the scale and its indicators.
            this.InvalidateMeasure();
            this.DefaultIndicatorGroup.InvalidateMeasure();
        }
    }
}
