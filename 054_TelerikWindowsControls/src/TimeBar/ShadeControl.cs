using System;
using System.Windows.Controls;
using System.Windows;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents shade that is displayed only upon a stripline generated group. 
    /// </summary>
    public class ShadeControl : PeriodSpanControlAdapter
    {
        static ShadeControl()
        {
            // Registers the default style key so themes supply the shade template for this type
            // rather than for the base adapter.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ShadeControl), new FrameworkPropertyMetadata(typeof(ShadeControl)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShadeControl"/> class.
        /// </summary>
        public ShadeControl()
        {
        }

        /// <summary>
        /// The raise of the Initialized event.
        /// </summary>
        /// <param name="e">An EventArgs that contains no event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Applies the theme style keyed by ShadeControl once initialization is complete.
            StyleManager.SetDefaultStyleKey(this, typeof(ShadeControl));
        }
    }
}
