namespace Telerik.Windows.Controls.Timeline
{
    using System;
    using System.Windows;
    using System.ComponentModel;
    using Telerik.Windows.Controls.TimeBar;

    /// <summary>
    /// Represents a control that is contianed in a <see cref="TimelineGroupPeriodContainer"/>.
    /// </summary>
    public class TimelineGroupPeriodControl : TimeIntervalControlBase
    {
        /// <summary>
        /// Initializes static members of the <see cref="TimelineGroupPeriodControl"/> class.
        /// </summary>
        static TimelineGroupPeriodControl()
        {
            // Makes the type its own default style key, so the theme style for this class applies
            // rather than the base class style.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(TimelineGroupPeriodControl), new FrameworkPropertyMetadata(typeof(TimelineGroupPeriodControl)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The same key is also set through StyleManager once base initialization has run.
            StyleManager.SetDefaultStyleKey(this, typeof(TimelineGroupPeriodControl));
        }
    }
}
