namespace Telerik.Windows.Controls.Sparklines
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents a Panel for arranging chart items for the <see cref="RadSparkline"/> column chart.
    /// </summary>
    public class ColumnsPanel : Panel
    {
        /// <summary>
        /// Identifies the <see cref="ColumnLayoutMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnLayoutModeProperty 
            = DependencyProperty.Register("ColumnLayoutMode", typeof(ColumnLayoutMode), typeof(ColumnsPanel), new PropertyMetadata());

        private IVirtualizingFastItemsControl itemsContainer;

        /// <summary>
        /// Gets or sets the ColumnLayoutMode
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the ColumnLayoutMode")]
        public ColumnLayoutMode ColumnLayoutMode
        {
            get
            {
                return (ColumnLayoutMode)this.GetValue(ColumnLayoutModeProperty);
            }

            set
            {
                this.SetValue(ColumnLayoutModeProperty, value);
            }
        }

        internal IVirtualizingFastItemsControl ItemsContainer
        {
            get
            {
                if (this.itemsContainer == null)
                {
                    // The items control is looked up once and cached; the lookup relies on the
                    // panel already being in the tree.
                    this.itemsContainer = this.GetParentOfType<IVirtualizingFastItemsControl>();
                }

                return this.itemsContainer;
            }
        }

        internal bool IsVirtualizationEnabled { get; set; }

        internal double PanelOffset { get; set; }

        internal double ZoomFactor { get; set; }

        internal int DataPointsCount { get; set; }

        /// <summary>
        /// When you override ArrangeOverride in a derived class, return <see cref="Size"/> that represents the actual size that is used after the element is arranged in layout.
        /// </summary>
        /// <param name="finalSize">An array value that contains the actual size of the element.</param>
        /// <returns>
        /// A <see cref="Size"/> that represents the Width and Height dimensions of arranged content.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            var size = base.ArrangeOverride(finalSize);

            RadColumnSparkline sparkline = this.GetVisualParent<RadColumnSparkline>();

            // Nothing is arranged without a parent sparkline, children or a known point count,
            // which also avoids dividing by zero below.
            if (sparkline == null || this.Children.Count == 0 || this.DataPointsCount == 0)
            {
                return size;
            }

            bool virtual_Mode = this.IsVirtualizationEnabled;
            double zoomFactor = this.ZoomFactor;
            double controlWidth = finalSize.Width * zoomFactor;
            var dataPoints = this.DataPointsCount;
            double panelOffset = this.PanelOffset;
            // Each point gets an equal slot; a width of 100, zoom 1 and 4 points give slots of 25.
            double actualColumnWidth = controlWidth / dataPoints;
            // The gap is the part of the slot not covered by ColumnWidthPercent; 0.8 of 25 leaves
            // a gap of 5 and a column 20 wide.
            var spacingSpacing = actualColumnWidth - (actualColumnWidth * sparkline.ColumnWidthPercent);
            double actualWidth = actualColumnWidth - spacingSpacing;

            bool normalArrangeMode = this.ColumnLayoutMode == ColumnLayoutMode.Normal;

            foreach (System.Windows.FrameworkElement element in this.ItemsContainer.VisibleContainers)
            {
                var item = element.DataContext as SparklineColumnDataPoint;

                if (item == null || item.Visibility == Visibility.Collapsed)
                {
                    continue;
                }

                // YTopPoint is relative to the height and flipped for the WPF y axis; height 40
                // and a top of 0.75 give 10.
                var topLeftPoint = finalSize.Height - (finalSize.Height * item.YTopPoint);
                double leftxValue;

                // Normal mode
                // When normal mode is active the visible points are shifted by arranging them with half column backward. 
                if (normalArrangeMode)
                {
                    // In normal mode the column is centered on its point's x, half a column width
                    // to each side.
                    leftxValue = ((item.XRelativePoint - panelOffset) * controlWidth) - actualWidth / 2;
                }
                else if (!virtual_Mode)
                {
                    // Without virtualization x is squeezed into (n-1)/n of the width so the last
                    // column still fits: with 4 points, x = 1 maps to 0.75, and a width of 100
                    // puts it at 75 plus half the gap.
                    leftxValue = ((MapToExtendedRange(item.XRelativePoint, dataPoints) - panelOffset) * controlWidth) + spacingSpacing / 2;
                }
                else
                {
                    // With virtualization x is used as given, and the column is offset by half the
                    // gap.
                    leftxValue = ((item.XRelativePoint - panelOffset) * controlWidth) + spacingSpacing / 2;
                }

                Point topLeftCorner = new Point(leftxValue, topLeftPoint);
                Size arraingSize = new Size(actualWidth, item.YRelativeHeight * finalSize.Height);
                element.Arrange(new Rect(topLeftCorner, arraingSize));
            }

            return size;
        }

        /// <summary>
        /// Returns 0 for a range of 0 so there is never a division by zero.
        /// </summary>
        private static double MapToExtendedRange(double relativePosition, double range)
        {
            if (range == 0)
            {
                return range;
            }

            return (relativePosition * (range - 1)) / range;
        }
    }
}
