using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Represents a visual element that hosts timebar's items. Even though this class is public only for internal usage.
    /// </summary>
    public class ItemControl : TimeBarIntervalControlBase
    {
        static ItemControl()
        {
            // This makes the theme style keyed to ItemControl apply instead of the base type's
            // style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ItemControl), new FrameworkPropertyMetadata(typeof(ItemControl)));
        }

        /// <summary>
        /// Called when the <see cref="ItemControl"/> and all its properties are initialized.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            this.SetDefaultStyleKey(typeof(ItemControl));
        }
    }
}
