using System;
using System.Windows;

namespace Telerik.Windows.Controls.BulletGraph
{
    /// <summary>
    /// Label tick laid out along a horizontal scale, where the tick's thickness is measured across
    /// its width.
    /// </summary>
    public class HorizontalLabelTick : LabelTickBase
    {
        static HorizontalLabelTick()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalLabelTick), new FrameworkPropertyMetadata(typeof(HorizontalLabelTick)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="T:HorizontalLabelTick"/> class.
        /// </summary>
        public HorizontalLabelTick()
        {
        }

        /// <summary>
        /// A horizontal tick's thickness is its width, so only the width of the given size is used.
        /// </summary>
        internal override double GetTickThicknessOverride(Size size)
        {
            return size.Width;
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Set after the base call so the theme-aware default style key applies to this type
            // and not to the base.
            StyleManager.SetDefaultStyleKey(this, typeof(HorizontalLabelTick));
        }
    }
}
