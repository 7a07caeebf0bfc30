namespace Telerik.Windows.Controls.HeatMap
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents the decorator left of the heat cells area of the <see cref="RadHeatMap"/> control that shows the row header information.
    /// </summary>
    /// <remarks>
    /// Use this component as a value for the <see cref="RadHeatMap.LeftDecorator"/> property.
    /// </remarks>
    public class HeatMapRowHeaderDecorator : Control
    {
        static HeatMapRowHeaderDecorator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeatMapRowHeaderDecorator), new FrameworkPropertyMetadata(typeof(HeatMapRowHeaderDecorator)));
        }

        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);

            StyleManager.SetDefaultStyleKey(this, typeof(HeatMapRowHeaderDecorator));
        }

        /// <summary>
        /// Defines the desired size that the HeatMapRowHeaderDecorator object computes.
        /// </summary>
        /// <param name="availableSize">The available size that the parent element can give to the child elements.</param>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Mirrors the column header decorator on the other axis: infinite sizes become zero
            // and only the height is truncated to a whole number, keeping the row headers aligned
            // with the cells.
            Size size = new Size(double.IsInfinity(availableSize.Width) ? 0 : availableSize.Width, double.IsInfinity(availableSize.Height) ? 0 : ((int)availableSize.Height));
            return base.MeasureOverride(size);
        }

        /// <summary>
        /// Arranges the content of the HeatMapRowHeaderDecorator object.
        /// </summary>
        /// <param name="finalSize">The final size that the parent computes for the child element.</param>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Only the height is truncated here, matching the measure pass.
            Size size = new Size(finalSize.Width, (int)finalSize.Height);
            return base.ArrangeOverride(size);
        }
    }
}
