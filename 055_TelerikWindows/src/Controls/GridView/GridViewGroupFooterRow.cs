/*
 * Renders the footer shown beneath each group of the grid, using GridViewGroupFooterCell cells and
 * a GridViewGroupFooterIndentCell for indentation. As a virtualized container, it is filled by
 * IVirtualizedContainer.Prepare, which records the group, makes it the DataContext and sets the
 * group's AggregateResults as the row's Item before handing the row to the grid's generator host.
 * OnItemChanged forwards that item to the cells presenter. A private HorizontalOffset property
 * bound to the grid's scroll offset invalidates arrange of the row and its cells panel on every
 * change. Row styles come from the grid's group footer style or selector, and cell styles from the
 * column's style or selector.
 */
using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the footer for each group in <see cref="GridViewDataControl"/>
    /// </summary>
    [TemplatePart(Name = "PART_DataCellsPresenter", Type = typeof(DataCellsPresenter))]
    [TemplatePart(Name = "PART_IndicatorPresenter", Type = typeof(System.Windows.Controls.Border))]
    public class GridViewGroupFooterRow : GridViewRowItem, IVirtualizedContainer
    {
        /// <summary>
        /// Receives the grid's HorizontalScrollOffset through the binding made in OnApplyTemplate.
        /// Its value is not read in this class; the change callback is what makes scrolling re-run
        /// layout.
        /// </summary>
        private static readonly DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register("HorizontalOffset", typeof(double), typeof(GridViewGroupFooterRow), new FrameworkPropertyMetadata(0.0, new PropertyChangedCallback(GridViewGroupFooterRow.OnHorizontalOffsetChanged)));

        private double expanderIndent;

        static void OnHorizontalOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewGroupFooterRow item = d as GridViewGroupFooterRow;
            if (item != null)
            {
                // ArrangeOverride here keeps the child at X 0, so besides the row, the cells panel
                // inside the cells presenter is also re-arranged when both exist.
                item.InvalidateArrange();
                DataCellsPresenter cellsHost = item.CellsPresenter;
                if (cellsHost != null && cellsHost.GridViewCellsPanel != null)
                {
                    cellsHost.GridViewCellsPanel.InvalidateArrange();
                }
            }
        }

        /// <summary>Gets the parent group row.</summary>
        [Obsolete("This property is obsolete.")]
        public GridViewGroupRow ParentGroupRow
        {
            get
            {
                return this.ParentOfType<GridViewGroupRow>();
            }
        }

        /// <summary>
        /// Gets the <see cref="Telerik.Windows.Data.IGroup"/> that this Footer represents.
        /// </summary>
        public IGroup Group
        {
            get
            {
                // An enclosing GridViewGroupRow supplies the group when there is one. Otherwise
                // the group recorded by IVirtualizedContainer.Prepare is returned, which is null
                // before the first Prepare.
                GridViewGroupRow parentGroupRow = this.ParentOfType<GridViewGroupRow>();
                if (parentGroupRow != null)
                {
                    return parentGroupRow.Group;
                }
                return this.group;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewGroupFooterRow"/> class.
        /// </summary>
        public GridViewGroupFooterRow()
        {
            // The row is not a keyboard tab stop, so Tab navigation does not stop on it.
            this.IsTabStop = false;
        }

        static GridViewGroupFooterRow()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewGroupFooterRow), new FrameworkPropertyMetadata(typeof(GridViewGroupFooterRow)));
        }

        /// <summary>
        /// <see cref="M:System.Windows.FrameworkElement.OnInitialized(System.EventArgs)" />
        /// </summary>
        /// <param name="e"><see cref="T:System.Windows.RoutedEventArgs" /> that contains event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Telerik.Windows.Controls.StyleManager.SetDefaultStyleKey(this, typeof(GridViewGroupFooterRow));
        }

        /// <summary>
        /// When implemented in a derived class, returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to return 
        /// in the call to <see cref="M:System.Windows.UIElement.OnCreateAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// The class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewGroupFooterRowAutomationPeer(this);
        }

        /// <summary>
        /// Creates cell for the current row
        /// </summary>
        /// <returns>Desired cell for this row</returns>
        internal override GridViewCellBase CreateItem()
        {
            return new GridViewGroupFooterCell() { ParentRow = this };
        }

        /// <summary>Creates indent cell</summary>
        /// <returns>Desired indent cell</returns>
        public override ContentControl CreateIndentItem()
        {
            return new GridViewGroupFooterIndentCell();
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
            if (this.GridViewDataControl != null)
            {
                Binding rowIndicatorBinding = new Binding("RowIndicatorVisibility");
                rowIndicatorBinding.Source = this.GridViewDataControl;
                this.SetBinding(RowIndicatorVisibilityProperty, rowIndicatorBinding);
                Binding horizontalOffsetBinding = new Binding("HorizontalScrollOffset");
                horizontalOffsetBinding.Source = this.GridViewDataControl;
                this.SetBinding(GridViewGroupFooterRow.HorizontalOffsetProperty, horizontalOffsetBinding);
            }
            // Also called from IVirtualizedContainer.Prepare. Whichever call sets a Style first
            // decides it, since ApplyCustomStyle returns early once Style is non-null.
            this.ApplyCustomStyle();
        }

        void ApplyCustomStyle()
        {
            // An existing Style is never replaced here.
            if (this.Style != null)
            {
                return;
            }
            if (this.GridViewDataControl != null)
            {
                // The grid's fixed GroupFooterRowStyle takes precedence over
                // GroupFooterRowStyleSelector. The selector is given the Group, and a null result
                // leaves Style unset, so a later call can try again.
                if (this.GridViewDataControl.GroupFooterRowStyle != null)
                {
                    this.Style = this.GridViewDataControl.GroupFooterRowStyle;
                    return;
                }
                if (this.GridViewDataControl.GroupFooterRowStyleSelector != null)
                {
                    this.Style = this.GridViewDataControl.GroupFooterRowStyleSelector.SelectStyle(this.Group, this);
                }
            }
        }

        /// <summary>
        /// Arranges the child element across the width of the cells panel and clips the row to its final size.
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
                GridViewDataControl control = this.GridViewDataControl;
                if (control != null)
                {
                    // Unlike GridViewFooterRow, the child is not shifted by the horizontal scroll
                    // offset here.
                    rect.X = 0;
                    MeasureData measureData = GridViewVirtualizingPanel.GetMeasureData(control);
                    if (measureData != null && measureData.HasViewport)
                    {
                        rect.X = 0;
                    }
                    // Example: final width 500, CellsPanelActualWidth 800 and
                    // CellsPanelHorizontalOffset 30 give a child width of 830; the clip below then
                    // shows only the first 500.
                    rect.Width = Math.Max(finalSize.Width, control.CellsPanelActualWidth + control.CellsPanelHorizontalOffset);
                }
                child.Arrange(rect);
            }
            this.Clip = new RectangleGeometry() { Rect = new Rect(0, 0, finalSize.Width, finalSize.Height) };
            return finalSize;
        }

        /// <summary>
        /// Measures the row with unlimited width and limits the resulting width to the available width.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size of the row.</returns>
        protected override Size MeasureOverride(System.Windows.Size availableSize)
        {
            Size result;
            Size measureConstraint = availableSize;
            // Cells are measured at unlimited width, then the reported width is capped: available
            // 500 and measured 830 return 500.
            measureConstraint.Width = System.Double.PositiveInfinity;
            result = base.MeasureOverride(measureConstraint);
            result.Width = Math.Min(availableSize.Width, result.Width);
            return result;
        }

        internal override void PrepareCell(GridViewCellBase cellbase, Telerik.Windows.Controls.GridViewColumn column)
        {
            base.PrepareCell(cellbase, column);
            GridViewGroupFooterCell cell = cellbase as GridViewGroupFooterCell;
            if (cell != null && column != null)
            {
                // The order of precedence is the column's GroupFooterCellStyle, then the column's
                // selector called with this row's DataContext (the group after Prepare), then the
                // theme inherited from this row.
                Style cellStyle = column.GroupFooterCellStyle;
                if (cellStyle == null && column.GroupFooterCellStyleSelector != null)
                {
                    cellStyle = column.GroupFooterCellStyleSelector.SelectStyle(this.DataContext, cell);
                }
                if (cellStyle != null)
                {
                    cell.Style = cellStyle;
                }
                else
                {
                    Telerik.Windows.Controls.StyleManager.SetThemeFromParent(cell, this);
                }
            }
            // The column background is copied only when it is set, is not the column default
            // brush, and differs from the cell's current background.
            if (cell.Background != cell.Column.Background && cell.Column.Background != null && cell.Column.Background != Telerik.Windows.Controls.GridViewColumn.DefaultBackgroundBrush)
            {
                cell.Background = cell.Column.Background;
            }
        }

        /// <summary>
        /// Called when the Item property has been changed.
        /// </summary>
        /// <param name="oldItem">The old value.</param>
        /// <param name="newItem">The new value.</param>
        protected override void OnItemChanged(object oldItem, object newItem)
        {
            // The cells presenter is given the new item, such as the group's AggregateResults set
            // by Prepare, before the base handler runs.
            if (this.CellsPresenter != null)
            {
                this.CellsPresenter.Item = newItem;
            }
            base.OnItemChanged(oldItem, newItem);
        }

        /// <summary>
        /// Group recorded by the last IVirtualizedContainer.Prepare. The Group property uses it
        /// only when no GridViewGroupRow encloses this row.
        /// </summary>
        private IGroup group;

        internal void AlignToExpanderRows(double indent)
        {
            // Stores the indent and sets only the left margin of PART_DataCellsPresenter, keeping
            // the other sides. Nothing is applied when the template part is absent.
            this.expanderIndent = indent;
            FrameworkElement dataCellsPresenter = this.GetChildByName("PART_DataCellsPresenter");
            if (dataCellsPresenter == null)
            {
                return;
            }
            dataCellsPresenter.Margin = new Thickness(this.expanderIndent, dataCellsPresenter.Margin.Top, dataCellsPresenter.Margin.Right, dataCellsPresenter.Margin.Bottom);
        }

        void IVirtualizedContainer.Prepare(object item, GridViewDataControl parentGrid)
        {
            // The item must be a GroupRowItem; any other type throws InvalidCastException at this
            // cast.
            GroupRowItem dataContext = (GroupRowItem)item;
            // The grid and group are set before ApplyCustomStyle because its selector receives
            // Group, which reads the group field when no group row encloses this row. The
            // generator host is called last, once the row is fully filled.
            this.GridViewDataControl = parentGrid;
            this.group = dataContext.Group;
            this.DataContext = this.group;
            // The row's Item is the group's aggregate results, while the group itself becomes the
            // DataContext.
            this.Item = dataContext.Group.AggregateResults;
            // Hierarchy display follows the parent grid's setting each time the container is
            // prepared.
            this.HasHierarchy = parentGrid.HasHierarchy;
            this.ApplyCustomStyle();
            ((IGeneratorHost)parentGrid).PrepareItemContainer(this, item);
        }

        /// <summary>
        /// The container is released with its current Item, the aggregate results set by Prepare.
        /// </summary>
        void IVirtualizedContainer.Clear(GridViewDataControl parentGrid)
        {
            ((IGeneratorHost)parentGrid).ClearContainerForItem(this, this.Item);
        }

        object IVirtualizedContainer.Item
        {
            get { return this.Item; }
        }

        System.Windows.UIElement IVirtualizedContainer.Container
        {
            get { return this; }
        }

        Type IVirtualizedContainer.ContainerType
        {
            // Reports the runtime type, so a subclass is reported as itself rather than as
            // GridViewGroupFooterRow.
            get { return this.GetType(); }
        }

        private Point arrangeLocation;

        /// <summary>
        /// Plain storage: nothing in this class reads or writes the location apart from these
        /// accessors.
        /// </summary>
        Point IVirtualizedContainer.ArrangeLocation
        {
            get
            {
                return this.arrangeLocation;
            }
            set
            {
                this.arrangeLocation = value;
            }
        }

        bool IVirtualizedContainer.ShouldNotRecycle
        {
            // False, so this row never asks to be exempt from recycling.
            get { return false; }
        }

        bool IVirtualizedContainer.ShouldPrepare
        {
            get;
            set;
        }
    }
}
