/*
 * Base class for sparkline indicator controls. It takes its virtualization mode and its visible
 * index range from the enclosing RadSparklineBase. After the item set changes, it copies each
 * VisualDataPoint's visibility, brush and style onto that point's container. Synchronization runs
 * from OnItemsChanged when virtualization is off and from OnVisibleItemsChanged when it is on, so
 * in each mode only one of the two hooks triggers it.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Markup;
    using System.Windows.Media;

    /// <summary>
    /// Represents the base class for the indicator controls in the <see cref="RadSparkline"/> and <see cref="RadSparklineGroup"/>.
    /// </summary>
    /// <typeparam name="TItem">The type of the item container.</typeparam>
    /// <typeparam name="TPanel">The type of the host panel.</typeparam>
    public abstract class IndicatorsContainerBase<TItem, TPanel> : VirtualizingFastItemsControl<TItem, TPanel>, IIndicatorContainer 
        where TItem : FrameworkElement, new()
        where TPanel : Panel, new()
    {
        void IIndicatorContainer.SynchronizeIndicators()
        {
            this.SynchronizeIndicators();
        }

        /// <summary>
        /// The mode is copied from the parent sparkline before the base call because the base
        /// method uses IsVirtualizing to choose between regular generation and the container pool.
        /// With no sparkline ancestor, the current mode is kept.
        /// </summary>
        internal override void ItemsSourceChanged(object newSource, object oldSource)
        {
            var sparkline = this.GetVisualParent<RadSparklineBase>();
            if (sparkline != null)
            {
                this.IsVirtualizing = sparkline.IsVirtualizationEnabled;
            }

            base.ItemsSourceChanged(newSource, oldSource);
        }

        /// <summary>
        /// Both outputs start at -1. False is returned when there is no sparkline ancestor or the
        /// source is not enumerable, and a false result makes ArrangeOverride realize no
        /// containers.
        /// </summary>
        internal override bool TryGetVisibleRange(out int startIndex, out int endIndex)
        {
            var sparkline = this.GetVisualParent<RadSparklineBase>();

            startIndex = -1;
            endIndex = -1;

            if (sparkline == null)
            {
                return false;
            }

            var dataSource = this.ItemsSource as IEnumerable;
            if (dataSource == null)
            {
                return false;
            }

            return sparkline.TryGetVisibleRange(out startIndex, out endIndex, dataSource);
        }

        /// <summary>
        /// Only consulted for newly realized containers: when the point's Visibility is not
        /// Visible, the container's Visibility is left as it was.
        /// </summary>
        internal override bool IsItemVisible(object dataItem)
        {
            var sparkDataPoint = dataItem as VisualDataPoint;
            return sparkDataPoint.Visibility == Visibility.Visible;
        }

        /// <summary>
        /// Called when items are changed.
        /// </summary>
        protected override void OnItemsChanged()
        {
            if (!this.IsVirtualizing)
            {
                (this as IIndicatorContainer).SynchronizeIndicators();
            }
        }

        /// <summary>
        /// Called when visible items are changed.
        /// </summary>
        protected override void OnVisibleItemsChanged()
        {
            if (this.IsVirtualizing)
            {
                (this as IIndicatorContainer).SynchronizeIndicators();
            }
        }

        /// <summary>
        /// The loop stops at the first container whose data context is not a VisualDataPoint, so
        /// containers enumerated after it keep their previous values.
        /// </summary>
        private void SynchronizeIndicators()
        {
            var itemStyle = this.ItemStyle;

            foreach (var itemContainer in this.VisibleContainers)
            {
                SparklineItemBase sparklineItem = itemContainer as SparklineItemBase;
                VisualDataPoint visualDataPoint = sparklineItem.DataContext as VisualDataPoint;

                if (visualDataPoint == null)
                {
                    return;
                }

                if (this.IsContainerInVisibleRange(visualDataPoint))
                {
                    sparklineItem.Visibility = visualDataPoint.Visibility;
                }

                if (sparklineItem.Fill != visualDataPoint.Brush)
                {
                    sparklineItem.Fill = visualDataPoint.Brush;
                }

                // A point-level Style wins. Without one, the local style is cleared only when the
                // control has no ItemStyle, so containers that received ItemStyle in
                // ArrangeOverride keep it.
                var indicationStyle = visualDataPoint.Style;
                if (indicationStyle != null)
                {
                    sparklineItem.Style = indicationStyle;
                }
                else if (itemStyle == null)
                {
                    sparklineItem.ClearValue(FrameworkElement.StyleProperty);
                }
            }
        }
    }
}
