namespace Telerik.Windows.Controls.Timeline
{
    using System.Windows;
    using System.ComponentModel;
    using Telerik.Windows.Controls.TimeBar;

    /// <summary>
    /// Represents a control that is contained in a <see cref="TimelinePeriodContainer"/>.
    /// </summary>
    public class TimelinePeriodControl : TimeIntervalControlBase
    {
        /// <summary>Identifies the <see cref="AlternateStyle" /> dependency property.</summary>
        [Description("Identifies the AlternateStyle dependency property.")]
        public static readonly DependencyProperty AlternateStyleProperty = DependencyProperty.Register("AlternateStyle", typeof(Style), typeof(TimelinePeriodControl), new PropertyMetadata());

        /// <summary>Identifies the <see cref="NormalStyle" /> dependency property.</summary>
        [Description("Identifies the NormalStyle dependency property.")]
        public static readonly DependencyProperty NormalStyleProperty = DependencyProperty.Register("NormalStyle", typeof(Style), typeof(TimelinePeriodControl), new PropertyMetadata());

        /// <summary>
        /// Initializes static members of the <see cref="TimelinePeriodControl"/> class.
        /// </summary>
        static TimelinePeriodControl()
        {
            // Makes the type its own default style key, so the theme style for this class applies
            // rather than the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelinePeriodControl), new FrameworkPropertyMetadata(typeof(TimelinePeriodControl)));
        }

        /// <summary>Gets or sets the <see cref="AlternateStyle" /> property.</summary>
        [Description("Gets or sets the property.")]
        public Style AlternateStyle
        {
            get
            {
                // NormalStyle and AlternateStyle are only the two candidates. Their metadata has
                // no change callback, so changing them does not by itself update ElementStyle on a
                // control that has already been prepared.
                return (Style)GetValue(AlternateStyleProperty);
            }

            set
            {
                SetValue(AlternateStyleProperty, value);
            }
        }

        /// <summary>Gets or sets the <see cref="NormalStyle" /> property.</summary>
        [Description("Gets or sets the property.")]
        public Style NormalStyle
        {
            get
            {
                return (Style)GetValue(NormalStyleProperty);
            }

            set
            {
                SetValue(NormalStyleProperty, value);
            }
        }

        /// <summary>Identifies the <see cref="ElementStyle" /> dependency property.</summary>
        public static readonly DependencyProperty ElementStyleProperty =
            DependencyProperty.Register("ElementStyle", typeof(Style), typeof(TimelinePeriodControl), new PropertyMetadata());

        /// <summary>Gets or sets the element style.</summary>
        /// <value>The element style.</value>
        [Description("Gets or sets the element style.")]
        public Style ElementStyle
        {
            // This is the style actually applied to the band. The period container sets it to
            // NormalStyle or AlternateStyle when it prepares the control, based on the item's
            // position.
            get { return (Style)GetValue(ElementStyleProperty); }
            set { SetValue(ElementStyleProperty, value); }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // The same key is also set through StyleManager after base initialization.
            StyleManager.SetDefaultStyleKey(this, typeof(TimelinePeriodControl));
        }
    }
}
