namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Windows;

    /// <summary>
    /// Represents an element for the indicator type of a chart in <see cref="RadSparkline"/>.
    /// </summary>
    public class IndicatorItem : SparklineItemBase
    {
        static IndicatorItem()
        {
            // Sets the default style key so the theme style for IndicatorItem is picked up and not
            // the base type's.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(IndicatorItem), new FrameworkPropertyMetadata(typeof(IndicatorItem)));
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The style manager key is set as well, so StyleManager themes resolve to
            // IndicatorItem.
            StyleManager.SetDefaultStyleKey(this, typeof(IndicatorItem));
        }
    }
}
