using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    public class QuadrantNEScale : RadialScale
    {
        static QuadrantNEScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuadrantNEScale), new FrameworkPropertyMetadata(typeof(QuadrantNEScale)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuadrantNEScale"/> class.
        /// </summary>
        public QuadrantNEScale()
        {
            // Quarter-circle scale. Doubling the cell size makes the radius span the whole control
            // rather than half of it.
            this.CellSizeMultiplier = new Size(2, 2);
        }

        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.Initialize"/> method has been called.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(QuadrantNEScale));
        }
    }
}
