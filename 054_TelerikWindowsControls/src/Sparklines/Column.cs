namespace Telerik.Windows.Controls.Sparklines
{
    using System;
    using System.Windows;

    /// <summary>
    /// Represents a chart item for the column sparkline type.
    /// </summary>
    public class Column : SparklineItemBase
    {
        static Column()
        {
            // Sets the default style key so the theme style for Column is picked up and not the
            // one for its base type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(Column), new FrameworkPropertyMetadata(typeof(Column)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Column"/> class.
        /// </summary>
        public Column()
        {
        }

        /// <summary>
        /// Raises the <see cref="System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        [System.ComponentModel.Description("Raises the E:System.Windows.FrameworkElement.Initialized event. This method is invoked whenever P:System.Windows.FrameworkElement.IsInitialized is set to true internally.")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // The style manager key is set again after init so that themes applied through
            // StyleManager also resolve to Column.
            StyleManager.SetDefaultStyleKey(this, typeof(Column));
        }
    }
}
