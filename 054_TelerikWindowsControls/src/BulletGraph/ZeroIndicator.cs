using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// A one-pixel line that marks the zero value across the scale.
    /// </summary>
    public class ZeroIndicator : Control
    {
        /// <summary>
        /// Initializes static members of the <see cref="T:ZeroIndicator"/> class.
        /// </summary>
        static ZeroIndicator()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ZeroIndicator), new FrameworkPropertyMetadata(typeof(ZeroIndicator)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:ZeroIndicator"/> class.
        /// </summary>
        public ZeroIndicator()
        {
            // The value is a boxed double because PositioningIndicatorPanel casts DataContext to
            // double; an int would fail that cast.
            this.DataContext = 0.0;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(ZeroIndicator));
        }

        /// <summary>
        /// Override this method to influence the measure layout pass behavior of a class.
        /// </summary>
        /// <param name="availableSize">The available size that a parent element can give to the child elements. A child element can request a larger space than what is available; the provided size is only a suggestion and does not enforce the child element to use less space. The constraint can be <code>(Double.PositiveInfinity, Double.PositiveInfinity)</code>, in which case the control will size to content.</param>
        /// <returns>The size that this element determines it needs during layout, based on its calculations of child element sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            Size result = new Size();
            // The line is one pixel thick along the scale and spans the full cross size. An
            // infinite constraint is returned unchanged.
            if (RadBulletGraphBase.GetOrientation(this) == Orientation.Horizontal)
            {
                result.Height = availableSize.Height;
                result.Width = 1;
            }
            else
            {
                result.Height = 1;
                result.Width = availableSize.Width;
            }

            return result;
        }
    }
}
