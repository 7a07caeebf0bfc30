/*
 * Renders the grid's bottom summary row, whose cells are GridViewFooterCell instances filled from
 * each column's Footer content and FooterCellStyle. When the template is applied, the row binds a
 * private HorizontalOffset property and the row indicator visibility to the owning
 * GridViewDataControl. Each offset change invalidates arrange, and ArrangeOverride then shifts the
 * single visual child left by the grid's scroll offset and clips it to the row, so the footer
 * follows horizontal scrolling. Styling comes from the grid's FooterRowStyle or else the grid's
 * theme, and it is applied again whenever the owning grid changes.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the row that appears below the last row in <see cref="GridViewDataControl"/>
    /// </summary>
    [TemplatePart(Name = "PART_DataCellsPresenter", Type = typeof(DataCellsPresenter))]
    [TemplatePart(Name = "PART_IndicatorPresenter", Type = typeof(System.Windows.Controls.Border))]
    public class GridViewFooterRow : GridViewRowItem
    {
        /// <summary>
        /// Private property that exists only to receive the grid's HorizontalScrollOffset through
        /// the binding made in OnApplyTemplate. Its change callback is how scrolling reaches this
        /// row's layout.
        /// </summary>
        private static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(GridViewFooterRow), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(OnHorizontalOffsetChanged)));

        private double expanderIndent;

        static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewFooterRow item = d as GridViewFooterRow;
            if (item != null)
            {
                // Only arrange is invalidated, not measure: scrolling changes where
                // ArrangeOverride places the child, not the row's desired size.
                item.InvalidateArrange();
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewFooterRow"/> class.
        /// </summary>
        public GridViewFooterRow()
        {
            // The row is not a keyboard tab stop, so Tab navigation does not stop on the footer
            // itself.
            this.IsTabStop = false;
        }

        static GridViewFooterRow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewFooterRow), new FrameworkPropertyMetadata(typeof(GridViewFooterRow)));
        }

        /// <summary>
        /// <see cref="M:System.Windows.FrameworkElement.OnInitialized(System.EventArgs)" />
        /// </summary>
        /// <param name="e"><see cref="T:System.Windows.RoutedEventArgs" /> that contains event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Registers the default style key with StyleManager as well as through the
            // DefaultStyleKey metadata set in the static constructor.
            Telerik.Windows.Controls.StyleManager.SetDefaultStyleKey(this, typeof(GridViewFooterRow));
        }

        /// <summary>
        /// Creates cell for the current row
        /// </summary>
        /// <returns>Desired cell for this row</returns>
        internal override GridViewCellBase CreateItem()
        {
            return new GridViewFooterCell() { ParentRow = this };
        }

        internal override void OnGridViewDataControlChanged(GridViewDataControl oldDataControl, GridViewDataControl newDataControl)
        {
            base.OnGridViewDataControlChanged(oldDataControl, newDataControl);
            // Style and theme depend on the owning grid, so ApplyStyle recomputes them each time
            // the row is attached to a different grid.
            this.ApplyStyle();
        }

        /// <summary>
        /// <see cref="M:System.Windows.UIElement.OnCreateAutomationPeer"/>
        /// </summary>
        /// <returns>The automation peer for the current row.</returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.GridViewFooterRowAutomationPeer(this);
        }

        /// <summary>
        /// Gets a value whether the current row can be selected
        /// </summary>
        /// <returns>Always false</returns>
        protected internal override bool IsSelectable()
        {
            return false;
        }

        /// <summary>
        /// <see cref="M:System.Windows.FrameworkElement.ApplyTemplate"/>
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Without an owning grid no bindings are made, so the offset stays at its default of 0
            // and the indicator visibility is not synchronized.
            if (this.GridViewDataControl != null)
            {
                Binding rowIndicatorBinding = new Binding("RowIndicatorVisibility");
                rowIndicatorBinding.Source = this.GridViewDataControl;
                this.SetBinding(GridViewFooterRow.RowIndicatorVisibilityProperty, rowIndicatorBinding);
                Binding horizontalOffsetBinding = new Binding("HorizontalScrollOffset");
                horizontalOffsetBinding.Source = this.GridViewDataControl;
                this.SetBinding(GridViewFooterRow.HorizontalOffsetProperty, horizontalOffsetBinding);
            }
        }

        /// <summary>
        /// Arranges the child element shifted by the horizontal scroll offset, stretched to the cells panel or scroll extent, and clips the row to its final size.
        /// </summary>
        /// <param name="finalSize">The final size of the row.</param>
        /// <returns>The size actually used.</returns>
        protected override System.Windows.Size ArrangeOverride(System.Windows.Size finalSize)
        {
            // Only the first visual child, normally the template root, is arranged; with no
            // children only the clip is updated.
            UIElement child = VisualTreeHelper.GetChildrenCount(this) > 0 ? VisualTreeHelper.GetChild(this, 0) as UIElement : null;
            if (child != null)
            {
                Rect rect = new Rect(finalSize);
                if (this.GridViewDataControl != null)
                {
                    // Example: with HorizontalScrollOffset 120, final width 500,
                    // CellsPanelActualWidth 800 and CellsPanelHorizontalOffset 30, the child is
                    // arranged at X -120 with width max(500, 830) = 830, and it is widened further
                    // if the scroll host's extent is larger.
                    rect.X = -this.GridViewDataControl.HorizontalScrollOffset;
                    rect.Width = Math.Max(finalSize.Width, this.GridViewDataControl.CellsPanelActualWidth + this.GridViewDataControl.CellsPanelHorizontalOffset);
                    if (this.GridViewDataControl != null && this.GridViewDataControl.InternalScrollHost != null)
                    {
                        rect.Width = Math.Max(rect.Width, this.GridViewDataControl.InternalScrollHost.ExtentWidth);
                    }
                }
                child.Arrange(rect);
            }
            // The clip stops the part of the child that lies left of 0 or past the final width
            // from drawing outside the row; in the example above only the span from 0 to 500 is
            // visible.
            this.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, finalSize.Width, finalSize.Height) };
            return finalSize;
        }
        /// <summary>
        /// Holds the unclamped size from the last measure pass, before MeasureOverride narrows or
        /// widens the width.
        /// </summary>
        internal System.Windows.Size DesiredSizeInternal { get; set; }

        internal override void UpdateHasHierarchy()
        {
            // For a RadTreeListView owner the base hierarchy update is skipped, and HasHierarchy
            // keeps its current value.
            if (!(this.GridViewDataControl is RadTreeListView))
            {
                base.UpdateHasHierarchy();
            }
        }

        /// <summary>
        /// Measures the row with unlimited width; the resulting width follows the scroll extent when the grid has no items and the available width otherwise.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size of the row.</returns>
        protected override Size MeasureOverride(System.Windows.Size availableSize)
        {
            Size result;
            Size measureConstraint = availableSize;
            // Measuring with infinite width lets the cells report their full width regardless of
            // the viewport.
            measureConstraint.Width = System.Double.PositiveInfinity;

            this.DesiredSizeInternal = result = base.MeasureOverride(measureConstraint);
            // When the grid has no items and has a scroll host, the width is raised to at least
            // the scroll extent width. Otherwise it is capped to the available width: available
            // 500 and measured 830 gives 500, while ArrangeOverride still lays the child out at
            // full width.
            if (this.GridViewDataControl != null && this.GridViewDataControl.Items.IsEmpty && this.GridViewDataControl.InternalScrollHost != null)
            {
                result.Width = Math.Max(result.Width, this.GridViewDataControl.InternalScrollHost.ExtentWidth);
            }
            else
            {
                result.Width = Math.Min(availableSize.Width, result.Width);
            }
            return result;
        }

        internal void ApplyStyle()
        {
            // Does nothing without an owning grid. A grid-level FooterRowStyle takes precedence;
            // otherwise any local Style and theme are cleared and the grid's theme is copied so
            // the row matches it.
            if (this.GridViewDataControl != null)
            {
                if (this.GridViewDataControl.FooterRowStyle != null)
                {
                    this.Style = this.GridViewDataControl.FooterRowStyle;
                    return;
                }
                this.ClearValue(FrameworkElement.StyleProperty);
                this.ClearValue(StyleManager.ThemeProperty);
                Telerik.Windows.Controls.StyleManager.SetTheme(this, StyleManager.GetTheme(this.GridViewDataControl));
            }
        }

        internal override void PrepareCell(GridViewCellBase cellBase, Telerik.Windows.Controls.GridViewColumn column)
        {
            base.PrepareCell(cellBase, column);
            GridViewFooterCell cell = cellBase as GridViewFooterCell;

            // Footer-specific preparation runs only for footer cells that have a column. The style
            // is set first, then content and background, and text properties are prepared last.
            if (cell != null && column != null)
            {
                this.PrepareFooterCellStyle(column, cell);
                PrepareCellProperties(cell, column);
                cell.PrepareCellTextProperties();
            }
        }

        private void PrepareFooterCellStyle(Telerik.Windows.Controls.GridViewColumn column, GridViewFooterCell cell)
        {
            // A column's FooterCellStyle wins; without one, the cell takes the theme of this row.
            Style cellStyle = column.FooterCellStyle;
            if (cellStyle != null)
            {
                cell.Style = cellStyle;
                return;
            }
            Telerik.Windows.Controls.StyleManager.SetThemeFromParent(cell, this);
        }

        internal override void ClearCell(GridViewCellBase cellBase, Telerik.Windows.Controls.GridViewColumn column)
        {
            base.ClearCell(cellBase, column);
            // Undoes the local values PrepareCell may have set (background, content, style), so
            // the cell keeps nothing from its previous column.
            cellBase.ClearValue(Control.BackgroundProperty);
            cellBase.ClearValue(ContentControl.ContentProperty);
            cellBase.ClearValue(FrameworkElement.StyleProperty);
        }

        internal override void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            base.NotifyPropertyChanged(d, propertyName, e, target);
            // Property changes are forwarded to every cell only when the update target includes
            // cells.
            if (GridViewPropertyUpdater.ShouldUpdateCells(target))
            {
                foreach (GridViewCellBase cell in this.Cells)
                {
                    cell.NotifyPropertyChanged(d, propertyName, e, target);
                }
            }
        }

        private static void PrepareCellProperties(GridViewFooterCell cell, Telerik.Windows.Controls.GridViewColumn column)
        {
            if (column.Footer != null)
            {
                // A WPF element can be the content of only one ContentControl at a time. If the
                // column's Footer element already sits inside another footer cell, that cell's
                // content is cleared before the element is assigned here.
                DependencyObject contentAsDependencyObject = column.Footer as DependencyObject;
                if (contentAsDependencyObject != null)
                {
                    GridViewFooterCell footerCell = contentAsDependencyObject.ParentOfType<GridViewFooterCell>();
                    if (footerCell != null)
                    {
                        //"detach" content if it's already in the visual tree
                        footerCell.Content = null;
                        footerCell = null;
                    }
                }
                cell.Content = column.Footer;
            }
            // The column background is copied only when it is set, is not the column default
            // brush, and differs from the cell's current background.
            if (cell.Background != cell.Column.Background && cell.Column.Background != null && cell.Column.Background != Telerik.Windows.Controls.GridViewColumn.DefaultBackgroundBrush)
            {
                cell.Background = cell.Column.Background;
            }
        }

        internal void AlignToExpanderRows(double indent)
        {
            // The indent is stored even when the template part is missing. Only the left margin of
            // the cells presenter changes and the other sides are kept: indent 24 on margin
            // (0,2,0,2) gives (24,2,0,2).
            this.expanderIndent = indent;
            FrameworkElement dataCellsPresenter = this.GetChildByName("PART_DataCellsPresenter");
            if (dataCellsPresenter == null)
            {
                return;
            }
            dataCellsPresenter.Margin = new Thickness(this.expanderIndent, dataCellsPresenter.Margin.Top, dataCellsPresenter.Margin.Right, dataCellsPresenter.Margin.Bottom);
        }
    }
}
