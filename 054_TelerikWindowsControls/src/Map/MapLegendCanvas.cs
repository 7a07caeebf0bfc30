/*
 * Lays out legend marker items in a single row or column, depending on the attached legend's
 * Orientation. The measure pass forces every child to re-measure. The arrange pass hands each
 * child the legend, then places it at an offset computed from its marker size and the legend's
 * MarkerSpacing. The legend is held through a weak reference, so the canvas does not keep it
 * alive, and no placement happens while it is missing or collected.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Arrange MapLegendCanvasItems inside
    /// </summary>
    public class MapLegendCanvas : Panel
    {
        #region Fields

        WeakReference mapLegend;

        #endregion

        #region Properties

        public MapLegend Legend
        {
            get
            {
                if (this.mapLegend != null && this.mapLegend.IsAlive)
                {
                    return this.mapLegend.Target as MapLegend;
                }

                return null;
            }
            set
            {
                // Because of the weak reference, Legend returns null once the legend has been
                // collected, and the layout code here checks for that.
                this.mapLegend = value != null ? new WeakReference(value) : null;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// <see cref="System.Windows.Controls.Panel.ArrangeOverride"/>
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            UIElementCollection collection = this.Children;

            if (collection.Count > 0)
            {
                // Label sizes come from the first child only, which must be a MapLegendCanvasItem
                // with its template applied.
                MapLegendCanvasItem item = collection[0] as MapLegendCanvasItem;
                double labelWidth = item.MinLabel.DesiredSize.Width;
                double labelHeight = item.MinLabel.DesiredSize.Height;

                if (this.Legend != null)
                {
                    // In Between layout, items start half a label in, so the first min label
                    // centred on the leading edge is not cut off at the origin.
                    double startShift = this.Legend.LabelLayout == LabelLayoutMode.Between ? (this.Legend.Orientation == Orientation.Horizontal ? labelWidth : labelHeight) / 2 : 0;

                    for (int i = 0; i < collection.Count; i++)
                    {
                        MapLegendCanvasItem currentItem = collection[i] as MapLegendCanvasItem;
                        // The legend must be given to the item before it is arranged, because the
                        // item's own arrange pass reads Legend without a null check.
                        currentItem.Legend = this.Legend;

                        ArrangeItem(startShift, i, currentItem);
                    }
                }
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// <see cref="System.Windows.Controls.Panel.MeasureOverride"/>
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            UIElementCollection collection = this.Children;

            for (int i = 0; i < collection.Count; i++)
            {
                // Invalidating first makes each child measure again even when availableSize is
                // unchanged, so its desired size is recomputed on every pass.
                collection[i].InvalidateMeasure();
                collection[i].Measure(availableSize);
            }

            return base.MeasureOverride(availableSize);
        }

        #endregion

        #region Auxiliary Members

        void ArrangeItem(double startShift, int index, MapLegendCanvasItem item)
        {
            Rect rect = new Rect();

            if (this.Legend != null)
            {
                // Example, horizontal with MarkerWidth 40, MarkerSpacing 10 and startShift 15:
                // item 2 is placed at x = 15 + 2 * 50 = 115, with width 40 and the item's desired
                // height.
                double x = this.Legend.Orientation == Orientation.Horizontal ? startShift + index * (item.MarkerWidth + this.Legend.MarkerSpacing) : 0;
                double y = this.Legend.Orientation == Orientation.Horizontal ? 0 : startShift + index * (item.MarkerHeight + this.Legend.MarkerSpacing);
                double width = this.Legend.Orientation == Orientation.Horizontal ? item.MarkerWidth : item.DesiredSize.Width;
                double height = this.Legend.Orientation == Orientation.Horizontal ? item.DesiredSize.Height : item.MarkerHeight;
                rect = new Rect(x, y, width, height);
            }

            item.Arrange(rect);
        }

        #endregion
    }
}
