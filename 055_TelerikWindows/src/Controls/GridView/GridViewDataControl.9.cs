using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView.Utilities;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Control that uses items to build a table out of columns and rows.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        internal bool RaiseColumnWidthChanging(GridViewColumn column, GridViewLength originalLength, double widthChange)
        {
            // The width change is converted to a GridViewLength for the event arguments. The
            // return value is the handlers' Cancel flag, so true tells the caller to discard the
            // resize.
            ColumnWidthChangingEventArgs args = new ColumnWidthChangingEventArgs(ColumnWidthChangingEvent, column, originalLength, (GridViewLength)widthChange);
            this.RaiseEvent(args);
            return args.Cancel;
        }

        void OnInternalScrollContentPresenterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The viewport change is forwarded only when the content presenter does not scroll its
            // content itself, meaning pixel scrolling is in use.
            if (this.internalScrollContentPresenter != null && !this.internalScrollContentPresenter.CanContentScroll)
            {
                this.OnViewportSizeChanged(e.PreviousSize, e.NewSize);
            }

            // The header, new and footer rows clear their cached desired size and remeasure, so
            // they take the new width rather than keep the size measured for the old one.
            Size emptySize = new Size();
            if (this.HeaderRow != null)
            {
                this.HeaderRow.DesiredSizeInternal = emptySize;
                this.HeaderRow.InvalidateMeasure();
            }

            if (this.NewRow != null)
            {
                this.NewRow.DesiredSizeInternal = emptySize;
                this.NewRow.InvalidateMeasure();
            }

            if (this.FooterRow != null)
            {
                this.FooterRow.DesiredSizeInternal = emptySize;
                this.FooterRow.InvalidateMeasure();
            }
        }

        internal GridViewColumn GetPreviousVisibleColumnFromDisplayIndex(int displayIndex)
        {
            // Scans left from the position just before displayIndex and skips hidden columns. It
            // returns null when no visible column lies to the left, including when displayIndex is
            // 0.
            for (int i = displayIndex - 1; i >= 0; i--)
            {
                GridViewColumn column = this.ColumnFromDisplayIndex(i);
                if (column != null && column.IsVisible)
                {
                    return column;
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the column placed at the specified display index.
        /// </summary>
        /// <param name="displayIndex">The display index.</param>
        /// <returns>
        /// The column placed at the specified display index.
        /// </returns>
        public GridViewColumn ColumnFromDisplayIndex(int displayIndex)
        {
            // Valid indexes run from 0 to Columns.Count - 1. Anything else throws instead of
            // returning null.
            if (displayIndex < 0 || displayIndex >= this.Columns.Count)
            {
                throw new ArgumentOutOfRangeException("displayIndex", "DataGrid_DisplayIndexOutOfRange");
            }

            return this.InternalColumns.ColumnFromDisplayIndex(displayIndex);
        }

        /// <summary>
        /// Occurs when a column's display index has changed.
        /// </summary>
        public event EventHandler<GridViewColumnEventArgs> ColumnDisplayIndexChanged;

        /// <summary>
        /// Raises the <see cref="E:ColumnDisplayIndexChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="GridViewColumnEventArgs"/> instance containing the event data.</param>
        protected internal virtual void OnColumnDisplayIndexChanged(GridViewColumnEventArgs e)
        {
            if (this.ColumnDisplayIndexChanged != null)
            {
                this.ColumnDisplayIndexChanged(this, e);
            }

            if (this.HeaderRow != null)
            {
                // Merged headers span adjacent columns, so they are rebuilt whenever the display
                // order changes.
                this.HeaderRow.RefreshMergedHeaders();
            }
        }

        /// <summary>
        /// Internal Implementation detail to expose display index list to internal assemblies.
        /// </summary>
        internal List<int> DisplayIndexMap
        {
            get
            {
                return this.InternalColumns.DisplayIndexes;
            }
        }

        /// <summary>
        /// Validates the new display index - internal for our use.
        /// </summary>
        /// <param name="column">The column.</param>
        /// <param name="displayIndex">The display index.</param>
        internal void ValidateDisplayIndex(GridViewColumn column, int displayIndex)
        {
            this.InternalColumns.CheckDisplayIndex(column, displayIndex);
        }

        /// <summary>
        /// Provides the column index from from display index.
        /// </summary>
        /// <param name="displayIndex">The display index.</param>
        /// <returns>
        /// Related column index.
        /// </returns>
        internal int ColumnIndexFromDisplayIndex(int displayIndex)
        {
            // Indexes outside the map give -1 rather than throwing, which lets callers test for a
            // missing column.
            if (displayIndex >= 0 && displayIndex < this.DisplayIndexMap.Count)
            {
                return this.DisplayIndexMap[displayIndex];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// Gets the <see cref="GridViewHeaderCell"/> realized for the <see cref="GridViewColumn"/> placed at the specified visual position index.
        /// </summary>
        /// <param name="displayIndex">Visual position index of the requested column.</param>
        /// <returns>The <see cref="GridViewHeaderCell"/> realized with the specified visual position or null if it could not be found.</returns>
        internal GridViewHeaderCell HeaderCellFromDisplayIndex(int displayIndex)
        {
            int columnIndex = this.ColumnIndexFromDisplayIndex(displayIndex);

            if (columnIndex != -1 && this.HeaderRow != null && this.HeaderRow.CellsPresenter != null && this.HeaderRow.CellsPresenter.ItemContainerGenerator != null)
            {
                // The header container is looked up by the column's collection index, not by its
                // display index, because header cells are generated in collection order.
                return (GridViewHeaderCell)this.HeaderRow.CellsPresenter.ItemContainerGenerator.ContainerFromIndex(columnIndex);
            }

            return null;
        }

        /// <summary>
        /// Gets a collection of GridViewColumn objects that represents
        /// all the columns in a GridView.
        /// </summary>
        public GridViewColumnCollection Columns
        {
            get
            {
                return this.InternalColumns;
            }
        }

        /// <summary>
        /// Gets the column groups of the data control.
        /// </summary>
        public ObservableCollection<GridViewColumnGroup> ColumnGroups { get; private set; }

        internal GridViewColumnCollectionInternal InternalColumns { get; private set; }

        private static void OnNotifyColumnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.ColumnHeaders);
        }

        /// <summary>
        /// Gets or sets column's width. If set will override the width applied to the Columns.
        /// </summary>
        public GridViewLength ColumnWidth
        {
            get { return (GridViewLength)this.GetValue(ColumnWidthProperty); }
            set { this.SetValue(ColumnWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimum width applied per default to all columns. If set will override the minimum width of the scroll host.
        /// </summary>
        public double MinColumnWidth
        {
            get { return (double)this.GetValue(MinColumnWidthProperty); }
            set { this.SetValue(MinColumnWidthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the maximum width applied per default to all columns. If set will override the maximum width of the scroll host.
        /// </summary>
        public double MaxColumnWidth
        {
            get { return (double)this.GetValue(MaxColumnWidthProperty); }
            set { this.SetValue(MaxColumnWidthProperty, value); }
        }

        private static void OnColumnSizeConstraintChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.Columns);
        }

        private static bool ValidateMinColumnWidth(object v)
        {
            var minWidth = (double)v;
            // Zero is allowed. Negative values, NaN and positive infinity are rejected.
            return !(minWidth < 0) && !DoubleUtil.IsNaN(minWidth) && !double.IsPositiveInfinity(minWidth);
        }

        private static bool ValidateMaxColumnWidth(object v)
        {
            var maxWidth = (double)v;
            // Unlike the minimum, positive infinity is allowed here, so the default can leave
            // columns without an upper bound.
            return !(maxWidth < 0) && !DoubleUtil.IsNaN(maxWidth);
        }

        private void OnColumnsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the collection can change the average width, so the cached value is
            // discarded before anything else runs.
            this.InternalColumns.InvalidateAverageColumnWidth();
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    this.UpdateGridViewDataControlReference(e.NewItems, false);
                    UpdateColumnSizeConstraints(e.NewItems);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    this.UpdateGridViewDataControlReference(e.OldItems, true);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    this.UpdateGridViewDataControlReference(e.OldItems, true);
                    this.UpdateGridViewDataControlReference(e.NewItems, false);
                    UpdateColumnSizeConstraints(e.NewItems);
                    break;
            }

            // The frozen count is coerced again only after display indexes exist. Adding or
            // removing columns can change the upper bound it is checked against, and coercing any
            // earlier would run without an index map.
            if (this.InternalColumns.DisplayIndexesCreated)
            {
                this.CoerceValue(FrozenColumnCountProperty);
            }

            // Layout is invalidated only when a visible column was added, removed or replaced, or
            // the collection was reset. Changes limited to hidden columns leave widths untouched.
            bool layoutUpdateRequired = HasVisibleColumns(e.OldItems);
            layoutUpdateRequired |= HasVisibleColumns(e.NewItems);
            layoutUpdateRequired |= e.Action == NotifyCollectionChangedAction.Reset;

            if (layoutUpdateRequired)
            {
                this.InternalColumns.InvalidateColumn(true);
            }

            // Rows are updated only after the columns have been invalidated, so header, new,
            // footer and data rows rebuild their cells against the current column state.
            this.UpdateColumnsOnRows(e);

            if (layoutUpdateRequired && IsMove(e))
            {
                this.InternalColumns.InvalidateColumnWidthsCalculation();
            }

            if (this.HeaderRow != null)
            {
                this.HeaderRow.RefreshMergedHeaders();
            }
        }

        private static bool IsMove(NotifyCollectionChangedEventArgs e)
        {
            return !(e.Action == NotifyCollectionChangedAction.Move);
        }

        internal void UpdateGridViewDataControlReference(IList list, bool clear)
        {
            for (int i = 0, count = list.Count; i < count; i++)
            {
                GridViewColumn column = (GridViewColumn)list[i];
                if (clear)
                {
                    // The reference is cleared only when this control is the owner, so removal
                    // never detaches a column that has already been moved to another grid. If the
                    // removed column is current, CurrentColumn is reset so it does not point at a
                    // column outside the grid.
                    if (column.DataControl == this)
                    {
                        if (column.Equals(this.CurrentColumn))
                        {
                            this.CurrentColumn = null;
                        }
                        column.DataControl = null;
                    }
                }
                else
                {
                    // A column can belong to one grid only. Adding it here first removes it from
                    // its previous owner's Columns, which raises that grid's own change handling.
                    if (column.DataControl != null && column.DataControl != this)
                    {
                        column.DataControl.Columns.Remove(column);
                    }

                    column.DataControl = this;
                }
            }
        }

        private static void UpdateColumnSizeConstraints(IList list)
        {
            for (int i = 0, count = list.Count; i < count; i++)
            {
                GridViewColumn column = (GridViewColumn)list[i];
                column.UpdateProperties();
            }
        }

        private static bool HasVisibleColumns(IList columns)
        {
            if (columns != null && columns.Count > 0)
            {
                foreach (GridViewColumn column in columns)
                {
                    if (column.IsVisible)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private void UpdateColumnsOnRows(NotifyCollectionChangedEventArgs e)
        {
            // Update all settings on Rows and Cells
            if (this.HeaderRow != null)
            {
                this.HeaderRow.OnColumnsChanged(this.InternalColumns, e);
            }

            if (this.NewRow != null)
            {
                this.NewRow.OnColumnsChanged(this.InternalColumns, e);
            }

            if (this.FooterRow != null)
            {
                this.FooterRow.OnColumnsChanged(this.InternalColumns, e);
            }

            foreach (GridViewRowItem row in this.rowTrackingRoot)
            {
                row.OnColumnsChanged(this.InternalColumns, e);
            }
        }

        /// <summary>
        /// Gets or sets the value that indicates whether the cells and rows will be in Selected state while the GridViewDataControl is not focused.
        /// </summary>
        public bool EnableLostFocusSelectedState
        {
            get { return (bool)this.GetValue(EnableLostFocusSelectedStateProperty); }
            set { this.SetValue(EnableLostFocusSelectedStateProperty, value); }
        }

        private static void OnEnableLostFocusSelectedStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var gridView = d as GridViewDataControl;
            if (gridView != null)
            {
                gridView.ChangeVisualStatesOffAllSelectedRows();
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether row virtualization is enabled. 
        /// When <c>True</c> only the visible rows are created which dramatically increases performance.
        /// </summary>
        public bool EnableRowVirtualization
        {
            get { return (bool)this.GetValue(EnableRowVirtualizationProperty); }
            set { this.SetValue(EnableRowVirtualizationProperty, value); }
        }

        private static void OnEnableRowVirtualizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl owner = (GridViewDataControl)d;
            bool value = (bool)e.NewValue;

            //// Set the attached property to inherit the value that comes from grid
            GridViewVirtualizingPanel.SetIsVirtualizing(d, value);
            owner.CoerceValue(GridViewVirtualizingPanel.IsVirtualizingProperty);
            owner.InvalidateGroupRows(value);

            owner.InvalidateInternalParts(false);
        }

        private void InvalidateGroupRows(bool value)
        {
            if (this.IsGrouping && this.ItemsHost != null)
            {
                foreach (UIElement item in this.ItemsHost.Children)
                {
                    GridViewVirtualizingPanel.SetIsVirtualizing(item, value);
                }
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether column virtualization is enabled. 
        /// When <c>True</c> only the visible columns are created which dramatically increases performance.
        /// </summary>
        public bool EnableColumnVirtualization
        {
            get { return (bool)this.GetValue(EnableColumnVirtualizationProperty); }
            set { this.SetValue(EnableColumnVirtualizationProperty, value); }
        }

        private static void OnEnableColumnVirtualizationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.CellsPresenter | UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter);
        }

        /// <summary>
        /// Gets the effective horizontal offset of the columns measured
        /// from the left edge of the client area.
        /// </summary>
        public double CellsPanelHorizontalOffset
        {
            get { return (double)this.GetValue(CellsPanelHorizontalOffsetProperty); }
            private set { this.SetValue(CellsPanelHorizontalOffsetPropertyKey, value); }
        }

        /// <summary>
        /// Gets the value indicating whether the <see cref="CellsPanelHorizontalOffsetProperty"/> value generation is currently in progress.
        /// </summary>
        private bool CellsPanelHorizontalOffsetComputationPending
        {
            get;
            set;
        }

        internal void QueueInvalidateCellsPanelHorizontalOffset()
        {
            if (this.CellsPanelHorizontalOffsetComputationPending == false)
            {
                // Posting at Loaded priority lets the current layout pass finish, so the offset is
                // read from cells that have already been arranged. The flag is set right after
                // queuing; until the callback clears it, further calls queue nothing, so many
                // invalidations within one layout pass cost one recomputation.
                this.Dispatcher.BeginInvoke((DispatcherOperationCallback)this.InvalidateCellsPanelHorizontalOffset, DispatcherPriority.Loaded, new object[] { this });
                this.CellsPanelHorizontalOffsetComputationPending = true;
            }
        }

        private object InvalidateCellsPanelHorizontalOffset(object args)
        {
            // Returns without work if the flag was already cleared, so a queued callback never
            // recomputes an offset nobody asked for.
            if (this.CellsPanelHorizontalOffsetComputationPending == false)
            {
                return null;
            }

            IProvideGridViewColumn firstCellOrColumnHeader = this.GetAnyCellOrColumnHeader();

            if (firstCellOrColumnHeader != null)
            {
                // The offset comes from wherever the first header cell, or else the first data
                // cell, sits in its cells panel. Columns start there, and
                // GetViewportWidthForColumns subtracts it from the viewport width.
                this.CellsPanelHorizontalOffset = GridViewPropertyUpdater.GetParentCellsPanelHorizontalOffset(firstCellOrColumnHeader);

                if (this.HeaderRow != null && this.HeaderRow.CommonHeaderPresenter != null)
                {
                    this.HeaderRow.CommonHeaderPresenter.RealizeHeaders();
                }
            }

            // The flag is cleared even when no cell or header exists yet. Otherwise the next
            // QueueInvalidateCellsPanelHorizontalOffset would queue nothing and the offset would
            // never be computed once rows appear.
            this.CellsPanelHorizontalOffsetComputationPending = false;

            return null;
        }

        internal IProvideGridViewColumn GetAnyCellOrColumnHeader()
        {
            // Prefers the first header cell. Otherwise it uses the first cell of the first tracked
            // row, and returns null when neither is realized.
            if (this.HeaderRow != null && this.HeaderRow.Cells.Count > 0)
            {
                return this.HeaderRow.Cells.First();
            }

            if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
            {
                var row = this.rowTrackingRoot.First();
                if (row.Cells.Count > 0)
                {
                    return row.Cells.First();
                }
            }

            return null;
        }

        internal double GetViewportWidthForColumns()
        {
            if (this.InternalScrollHost == null)
            {
                return 0;
            }

            var width = 0.0;
            width = this.InternalScrollHost.ViewportWidth;

            // Width left for columns once the leading offset is taken out. For example, a 500
            // viewport with a 24 offset leaves 476. It returns 0 while there is no scroll host.
            return width - this.CellsPanelHorizontalOffset;
        }

        internal double InitialViewportWidth { get; private set; }

        /// <summary>
        /// Measures the child elements of the control in anticipation of arranging them during the arrange pass.
        /// </summary>
        /// <param name="availableSize">The available size that this element can give to child elements. Indicates an upper limit that child elements should not exceed.</param>
        /// <returns>
        /// The size that the control determines it needs during layout.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // A finite height means rows are virtualized inside a bounded viewport, so column
            // widths are recalculated on every measure to fit the rows that are currently
            // realized.
            if (this.EnableRowVirtualization && !double.IsInfinity(availableSize.Height))
            {
                this.InternalColumns.InvalidateColumnWidthsCalculation();
            }

            // When this control is hosted inside an outer GridViewDataControl, the measure data it
            // inherits is shifted right by the outer control's cells-panel offset, so nested rows
            // virtualize against the part of the viewport that holds columns. For example, with an
            // offset of 24 a viewport starting at 0 now starts at 24. When the outer control has
            // its own scroll host, the measure data is dropped.
            var measodeData = this.FindMeasureData();
            var radGrid = this.ParentOfType<GridViewDataControl>();
            if (measodeData != null && radGrid != null)
            {
                if (radGrid.InternalScrollHost == null)
                {
                    var bottom = new Point(measodeData.Viewport.Width - radGrid.CellsPanelHorizontalOffset, measodeData.Viewport.Bottom);
                    measodeData = new MeasureData(measodeData.AvailableSize, new Rect(new Point(measodeData.Viewport.Left + radGrid.CellsPanelHorizontalOffset, measodeData.Viewport.Top), bottom));
                }
                else
                {
                    measodeData = null;
                }
            }

            GridViewVirtualizingPanel.SetMeasureData(this, measodeData);
            // The measured width is kept as InitialViewportWidth before the base measure, so code
            // that runs during that measure reads this pass's value.
            this.InitialViewportWidth = availableSize.Width;
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Gets or sets the value indicating the count of columns that will be frozen on the left of the 
        /// grid view. Default value is zero.
        /// </summary>
        public int FrozenColumnCount
        {
            get { return (int)this.GetValue(FrozenColumnCountProperty); }
            set { this.SetValue(FrozenColumnCountProperty, value); }
        }

        private static void OnFrozenColumnCountPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.CellsPresenter | UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter);
        }

        private static bool ValidateFrozenColumnCount(object value)
        {
            var v = (int)value;

            // Negative counts are rejected. Zero means no frozen columns.
            return v >= 0;
        }

        /// <summary>
        /// Gets the horizontal offset of the non frozen columns panel if available.
        /// </summary>
        public double NonFrozenColumnsViewportHorizontalOffset
        {
            get { return (double)this.GetValue(NonFrozenColumnsViewportHorizontalOffsetProperty); }
            internal set { this.SetValue(NonFrozenColumnsViewportHorizontalOffsetPropertyKey, value); }
        }

        internal double CellsPanelActualWidth
        {
            get
            {
                return (double)GetValue(CellsPanelActualWidthProperty);
            }
            set
            {
                this.SetValue(CellsPanelActualWidthProperty, value);
            }
        }

        private static void CellsPanelActualWidthChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var oldWidth = (double)e.OldValue;
            var newWidth = (double)e.NewValue;
            // Tiny floating-point differences are ignored, so the header presenter updates only on
            // a real change in width.
            if (!DoubleUtil.AreClose(oldWidth, newWidth))
            {
                ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.ColumnHeadersPresenter);
            }
        }

        internal Style CellStyle
        {
            get { return (Style)this.GetValue(CellStyleProperty); }
            set { this.SetValue(CellStyleProperty, value); }
        }

        internal Style ColumnHeaderStyle
        {
            get { return (Style)this.GetValue(ColumnHeaderStyleProperty); }
            set { this.SetValue(ColumnHeaderStyleProperty, value); }
        }

        internal Style RowHeaderStyle
        {
            get { return (Style)this.GetValue(RowHeaderStyleProperty); }
            set { this.SetValue(RowHeaderStyleProperty, value); }
        }

        internal DataTemplate RowHeaderTemplate
        {
            get { return (DataTemplate)this.GetValue(RowHeaderTemplateProperty); }
            set { this.SetValue(RowHeaderTemplateProperty, value); }
        }

        internal DataTemplateSelector RowHeaderTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(RowHeaderTemplateSelectorProperty); }
            set { this.SetValue(RowHeaderTemplateSelectorProperty, value); }
        }

        private static void OnNotifyColumnAndCellPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.Cells | UpdateTarget.Columns);
        }

        private static void OnNotifyColumnAndColumnHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.Columns | UpdateTarget.ColumnHeaders);
        }

        private static void OnNotifyRowAndRowHeaderPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.RowHeaders | UpdateTarget.Rows);
        }

        internal void NotifyPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            this.NotifyPropertyChanged(d, string.Empty, e, target);
        }

        internal void NotifyPropertyChanged(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            // The change goes only to the targets named in the flags: rows, including new, group
            // and footer rows, then the column collection, then the header row. One property
            // change can reach all three.
            if (GridViewPropertyUpdater.ShouldUpdateRowSubtree(target))
            {
                if (this.NewRow != null)
                {
                    this.NewRow.NotifyPropertyChanged(d, propertyName, e, target);
                }

                // Rows can sit in both the live and the recycled tracking sets. Union and Distinct
                // make each row receive a change exactly once, and recycled rows stay current for
                // when they are reused.
                foreach (GridViewRowItem row in this.rowTrackingRoot.Union(this.recycledTracikingRoot).Distinct())
                {
                    row.NotifyPropertyChanged(d, propertyName, e, target);
                }

                if (this.IsGrouping)
                {
                    this.NotifyChildGroupRows(d, propertyName, e, target);
                }

                if (this.FooterRow != null)
                {
                    this.FooterRow.NotifyPropertyChanged(d, propertyName, e, target);
                }
            }

            if (GridViewPropertyUpdater.ShouldUpdateColumnCollection(target) || GridViewPropertyUpdater.ShouldUpdateColumns(target))
            {
                this.InternalColumns.NotifyPropertyChanged(d, propertyName, e, target);
            }

            if (GridViewPropertyUpdater.ShouldUpdateColumnHeadersPresenter(target) || GridViewPropertyUpdater.ShouldUpdateColumnHeaders(target))
            {
                if (this.HeaderRow != null)
                {
                    this.HeaderRow.NotifyPropertyChanged(d, propertyName, e, target);
                }
            }
        }

        private void NotifyChildGroupRows(DependencyObject d, string propertyName, DependencyPropertyChangedEventArgs e, UpdateTarget target)
        {
            this.LayoutStrategy.NotifyChildGroupRows(d, propertyName, e, target);
        }

        private static void OnIsScrollingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private static void HasHierarchyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            GridViewDataControl owner = (GridViewDataControl)sender;
            owner.OnHasHierarchyChanged(args);
        }

        internal virtual void OnHasHierarchyChanged(DependencyPropertyChangedEventArgs args)
        {
            // Rows are notified first. The header, footer and new rows are not in the row tracking
            // set, so they get the HasHierarchy value directly and keep their layout in step with
            // the data rows.
            this.NotifyPropertyChanged(this, args, UpdateTarget.Rows);
            if (this.HeaderRow != null)
            {
                this.HeaderRow.HasHierarchy = this.HasHierarchy;
            }

            if (this.FooterRow != null)
            {
                this.FooterRow.HasHierarchy = this.HasHierarchy;
            }

            if (this.NewRow != null)
            {
                this.NewRow.HasHierarchy = this.HasHierarchy;
            }
        }

        /// <summary>        
        /// Gets whether the GridViewDataControl displays child <see cref="GridViewHierarchyLevel"/> collection.
        /// </summary> 
        public bool HasHierarchy
        {
            get { return (bool)this.GetValue(HasHierarchyProperty); }
            internal set { this.SetValue(HasHierarchyPropertyKey, value); }
        }

        /// <summary>
        /// Gets or sets whether the ScrollViewer of the control scrolls content.
        /// </summary>
        public bool IsScrolling
        {
            get { return (bool)this.GetValue(IsScrollingProperty); }
            set { this.SetValue(IsScrollingProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether the control will refresh internal data after each scroll.
        /// </summary>
        public ScrollUpdateMode ScrollMode
        {
            get { return (ScrollUpdateMode)this.GetValue(ScrollModeProperty); }
            set { this.SetValue(ScrollModeProperty, value); }
        }

        /// <summary>
        /// Occurs when a bound data source raises the DataError event.
        /// </summary>
        public event EventHandler<DataErrorEventArgs> DataError
        {
            add
            {
                this.AddHandler(DataErrorEvent, value);
            }
            remove
            {
                this.RemoveHandler(DataErrorEvent, value);
            }
        }

        internal FrameworkElement FrozenColumnsPreview
        {
            get
            {
                // The preview part is looked up once and cached. It stays null if the template has
                // no part with that name, in which case the lookup runs again on the next access.
                if (this.frozenColumnsPreview == null)
                {
                    this.frozenColumnsPreview = this.GetPreviewIndicator();
                }

                return this.frozenColumnsPreview;
            }
        }

        private FrameworkElement GetPreviewIndicator()
        {
            return this.GetTemplateChild("PART_FrozenColumnsPreview") as FrameworkElement;
        }

        internal virtual GridViewScrollViewer ItemsScrollViewer { get; set; }

        /// <summary>
        /// Gets or sets the height that is used when the ScrollMode is set to Deferred.
        /// </summary>
        public double VisibleRowsHeight
        {
            get { return (double)this.GetValue(VisibleRowsHeightProperty); }
            set { this.SetValue(VisibleRowsHeightProperty, value); }
        }

        /// <summary>
        /// Gets or sets the background of the group panel.
        /// </summary>
        public Brush GroupPanelBackground
        {
            get { return (Brush)this.GetValue(GroupPanelBackgroundProperty); }
            set { this.SetValue(GroupPanelBackgroundProperty, value); }
        }

        /// <summary>
        /// Gets or sets the foreground of the group panel caption.
        /// </summary>
        public Brush GroupPanelForeground
        {
            get { return (Brush)this.GetValue(GroupPanelForegroundProperty); }
            set { this.SetValue(GroupPanelForegroundProperty, value); }
        }

        internal double VisibleColumnsWidth
        {
            get
            {
                // Sum of ActualWidth over the visible columns only. Hidden columns count as zero.
                return this.Columns.OfType<GridViewColumn>().Where(c => c.IsVisible).Sum(c => c.ActualWidth);
            }
        }

        internal DragDropController DragDropController
        {
            get
            {
                // The controller is created on first access, so grids that never drag do not build
                // one.
                this.EnsureDragDropController();
                return this.dragDropController;
            }
        }

        private void EnsureDragDropController()
        {
            if (this.dragDropController == null)
            {
                this.dragDropController = new DragDropController(this);
            }
        }

        internal GridViewHeaderRow HeaderRow { get; private set; }

        internal GridViewFooterRow FooterRow { get; private set; }

        internal GridViewNewRow NewRow { get; private set; }

        internal GridViewBoundColumnBase GetSortColumn(SortDescription sortDescription)
        {
            foreach (GridViewColumn column in this.Columns)
            {
                var boundColumn = column as GridViewBoundColumnBase;
                // Matching is by data member name. The first bound column with that name wins, and
                // null is returned when no column matches.
                if (boundColumn != null && boundColumn.GetDataMemberName() == sortDescription.PropertyName)
                {
                    return boundColumn;
                }
            }

            return null;
        }

        internal void PreviewColumnsReorderingRequested(object sender, CancelRoutedEventArgs e)
        {
            ColumnReorderingEventArgs args = (ColumnReorderingEventArgs)e;

            // The move goes from the column's current display index to the requested one. Nothing
            // happens when the grid has no columns or the index is unchanged. The frozen count is
            // adjusted afterwards so the frozen block keeps its columns across the move.
            int oldIndex = args.Column.DisplayIndex;
            int newIndex = args.NewDisplayIndex;

            if (this.Columns.Count == 0)
            {
                return;
            }

            if (oldIndex != newIndex)
            {
                GridViewColumn column = this.InternalColumns.ColumnFromDisplayIndex(oldIndex);
                if (column != null)
                {
                    column.DisplayIndex = newIndex;
                }

                this.InvalidateInternalRowsArrange();
                this.UpdateFrozenColumnsCount(oldIndex, newIndex);
            }

            // Handled is set even when nothing moved, so the request does not travel further up
            // the tree.
            e.Handled = true;
        }

        internal void ColumnsReorderingRequested(object sender, RadRoutedEventArgs e)
        {
            // The reordering event is raised first. Handlers can cancel it, and the columns are
            // reordered only when it is not cancelled. The routed event is marked handled either
            // way.
            ColumnReorderingEventArgs args = this.RaiseColumnReorderingEvent((ColumnReorderingEventArgs)e);

            if (!args.Cancel)
            {
                this.ReorderColumns(args.Column.DisplayIndex, args.NewDisplayIndex);
            }

            e.Handled = true;
        }
    }
}
