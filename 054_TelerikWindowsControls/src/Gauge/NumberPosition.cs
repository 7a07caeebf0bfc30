using System;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents the control that displays numbers in RadGauge's dial.
    /// </summary>
    public class NumberPosition : ContentControl, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="CornerRadius"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CornerRadiusProperty = DependencyProperty.Register(
            "CornerRadius", typeof(CornerRadius), typeof(NumberPosition), new PropertyMetadata(new CornerRadius()));

        /// <summary>
        /// Initializes static members of the <see cref="NumberPosition"/> class.
        /// </summary>
        static NumberPosition()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NumberPosition), new FrameworkPropertyMetadata(typeof(NumberPosition)));
        }

        /// <summary>
        /// Gets or sets the radius used to round the corners of a number box.
        /// </summary>
        /// <value>A System.Windows.CornerRadius instance.</value>
        public CornerRadius CornerRadius
        {
            get
            {
                return (CornerRadius)this.GetValue(NumberPosition.CornerRadiusProperty);
            }

            set
            {
                this.SetValue(NumberPosition.CornerRadiusProperty, value);
            }
        }

        /// <summary>
        /// Flags about where the box width came from; they are set and read outside this class.
        /// </summary>
        internal bool SetWidthDetected { get; set; }
        internal bool SetWidthFromParent { get; set; }

        /// <summary>
        /// Resets the NumberPosition theme to the default one.
        /// </summary>
        public void ResetTheme()
        {
            // Restores this type's default style key; subclasses override OnInitialized with their
            // own key.
            StyleManager.SetDefaultStyleKey(this, typeof(NumberPosition));
        }

        /// <summary>
        /// Sets the style key after base initialization so the theming code finds the
        /// NumberPosition style.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(NumberPosition));
        }
    }
}
