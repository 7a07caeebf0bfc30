/*
 * Provides the shared row behaviour for the grid: it ties a row to its owning GridViewDataControl,
 * wires the template parts, mirrors the grid's grid-line settings and forwards cell, column and
 * property notifications. The owner is attached in PrepareRow and detached in ClearRow, so a row
 * can be reused for another item or another grid. OnApplyTemplate looks up the cells presenter,
 * the frozen-columns splitter, the indicator and the indent presenter, and it rebinds them each
 * time the template is applied. NotifyPropertyChanged routes changes from the grid to the row's
 * own properties and then to the cells presenter. Callbacks registered through ILayoutObserver run
 * on every measure and arrange pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView.Helpers;
using System.Windows.Input;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Base class for all row items in the grid.
    /// </summary>
    [TemplatePart(Name = "PART_DataCellsPresenter", Type = typeof(DataCellsPresenter))]
    public abstract class GridViewRowItem : RadRowItem, IHorizontallyScrollable, ILayoutObserver
    {
        /// <summary>
        /// OnParentGridPropertyChanged compares the two brush names with the propertyName passed to
        /// NotifyPropertyChanged, so these strings must match the names the grid reports for its
        /// properties.
        /// </summary>
        internal const string HorizontalGridLinesBrushPropertyName = "HorizontalGridLinesBrush";
        internal const string HorizontalGridLinesWidthPropertyName = "HorizontalGridLinesWidth";
        internal const string VerticalGridLinesBrushPropertyName = "VerticalGridLinesBrush";
        internal const string VerticalGridLinesWidthPropertyName = "VerticalGridLinesWidth";

        /// <summary>
        /// This is a read-only property: only code holding the key can set it, through the internal
        /// HasHierarchy setter. Its change callback forwards to the virtual OnHasHierarchyChanged
        /// so derived rows can react.
        /// </summary>
        private static readonly DependencyPropertyKey HasHierarchyPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("HasHierarchy", typeof(bool), typeof(GridViewRowItem), new PropertyMetadata(BooleanBoxes.FalseBox, OnHasHierarchyChanged));
        /// <summary>
        /// Identifies the <see cref="HasHierarchy"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HasHierarchyProperty = HasHierarchyPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="IndentLevel"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IndentLevelProperty =
            DependencyProperty.Register("IndentLevel",
            typeof(int), typeof(GridViewRowItem), new PropertyMetadata(0));

        /// <summary>
        /// Identifies the <see cref="CellLoadedEvent"/> routed event.
        /// </summary>
        public static readonly RoutedEvent CellLoadedEvent = EventManager.RegisterRoutedEvent("CellLoaded", RoutingStrategy.Direct, typeof(EventHandler<CellEventArgs>), typeof(GridViewRowItem));

        /// <summary>
        /// Identifies the <see cref="CellUnloadedEvent"/> routed event.
        /// </summary>
        public static readonly RoutedEvent CellUnloadedEvent = EventManager.RegisterRoutedEvent("CellUnloaded", RoutingStrategy.Direct, typeof(EventHandler<CellEventArgs>), typeof(GridViewRowItem));

        /// <summary>
        /// Holds the owner. The public setter calls OnGridViewDataControlChanged, but ClearRow
        /// writes this field directly, so detaching a row does not run that hook.
        /// </summary>
        private GridViewDataControl parentGrid;
        /// <summary>
        /// Cached result of the template lookup done in OnApplyTemplate. GetChildPresenter, by
        /// contrast, performs a fresh lookup each time it is called.
        /// </summary>
        private DataCellsPresenter cellsPresenter;
        private FrozenColumnsSplitter frozenSplitter;
        private FrameworkElement indicatorPresenter;
        private FrameworkElement indentPresenter;
        /// <summary>
        /// Created lazily by the Cells getter. OnApplyTemplate empties it when a previous presenter
        /// is replaced.
        /// </summary>
        private IList<GridViewCellBase> cellsInternal;
        private bool isCleared;

        /// <summary>
        /// The brushes default to transparent and the widths default to 1.
        /// UpdateHorizontalGridLinesWidth and UpdateVerticalGridLinesWidth restore the default
        /// width with ClearValue when lines are shown, and they set the width to 0 when lines are
        /// hidden.
        /// </summary>
        private static readonly DependencyPropertyKey HorizontalGridLinesBrushPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "HorizontalGridLinesBrush",
            typeof(Brush),
            typeof(GridViewRowItem),
            new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent));

        private static readonly DependencyPropertyKey HorizontalGridLinesWidthPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "HorizontalGridLinesWidth",
            typeof(double),
            typeof(GridViewRowItem),
            new PropertyMetadata(1d));

        private static readonly DependencyPropertyKey VerticalGridLinesBrushPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "VerticalGridLinesBrush",
            typeof(Brush),
            typeof(GridViewRowItem),
            new PropertyMetadata(Telerik.Windows.Media.Brushes.Transparent));

        private static readonly DependencyPropertyKey VerticalGridLinesWidthPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "VerticalGridLinesWidth",
            typeof(double),
            typeof(GridViewRowItem),
            new PropertyMetadata(1d));

        /// <summary>
        /// Identifies the <see cref="HorizontalGridLinesBrushProperty" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLinesBrushProperty = HorizontalGridLinesBrushPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="HorizontalGridLinesWidthProperty" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalGridLinesWidthProperty = HorizontalGridLinesWidthPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="VerticalGridLinesBrushProperty" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalGridLinesBrushProperty = VerticalGridLinesBrushPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the <see cref="VerticalGridLinesWidthProperty" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty VerticalGridLinesWidthProperty = VerticalGridLinesWidthPropertyKey.DependencyProperty;

        /// <summary>
        /// Gets a value indicating whether this item has hierarchy.
        /// </summary>
        /// <value>Indicates whether this item has hierarchy.</value>
        public bool HasHierarchy
        {
            get
            {
                return (bool)this.GetValue(HasHierarchyProperty);
            }

            internal set
            {
                this.SetValue(HasHierarchyPropertyKey, value);
            }
        }

        /// <summary>
        /// PrepareRow sets this back to true each time the row is prepared for an item.
        /// </summary>
        private bool shouldRaiseLoaded = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewRowItem"/> class.
        /// </summary>
        protected GridViewRowItem()
        {
            // The scroller is created in the constructor, so HorizontalOffset and
            // SetHorizontalScrollOffset can use it without a null check.
            this.HorizontalScroller = new HorizontalScroller(this);
        }

        internal bool ShouldRaiseLoaded
        {
            get { return this.shouldRaiseLoaded; }
            set { this.shouldRaiseLoaded = value; }
        }

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement" />.
        /// </summary>
        /// <param name="availableSize">The available size that parent elements can give to child elements.</param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // When the parent measures the row with zero available height, the grid's RowHeight is
            // used instead, unless it is NaN. For example, an available height of 0 with a
            // RowHeight of 24 measures the content against 24. A NaN RowHeight leaves the height
            // at 0.
            if (DoubleUtil.AreClose(availableSize.Height, 0) && this.GridViewDataControl != null)
            {
                double rowHeight = this.GridViewDataControl.RowHeight;
                if (!Double.IsNaN(rowHeight))
                {
                    availableSize.Height = rowHeight;
                }
            }

            var desiredSize = base.MeasureOverride(availableSize);

            if (this.GridViewDataControl != null)
            {
                // This runs on every measure pass that has an owner, not only on the first one. It
                // comes after the base measure, so handlers see a row whose children have already
                // been measured.
                this.GridViewDataControl.RaiseRowLoaded(this);
            }

            // Measure subscribers run after the base measure and after RowLoaded has been raised.
            Notify(this.MeasureTokens);
            return desiredSize;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Arrange subscribers run before the base arrange, which is the opposite order from
            // the measure pass.
            Notify(this.ArrangeTokens);

            return base.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // When the template is reapplied, the old presenter is unlinked from this row and the
            // cell list is emptied, because those cells belonged to the old template.
            if (this.CellsPresenter != null)
            {
                this.CellsPresenter.RadRowItem = null;
                this.Cells.Clear();
            }

            this.CellsPresenter = this.GetTemplateChild(PartDataCellsPresenterName) as DataCellsPresenter;
            if (this.CellsPresenter != null)
            {
                this.CellsPresenter.RadRowItem = this;
                if (this.GridViewDataControl != null)
                {
                    // Column virtualization on the cells presenter follows the grid's
                    // EnableColumnVirtualization setting.
                    GridViewVirtualizingPanel.SetIsVirtualizing(this.CellsPresenter, this.GridViewDataControl.EnableColumnVirtualization);
                }
            }

            if (this.frozenSplitter != null)
            {
                // Back-references on the previous splitter are cleared before the new template
                // part replaces it.
                this.frozenSplitter.ParentGrid = null;
                this.frozenSplitter.ParentRow = null;
            }

            this.frozenSplitter = this.GetTemplateChild("PART_FrozenColumnsSplitter") as FrozenColumnsSplitter;
            if (this.frozenSplitter != null)
            {
                this.frozenSplitter.ParentGrid = this.GridViewDataControl;
                this.frozenSplitter.ParentRow = this;
            }

            this.indicatorPresenter = this.GetTemplateChild("PART_IndicatorPresenter") as FrameworkElement;
            if (this.indicatorPresenter != null)
            {
                // ClearRow removes this handler. OnApplyTemplate subscribes the new indicator part
                // each time it runs.
                this.indicatorPresenter.MouseLeftButtonDown += this.OnIndicatorPresenterMouseLeftButtonDown;
            }

            this.indentPresenter = this.GetTemplateChild("PART_IndentPresenter") as FrameworkElement;

            GridViewDataControl gridViewDataControl = this.GridViewDataControl;
            if (gridViewDataControl != null)
            {
                // RowIndicatorVisibility is bound to the grid, so it keeps following the grid's
                // value after this call.
                GridViewPropertyUpdater.UpdateProperty(this, GridViewVirtualizingPanel.IsVirtualizingProperty);

                var bindingVisibility = new Binding("RowIndicatorVisibility") { Source = gridViewDataControl };
                this.SetBinding(RowIndicatorVisibilityProperty, bindingVisibility);

                // For tree list views, HasHierarchy is not copied from the grid here. It is still
                // copied when the grid's HasHierarchy changes, through UpdateHasHierarchy.
                if (!(gridViewDataControl is RadTreeListView))
                {
                    this.HasHierarchy = gridViewDataControl.HasHierarchy;
                }
            }

            // Grid lines are refreshed last, after the owner is known. UpdateGridLines does
            // nothing when the row has no grid.
            this.UpdateGridLines();
        }

        private void OnIndicatorPresenterMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A click on the row indicator commits the pending edit, but only when this row is the
            // one the grid is currently editing.
            if (object.Equals(this, this.GridViewDataControl.RowInEditMode))
            {
                this.GridViewDataControl.CommitEdit();
            }
        }

        internal void UpdateGridLines()
        {
            if (this.GridViewDataControl == null)
            {
                return;
            }

            // Brushes are copied from the grid as they are. Widths are derived from the flags in
            // the grid's GridLinesVisibility.
            this.HorizontalGridLinesBrush = this.GridViewDataControl.HorizontalGridLinesBrush;
            this.UpdateHorizontalGridLinesWidth();

            this.VerticalGridLinesBrush = this.GridViewDataControl.VerticalGridLinesBrush;
            this.UpdateVerticalGridLinesWidth();
        }

        /// <summary>
        /// Gets the name of the data cells presenter part.
        /// </summary>
        protected virtual string PartDataCellsPresenterName
        {
            get
            {
                return "PART_DataCellsPresenter";
            }
        }

        internal HorizontalScroller HorizontalScroller
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="GridViewDataControl"/> owning this item.
        /// </summary>
        public GridViewDataControl GridViewDataControl
        {
            get
            {
                return this.parentGrid;
            }

            protected internal set
            {
                // Assigning the same grid again does nothing. A real change passes both the old
                // and the new value to OnGridViewDataControlChanged, whose base implementation is
                // empty.
                if (this.parentGrid != value)
                {
                    GridViewDataControl oldValue = this.parentGrid;
                    this.parentGrid = value;

                    this.OnGridViewDataControlChanged(oldValue, this.parentGrid);
                }
            }
        }

        internal virtual void OnGridViewDataControlChanged(GridViewDataControl oldDataControl, GridViewDataControl newDataControl)
        {
        }

        /// <summary>
        /// Gets or sets value determining the indentation level of the row. This property is taken into account when tree-hierarchy is present.
        /// </summary>
        public int IndentLevel
        {
            get { return (int)this.GetValue(IndentLevelProperty); }
            set { this.SetValue(IndentLevelProperty, value); }
        }

        /// <summary>
        /// Gets a list of cells present in the row.
        /// </summary>
        public IList<GridViewCellBase> Cells
        {
            get
            {
                if (this.cellsInternal == null)
                {
                    this.cellsInternal = new List<GridViewCellBase>();
                }

                return this.cellsInternal;
            }
        }

        /// <summary>
        /// Occurs when a cell in the row is loaded.
        /// </summary>
        public event EventHandler<CellEventArgs> CellLoaded
        {
            add
            {
                this.AddHandler(GridViewRowItem.CellLoadedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewRowItem.CellLoadedEvent, value);
            }
        }

        /// <summary>
        /// Called when a cell in the row is loaded.
        /// </summary>
        protected virtual void OnCellLoaded(GridViewCellBase cell)
        {
            // The same args instance is raised first as a direct routed event on the row and then
            // forwarded to the grid. Handlers on both levels therefore share one object.
            var args = new CellEventArgs(cell);
            args.RoutedEvent = GridViewRowItem.CellLoadedEvent;
            
            this.RaiseEvent(args);

            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.RaiseCellLoaded(args);
            }
        }

        /// <summary>
        /// Occurs when a cell in the row is unloaded.
        /// </summary>
        public event EventHandler<CellEventArgs> CellUnloaded
        {
            add
            {
                this.AddHandler(GridViewRowItem.CellUnloadedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewRowItem.CellUnloadedEvent, value);
            }
        }

        /// <summary>
        /// Called when a cell in the row is unloaded.
        /// </summary>
        protected virtual void OnCellUnloaded(GridViewCellBase cell)
        {
            // The unload notification follows the same order as the load notification: the row's
            // routed event is raised first, then the grid's event.
            var args = new CellEventArgs(cell);
            args.RoutedEvent = GridViewRowItem.CellUnloadedEvent;
            this.RaiseEvent(args);

            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.RaiseCellUnloaded(args);
            }
        }

        /// <summary>
        /// By default, preparing a cell only raises CellLoaded. Derived rows override this to do
        /// more.
        /// </summary>
        internal virtual void PrepareCell(GridViewCellBase cellBase, GridViewColumn column)
        {
            this.OnCellLoaded(cellBase);
        }

        /// <summary>
        /// By default, clearing a cell only raises CellUnloaded.
        /// </summary>
        internal virtual void ClearCell(GridViewCellBase cellBase, GridViewColumn column)
        {
            this.OnCellUnloaded(cellBase);
        }

        /// <summary>
        /// Gets a value indicating the horizontal accumulated offset.
        /// </summary>
        public double HorizontalOffset
        {
            get { return this.HorizontalScroller.HorizontalScrollOffset; }
        }

        /// <summary>
        /// The base implementation creates no cell and returns null.
        /// </summary>
        internal virtual GridViewCellBase CreateItem()
        {
            return null;
        }

        /// <summary>
        /// Moves the viewport to the specified location.
        /// </summary>
        public void SetHorizontalScrollOffset(double newHorizontalOffset)
        {
            this.HorizontalScroller.SetHorizontalScrollOffset(newHorizontalOffset);
        }

        /// <summary>
        /// The template is queried directly on each call. The result can differ from CellsPresenter
        /// if the template has not been applied yet.
        /// </summary>
        internal DataCellsPresenter GetChildPresenter()
        {
            return this.GetTemplateChild(PartDataCellsPresenterName) as DataCellsPresenter;
        }

        /// <summary>
        /// The grid first computes the splitter width and the indentation width for this row. The
        /// two values are then summed with ExpanderIndent, and a missing value counts as 0. For
        /// example, a splitter width of 6, no indentation width and an ExpanderIndent of 20 give
        /// 26. The grid's NonColumnElementsWidth is written only when that total differs from its
        /// current value.
        /// </summary>
        internal void SetNonColumnElementsWidth()
        {
            if (this.GridViewDataControl != null)
            {
                this.GridViewDataControl.SetFrozenColumnsSplitterWidth(this);
                this.GridViewDataControl.SetRowIndentationWidth(this);

                double frozenSplitterWidthValue = this.GridViewDataControl.FrozenSplitterWidth.HasValue ? this.GridViewDataControl.FrozenSplitterWidth.Value : 0;
                double rowIndentationWidthValue = this.GridViewDataControl.RowIndentationWidth.HasValue ? this.GridViewDataControl.RowIndentationWidth.Value : 0;
                double totalWidth = frozenSplitterWidthValue + rowIndentationWidthValue + this.GridViewDataControl.ExpanderIndent;

                if (this.GridViewDataControl.NonColumnElementsWidth != totalWidth)
                {
                    this.GridViewDataControl.NonColumnElementsWidth = totalWidth;
                }
            }
        }

        /// <summary>
        /// Called when the item of the row changes; passes the new item to the cells presenter.
        /// </summary>
        /// <param name="oldItem">The old item.</param>
        /// <param name="newItem">The new item.</param>
        protected override void OnItemChanged(object oldItem, object newItem)
        {
            // The new item is handed to the cells presenter, if there is one. Without a presenter
            // the change is not forwarded anywhere.
            var rowPresenter = this.CellsPresenter;
            if (rowPresenter != null)
            {
                rowPresenter.Item = newItem;
            }
        }

        internal DataCellsPresenter CellsPresenter
        {
            get
            {
                return this.cellsPresenter;
            }

            private set
            {
                this.cellsPresenter = value;
            }
        }

        internal virtual void PrepareRow(object item, GridViewDataControl owningDataGrid)
        {
            this.IsCleared = false;

            // This comparison must come before the owner is assigned on the next line. If the
            // order were reversed, the result would always be false and the presenter would never
            // be synchronised.
            bool shouldUpdateProperties = this.GridViewDataControl != owningDataGrid;

            this.GridViewDataControl = owningDataGrid;

            this.ShouldRaiseLoaded = true;

            // The item is not assigned when the row is its own item, or when the item is
            // unchanged, so preparing a row again with the same item does not trigger
            // OnItemChanged.
            if (this != item && this.Item != item)
            {
                this.Item = item;
            }

            // Presenter properties are re-synchronised only when the row moves to a different
            // grid, including the first time an owner is assigned.
            if (shouldUpdateProperties)
            {
                this.SyncProperties();
            }
        }

        private void SyncProperties()
        {
            var rowPresenter = this.CellsPresenter;
            if (rowPresenter != null)
            {
                rowPresenter.SyncProperties();
            }
        }

        internal bool IsCleared
        {
            get
            {
                return this.isCleared;
            }

            set
            {
                if (this.isCleared != value)
                {
                    this.isCleared = value;
                }
            }
        }

        internal virtual void ClearRow(GridViewDataControl owningDataGrid)
        {
            // The field is cleared directly, without going through the property setter, so
            // OnGridViewDataControlChanged is not called when the row is detached.
            this.parentGrid = null;
            this.IsCleared = true;

            this.ClearValue(ItemProperty);

            // Content is cleared only for cells whose column has a CellTemplateSelector. All other
            // cells keep their content.
            foreach (var cell in this.Cells)
            {
                if (cell.Column != null && cell.Column.CellTemplateSelector != null)
                {
                    cell.Content = null;
                }
            }

            if (this.indicatorPresenter != null)
            {
                this.indicatorPresenter.MouseLeftButtonDown -= this.OnIndicatorPresenterMouseLeftButtonDown;
            }
        }

        internal void NotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // Passing an empty name means OnParentGridPropertyChanged matches no case. A
            // HasHierarchy change is still detected, because that check uses e.Property.
            this.NotifyPropertyChanged(d, string.Empty, e, target);
        }

        internal virtual void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // Row-level updates apply only when the change comes from the owning grid. The cells
            // presenter, below, receives notifications no matter which object raised them.
            if (GridViewPropertyUpdater.ShouldUpdateRows(target) && d == this.GridViewDataControl)
            {
                this.OnParentGridPropertyChanged(propertyName);

                if (e.Property == GridViewDataControl.HasHierarchyProperty)
                {
                    this.UpdateHasHierarchy();
                }
            }

            // The presenter is notified when the target asks for an update of the presenter, of
            // the cells or of the cell content.
            if (GridViewPropertyUpdater.ShouldUpdateCellsPresenter(target) ||
                GridViewPropertyUpdater.ShouldUpdateCells(target) ||
                GridViewPropertyUpdater.ShouldUpdateCellContent(target))
            {
                DataCellsPresenter presenter = this.CellsPresenter;
                if (presenter != null)
                {
                    presenter.NotifyPropertyChanged(d, propertyName, e, target);
                }
            }
        }

        internal virtual void UpdateHasHierarchy()
        {
            // This method requires an owner. Within the code shown, it is only reached from
            // NotifyPropertyChanged after the source has been matched to GridViewDataControl.
            this.HasHierarchy = this.GridViewDataControl.HasHierarchy;
        }

        private static void OnHasHierarchyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // This static callback forwards to the instance method. The type check skips objects
            // that are not row items.
            GridViewRowItem item = d as GridViewRowItem;
            if (item != null)
            {
                item.OnHasHierarchyChanged();
            }
        }

        /// <summary>
        /// Handles the HasHierarchyChanged event.
        /// </summary>
        protected virtual void OnHasHierarchyChanged()
        {
        }

        private void OnParentGridPropertyChanged(string propertyName)
        {
            // Each brush change copies only its own brush. A change to GridLinesVisibility
            // recomputes both widths, because one flags value controls both directions. Any other
            // name is ignored.
            switch (propertyName)
            {
                case HorizontalGridLinesBrushPropertyName:
                    this.HorizontalGridLinesBrush = this.GridViewDataControl.HorizontalGridLinesBrush;
                    return;
                case VerticalGridLinesBrushPropertyName:
                    this.VerticalGridLinesBrush = this.GridViewDataControl.VerticalGridLinesBrush;
                    return;
                case "GridLinesVisibility":
                    this.UpdateHorizontalGridLinesWidth();
                    this.UpdateVerticalGridLinesWidth();
                    return;
            }
        }

        private void UpdateHorizontalGridLinesWidth()
        {
            // The check tests the Horizontal bit. When it is set, ClearValue restores the default
            // width of 1; otherwise the width becomes 0. For example, a value with only Vertical
            // set gives a horizontal width of 0 and a vertical width of 1.
            bool shouldShowHorizontalLines = (this.GridViewDataControl.GridLinesVisibility & GridLinesVisibility.Horizontal) == GridLinesVisibility.Horizontal;
            if (shouldShowHorizontalLines)
            {
                this.ClearValue(HorizontalGridLinesWidthPropertyKey);
            }
            else
            {
                this.HorizontalGridLinesWidth = 0;
            }
        }

        private void UpdateVerticalGridLinesWidth()
        {
            // This is the vertical counterpart of the check above: when the Vertical bit is set,
            // the default width of 1 is restored, and otherwise the width becomes 0.
            bool shouldShowVerticalLines = (this.GridViewDataControl.GridLinesVisibility & GridLinesVisibility.Vertical) == GridLinesVisibility.Vertical;
            if (shouldShowVerticalLines)
            {
                this.ClearValue(VerticalGridLinesWidthPropertyKey);
            }
            else
            {
                this.VerticalGridLinesWidth = 0;
            }
        }

        /// <summary>
        /// Called when columns in the control change.
        /// </summary>
        protected internal virtual void OnColumnsChanged(ObservableCollection<GridViewColumn> columns, NotifyCollectionChangedEventArgs e)
        {
            // Column changes are passed straight to the cells presenter, which keeps its cells in
            // line with the columns. Without a presenter nothing happens.
            var presenter = this.CellsPresenter;
            if (presenter != null)
            {
                presenter.OnColumnsChanged(columns, e);
            }
        }

        /// <summary>
        /// Returns null when there is no presenter, when the presenter has no cells panel, or when
        /// the index fails the range check. Otherwise the lookup is delegated to the panel.
        /// </summary>
        internal GridViewCellBase TryGetCell(int index)
        {
            DataCellsPresenter presenter = this.CellsPresenter;
            if (presenter != null && presenter.GridViewCellsPanel != null && this.IndexIsWithinBounds(index))
            {
                return presenter.GridViewCellsPanel.CellFromIndex(index);
            }

            return null;
        }

        private bool IndexIsWithinBounds(int index)
        {
            // The upper bound is the grid's column count, or 0 when no grid is attached.
            return MathUtilities.IsInRange(index, 0, this.GridViewDataControl != null ? this.GridViewDataControl.Columns.Count : 0);
        }

        /// <summary>
        /// Gets the horizontal grid lines brush.
        /// </summary>
        public Brush HorizontalGridLinesBrush
        {
            get
            {
                return (Brush)this.GetValue(HorizontalGridLinesBrushProperty);
            }
            private set
            {
                this.SetValue(HorizontalGridLinesBrushPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the horizontal grid lines width.
        /// </summary>
        public double HorizontalGridLinesWidth
        {
            get
            {
                return (double)this.GetValue(HorizontalGridLinesWidthProperty);
            }
            private set
            {
                this.SetValue(HorizontalGridLinesWidthPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the vertical grid lines brush.
        /// </summary>
        public Brush VerticalGridLinesBrush
        {
            get
            {
                return (Brush)this.GetValue(VerticalGridLinesBrushProperty);
            }
            private set
            {
                this.SetValue(VerticalGridLinesBrushPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets the vertical grid lines width.
        /// </summary>
        public double VerticalGridLinesWidth
        {
            get
            {
                return (double)this.GetValue(VerticalGridLinesWidthProperty);
            }
            private set
            {
                this.SetValue(VerticalGridLinesWidthPropertyKey, value);
            }
        }

        /// <summary>
        /// Both subscriber lists are created on first use. MeasureOverride reads MeasureTokens on
        /// every pass, so that list exists after the first measure even if nothing subscribed.
        /// </summary>
        private WeakReferenceList<Action> arrangeTokens;
        private WeakReferenceList<Action> ArrangeTokens
        {
            get
            {
                if (this.arrangeTokens == null)
                {
                    this.arrangeTokens = new WeakReferenceList<Action>();
                }

                return this.arrangeTokens;
            }
        }

        private WeakReferenceList<Action> measureTokens;
        private WeakReferenceList<Action> MeasureTokens
        {
            get
            {
                if (this.measureTokens == null)
                {
                    this.measureTokens = new WeakReferenceList<Action>();
                }

                return this.measureTokens;
            }
        }

        #region ILayoutObserver Members

        /// <summary>
        /// Subscribers are kept for the life of the row. They run after each later measure pass
        /// (or, for arrange, before each arrange pass), not just once.
        /// </summary>
        void ILayoutObserver.SubscribeToMeasure(Action action)
        {
            this.MeasureTokens.Add(action);
        }

        void ILayoutObserver.SubscribeToArrange(Action action)
        {
            this.ArrangeTokens.Add(action);
        }

        #endregion

        /// <summary>
        /// Actions run in list order, and null entries are skipped rather than invoked.
        /// </summary>
        internal static void Notify(IList<Action> tokens)
        {
            foreach (var action in tokens)
            {
                if (action != null)
                {
                    action();
                }
            }
        }

        /// <summary>
        /// This row-level width sums the ActualWidth of whichever of the three template parts
        /// exist. A missing part counts as 0. It is separate from the grid's
        /// NonColumnElementsWidth, which is set in SetNonColumnElementsWidth.
        /// </summary>
        internal double NonColumnElementsWidth
        {
            get
            {
                var width = 0d;

                if (this.frozenSplitter != null)
                {
                    width += this.frozenSplitter.ActualWidth;
                }

                if (this.indicatorPresenter != null)
                {
                    width += this.indicatorPresenter.ActualWidth;
                }

                if (this.indentPresenter != null)
                {
                    width += this.indentPresenter.ActualWidth;
                }

                return width;
            }
        }

        /// <summary>
        /// Called when the mouse is pushed down on the row item.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <param name="tapCount">The tap count.</param>
        internal virtual void OnTapDown(Point position, int tapCount)
        {
        }

        /// <summary>
        /// Called when the mouse is let up on the row item.
        /// </summary>
        /// <param name="position">The position.</param>
        internal virtual void OnTapUp(Point position)
        {
        }
    }
}
