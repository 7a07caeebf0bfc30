namespace Telerik.Windows.Controls.HeatMap
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the decorator above the heat cells area of the <see cref="RadHeatMap"/> control that shows the column header information.
    /// </summary>
    /// <remarks>
    /// Use this component as a value for the <see cref="RadHeatMap.TopDecorator"/> property.
    /// </remarks>
    public class HeatMapColumnHeaderDecorator : Control
    {
        static HeatMapColumnHeaderDecorator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeatMapColumnHeaderDecorator), new FrameworkPropertyMetadata(typeof(HeatMapColumnHeaderDecorator)));
        }

        /// <summary>
        /// The event handler associated with the Initialized event of a FrameworkElement.
        /// </summary>
        /// <param name="e">An EventArgs that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(HeatMapColumnHeaderDecorator));
        }

        /// <summary>
        /// Defines the desired size that the HeatMapColumnHeaderDecorator object computes.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the child elements.</param>
        protected override Size MeasureOverride(Size availableSize)
        {
            // An infinite width or height is measured as zero, so the template never asks for
            // unbounded space. The width is truncated to a whole number so the header strip lines
            // up with integer-width cells; 120.7 becomes 120.
            Size size = new Size(double.IsInfinity(availableSize.Width) ? 0 : ((int)availableSize.Width), double.IsInfinity(availableSize.Height) ? 0 : (availableSize.Height));
            return base.MeasureOverride(size);
        }

        /// <summary>
        /// Arranges the content of the <see cref="HeatMapColumnHeaderDecorator"/> object.
        /// </summary>
        /// <param name="finalSize">The final size that the parent computes for the child element.</param>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // The width is truncated to match the integer width used in measure; the height stays
            // as given.
            Size size = new Size((int)finalSize.Width, finalSize.Height);
            return base.ArrangeOverride(size);
        }
    }
}
