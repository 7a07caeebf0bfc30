using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents the control which is displaying string in RadGauge's dial.
    /// </summary>
    public class FontNumberPosition : NumberPosition
    {
        /// <summary>
        /// Initializes static members of the <see cref="FontNumberPosition"/> class.
        /// </summary>
        static FontNumberPosition()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FontNumberPosition), new FrameworkPropertyMetadata(typeof(FontNumberPosition)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="FontNumberPosition"/> class.
        /// </summary>
        public FontNumberPosition()
        {
        }

        /// <summary>
        /// Runs after the base override, so this type's key replaces the NumberPosition key set
        /// there.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(FontNumberPosition));
        }
    }
}
