using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Gauge
{
    public class QuadrantNWScale : RadialScale
    {
        static QuadrantNWScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(QuadrantNWScale), new FrameworkPropertyMetadata(typeof(QuadrantNWScale)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="QuadrantNWScale"/> class.
        /// </summary>
        public QuadrantNWScale()
        {
            // Cell doubled so one quadrant of the circle fills the control.
            this.CellSizeMultiplier = new Size(2, 2);
        }

        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.Initialize"/> method has been called.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(QuadrantNWScale));
        }
    }
}
