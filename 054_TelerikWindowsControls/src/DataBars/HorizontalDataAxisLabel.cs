using System.Windows;

namespace Telerik.Windows.Controls.DataBars
{
    /// <summary>
    /// Represents the horizontal label for <see cref="RadHorizontalDataAxis"/>.
    /// </summary>
    public sealed class HorizontalDataAxisLabel : DataAxisLabelBase
    {
        /// <summary>
        /// Initializes static members of the <see cref="HorizontalDataAxisLabel"/> class.
        /// </summary>
        static HorizontalDataAxisLabel()
        {
            // The default style key points at this type, so the theme style for this label applies
            // rather than a base style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HorizontalDataAxisLabel), new FrameworkPropertyMetadata(typeof(HorizontalDataAxisLabel)));
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized"/> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized"/> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            // The style manager is given the same key after initialization, so theme lookups that
            // go through it also resolve to this label's style.
            StyleManager.SetDefaultStyleKey(this, typeof(HorizontalDataAxisLabel));
        }
    }
}
