using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a single row header control.
    /// </summary>
    public sealed class HeatMapRowLabel : HeatMapLabel
    {
        /// <summary>
        /// Same default style key override as the column label, pointing theme lookups at this
        /// type's style.
        /// </summary>
        static HeatMapRowLabel()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeatMapRowLabel), new FrameworkPropertyMetadata(typeof(HeatMapRowLabel)));
        }

        /// <summary>
        /// Initializes the <see cref="HeatMapRowLabel"/>.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Registers the same key with StyleManager so theme lookups through it resolve this
            // type's style.
            StyleManager.SetDefaultStyleKey(this, typeof(HeatMapRowLabel));
        }
    }
}
