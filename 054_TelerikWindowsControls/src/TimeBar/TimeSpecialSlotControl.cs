using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a special slot that is visualized within <see cref="RadTimeBar"/>.
    /// </summary>
    public class TimeSpecialSlotControl : Control
    {
        static TimeSpecialSlotControl()
        {
            // The default style key is registered with WPF here and with StyleManager in
            // OnInitialized.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TimeSpecialSlotControl), new FrameworkPropertyMetadata(typeof(TimeSpecialSlotControl)));
        }

        /// <summary>
        /// Raises the Initialized event.
        /// </summary>
        /// <param name="e">The <see cref="EventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // This runs after base initialization, so StyleManager sees an initialized control.
            StyleManager.SetDefaultStyleKey(this, typeof(TimeSpecialSlotControl));
        }
    }
}
