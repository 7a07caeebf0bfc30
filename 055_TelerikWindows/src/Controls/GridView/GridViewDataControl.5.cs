using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Controls.GridView.Selection;
using Telerik.Windows.Controls.Primitives;
using Telerik.Windows.Data;
using Telerik.Windows.Data.Selection;
namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a base class for GridView controls and child tables that are placed in DetailPresenter.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        /// <summary>
        /// Raised after the current cell is changed. The current cell of a <see cref="GridViewDataControl"/> is the cell of the row of the current item,
        /// that is one of the span of the current column or the current column if the current column does not have an associated cell.
        /// </summary>
        /// <values><see cref="EventHandler{RoutedEventArgs}"/>.</values>
        public event EventHandler<GridViewCurrentCellChangedEventArgs> CurrentCellChanged
        {
            add
            {
                this.AddHandler(CurrentCellChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CurrentCellChangedEvent, value);
            }
        }
        /// <summary>
        /// Raised after the row in edit mode is validated. Can be either because the row was successfully validated or because it was canceled or committed.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewRowValidatedEventArgs> RowValidated
        {
            add
            {
                this.AddHandler(RowValidatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowValidatedEvent, value);
            }
        }
        /// <summary>
        /// Raised after the cell in edit mode is validated. Can be either because the cell was successfully validated or because it was canceled or committed.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewCellValidatedEventArgs> CellValidated
        {
            add
            {
                this.AddHandler(CellValidatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CellValidatedEvent, value);
            }
        }
        /// <summary>
        /// The GridView raises the CellValidating event each time the value of a cell is about to change. Handle this event to validate the new cell value before it is set to its cell.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewCellValidatingEventArgs> CellValidating
        {
            add
            {
                this.AddHandler(CellValidatingEvent, value);
            }
            remove
            {
                this.RemoveHandler(CellValidatingEvent, value);
            }
        }
        /// <summary>
        /// Raised when a row has changed and the GridView is about to validate the row values.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewRowValidatingEventArgs> RowValidating
        {
            add
            {
                this.AddHandler(RowValidatingEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowValidatingEvent, value);
            }
        }
        /// <summary>
        /// Raised when the current cell is exiting edit mode.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewCellEditEndedEventArgs> CellEditEnded
        {
            add
            {
                this.AddHandler(CellEditEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(CellEditEndedEvent, value);
            }
        }
        /// <summary>
        /// Raised when the current row is exiting edit mode.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GridViewRowEditEndedEventArgs> RowEditEnded
        {
            add
            {
                this.AddHandler(RowEditEndedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowEditEndedEvent, value);
            }
        }
        /// <summary>
        /// Raised after a row is activated. Active rows are the ones that display indicators to the left of them so that they are clearly visible.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<RowEventArgs> RowActivated
        {
            add
            {
                this.AddHandler(RowActivatedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowActivatedEvent, value);
            }
        }
        /// <summary>
        /// Raised after when a row is collapsed or expanded.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<RowEventArgs> RowIsExpandedChanged
        {
            add
            {
                this.AddHandler(RowIsExpandedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowIsExpandedChangedEvent, value);
            }
        }
        internal void RaiseRowIsExpandedChanged(GridViewRow row)
        {
            RowEventArgs args = new RowEventArgs(RowIsExpandedChangedEvent, this, row);
            this.RaiseEvent(args);
        }
        /// <summary>
        /// Raised before the row is collapsed or expanded.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<RowCancelEventArgs> RowIsExpandedChanging
        {
            add
            {
                this.AddHandler(RowIsExpandedChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(RowIsExpandedChangingEvent, value);
            }
        }
        internal bool RaiseRowIsExpandedChanging(GridViewRow row)
        {
            var args = new RowCancelEventArgs(RowIsExpandedChangingEvent, this, row);
            this.RaiseEvent(args);
            // Returns true when a handler canceled the expand or collapse, so the caller must not
            // change the state.
            return args.Cancel;
        }
        /// <summary>
        /// Raised when the IsExpanded property of a GroupRow changes.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GroupRowEventArgs> GroupRowIsExpandedChanged
        {
            add
            {
                this.AddHandler(GroupRowIsExpandedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GroupRowIsExpandedChangedEvent, value);
            }
        }
        internal void RaiseGroupRowIsExpandedChanged(IGroupRow row)
        {
            GroupRowEventArgs args = new GroupRowEventArgs(GroupRowIsExpandedChangedEvent, this, row);
            this.RaiseEvent(args);
        }
        /// <summary>
        /// Raised when the IsExpanded property of a GroupRow is about to change.
        /// </summary>
        /// <values><see cref="EventHandler{EventArgs}"/>.</values>
        public event EventHandler<GroupRowCancelEventArgs> GroupRowIsExpandedChanging
        {
            add
            {
                this.AddHandler(GroupRowIsExpandedChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GroupRowIsExpandedChangingEvent, value);
            }
        }
        internal bool RaiseGroupRowIsExpandedChanging(IGroupRow row)
        {
            var args = new GroupRowCancelEventArgs(GroupRowIsExpandedChangingEvent, this, row);
            this.RaiseEvent(args);
            // Returns true when a handler canceled the group expansion change.
            return args.Cancel;
        }

        /// <summary>
        /// Gets a collection of group descriptors used to define the logical structure for grouping items in the <see cref="GridView"/> control.
        /// </summary>
        /// <value>The <see cref="GroupDescriptors"/> collection.</value>
        public GroupDescriptorCollection GroupDescriptors
        {
            get
            {
                // Null until the Items collection exists. SortDescriptors behaves the same way.
                return this.Items == null ? null : this.Items.GroupDescriptors;
            }
        }

        /// <summary>
        /// Gets the sort descriptors collection.
        /// </summary>
        /// <value>The sort descriptors.</value>
        public SortDescriptorCollection SortDescriptors
        {
            get
            {
                return this.Items == null ? null : this.Items.SortDescriptors;
            }
        }

        /// <summary>
        /// Defers the refresh of the view.
        /// </summary>
        /// <returns>A disposable DefferedRefreshSession object.</returns>
        public IDisposable DeferRefresh()
        {
            // Returns null when there is no collection view. A using block accepts a null
            // resource, so callers can still wrap it.
            return this.Items.CollectionView != null ? this.Items.DeferRefresh() : null;
        }

        internal void OnDataLoaded(EventArgs e)
        {
            if (this.DataLoaded != null)
            {
                this.DataLoaded(this, e);
            }
        }

        private void PropertyChangedCheckerTimer_Tick(object sender, EventArgs e)
        {
            // Timer tick that flushes property changes collected from data items, so a burst of
            // notifications turns into one refresh per item instead of one per notification.
            if (this.ObjectsPropertiesChanged.Count > 0)
            {
                foreach (object item in this.ObjectsPropertiesChanged.Keys)
                {
                    var row = this.GetRowForItem(item);
                    if (row != null)
                    {
                        if (this.ObjectsPropertiesChanged[item].Where(x => !x.Handled).Count() > 1)
                        {
                            // When more than one unhandled property change is queued for an item,
                            // the row is told about all of them at once and every bound cell
                            // rebuilds its content from the item. The current cell of a row in
                            // edit mode is skipped so the editor the user is typing in is not
                            // replaced.
                            row.ProcessDataItemPropertyChanged(this, item, this.ObjectsPropertiesChanged[item].Where(x => !x.Handled).Select(x => x.PropertyName));
                            foreach (GridViewCellBase cell in row.Cells)
                            {
                                if (this.RowInEditMode != null && this.CurrentCell == cell)
                                {
                                    continue;
                                }

                                var column = cell.Column as GridViewBoundColumnBase;
                                var gridViewCell = cell as GridViewCell;
                                if (column != null && gridViewCell != null)
                                {
                                    gridViewCell.Content = column.CreateCellElement(gridViewCell, item);
                                }
                            }
                        }
                        else
                        {
                            // With a single pending change only that property is forwarded, and it
                            // is marked handled so it is not forwarded again if the same entry is
                            // seen before the clear below.
                            var properties = this.ObjectsPropertiesChanged[item].FirstOrDefault(x => !x.Handled);
                            if (properties != null)
                            {
                                row.ProcessDataItemPropertyChanged(this, row.Item, properties.PropertyName);
                                properties.Handled = true;
                            }
                        }
                    }
                }
                // Every queued change is dropped after one pass, including items whose row is not
                // realized. A row created later reads current values anyway, so nothing is
                // replayed for it.
                this.ObjectsPropertiesChanged.Clear();
            }
        }

        internal void OnRowResizing(RowResizingEventArgs e)
        {
            if (this.RowResizing != null)
            {
                this.RowResizing(this, e);
            }
        }

        internal void OnRowResized(RowResizedEventArgs e)
        {
            if (this.RowResized != null)
            {
                this.RowResized(this, e);
            }
        }

        internal void OnDataLoading(GridViewDataLoadingEventArgs e)
        {
            EventHandler<GridViewDataLoadingEventArgs> eh = this.DataLoading;

            // A child table with no DataLoading handler of its own takes the handler of its parent
            // grid. The handler is also stored on this control, so later loads use it directly
            // without going back to the parent.
            if (this.ParentRow != null && this.ParentRow.GridViewDataControl != null && eh == null &&
                this.ParentRow.GridViewDataControl.DataLoading != null)
            {
                eh = this.DataLoading = this.ParentRow.GridViewDataControl.DataLoading;
            }

            if (eh != null)
            {
                eh(this, e);
            }
        }

        internal void OnElementExporting(GridViewElementExportingEventArgs e)
        {
            if (this.ElementExporting != null)
            {
                this.ElementExporting(this, e);
            }
        }

        internal void OnElementExported(GridViewElementExportedEventArgs e)
        {
            if (this.ElementExported != null)
            {
                this.ElementExported(this, e);
            }
        }

        internal void OnInitializingExcelMLStyles(ExcelMLStylesEventArgs e)
        {
            if (this.InitializingExcelMLStyles != null)
            {
                this.InitializingExcelMLStyles(this, e);
            }
        }

        internal ScrollPositionIndicator ScrollIndicator
        {
            get
            {
                if (this.scrollIndicator == null)
                {
                    // The template part is looked up lazily and cached once found. It stays null
                    // while the template lacks the part, and the lookup is repeated on later
                    // reads.
                    this.scrollIndicator = this.GetTemplateChild("PART_ScrollPositionIndicator") as ScrollPositionIndicator;
                }

                return this.scrollIndicator;
            }
        }

        internal void UpdateScrollIndicator(bool isScrolling, int itemIndex)
        {
            this.LayoutStrategy.UpdateScrollIndicator(isScrolling, itemIndex);
        }   

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.GridView.GridView.DataLoadMode dependency property.
        /// </summary>
        /// <returns>The identifier for the DataLoadMode dependency property.</returns>
        public DataLoadMode DataLoadMode
        {
            get { return (DataLoadMode)this.GetValue(DataLoadModeProperty); }
            set
            {
                this.SetValue(DataLoadModeProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="GridViewDataControl.IsBusy"/> dependency property.
        /// </summary>
        public bool IsBusy
        {
            get { return (bool)this.GetValue(GridViewDataControl.IsBusyProperty); }
            set { this.SetValue(GridViewDataControl.IsBusyProperty, value); }
        }

        /// <summary>
        /// Identifies the HierarchyChildTemplate property.
        /// </summary>
        public DataTemplate HierarchyChildTemplate
        {
            get { return (DataTemplate)this.GetValue(GridViewDataControl.HierarchyChildTemplateProperty); }
            set { this.SetValue(GridViewDataControl.HierarchyChildTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the HierarchyChildTemplateSelector property.
        /// </summary>
        public DataTemplateSelector HierarchyChildTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(GridViewDataControl.HierarchyChildTemplateSelectorProperty); }
            set { this.SetValue(GridViewDataControl.HierarchyChildTemplateSelectorProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserReorderColumns dependency property.
        /// </summary>
        public bool CanUserReorderColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserReorderColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserReorderColumnsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserFreezeColumns dependency property.
        /// </summary>
        public bool CanUserFreezeColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserFreezeColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserFreezeColumnsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserSortColumns dependency property.
        /// </summary>
        public bool CanUserSortColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserSortColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserSortColumnsProperty, value); }
        }

        /// <summary>
        /// Realized containers are thrown away so that they are rebuilt with the new default
        /// expansion state of the groups.
        /// </summary>
        private static void OnAutoExpandGroupsChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            GridViewDataControl gridViewDataControl = obj as GridViewDataControl;
            if (gridViewDataControl != null && gridViewDataControl.VirtualizingPanel != null)
            {
                gridViewDataControl.VirtualizingPanel.DestroyContainers();
            }
        }

        public bool AutoExpandGroups
        {
            get { return (bool)this.GetValue(GridViewDataControl.AutoExpandGroupsProperty); }
            set { this.SetValue(GridViewDataControl.AutoExpandGroupsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserResizeColumns dependency property.
        /// </summary>
        public bool CanUserResizeColumns
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserResizeColumnsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserResizeColumnsProperty, value); }
        }

        /// <summary>
        /// Identifies the CanUserInsertRows dependency property.
        /// </summary>
        public bool CanUserInsertRows
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserInsertRowsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserInsertRowsProperty, value); }
        }        

        private static void OnCanUserDeleteRowsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = (GridViewDataControl)d;
            // Commands such as delete have their CanExecute re-evaluated so that bound UI reflects
            // the new permission.
            gridView.SuggestCommandRequery();
        }

        /// <summary>
        /// Identifies the CanUserDeleteRows dependency property.
        /// </summary>
        public bool CanUserDeleteRows
        {
            get { return (bool)this.GetValue(GridViewDataControl.CanUserDeleteRowsProperty); }
            set { this.SetValue(GridViewDataControl.CanUserDeleteRowsProperty, value); }
        }

        private static void IsBusyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;
            // Switches the visual state to Busy or Idle with transitions.
            if ((bool)e.NewValue)
            {
                GridVisualStates.GoToState(gridView, true, "Busy");
            }
            else
            {
                GridVisualStates.GoToState(gridView, true, "Idle");
            }
        }

        public Brush ColumnBackground
        {
            get { return (Brush)this.GetValue(GridViewDataControl.ColumnBackgroundProperty); }
            set { this.SetValue(GridViewDataControl.ColumnBackgroundProperty, value); }
        }        

        public bool ShowColumnFooters
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowColumnFootersProperty); }
            set { this.SetValue(GridViewDataControl.ShowColumnFootersProperty, value); }
        }

        public bool ShowGroupFooters
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowGroupFootersProperty); }
            set { this.SetValue(GridViewDataControl.ShowGroupFootersProperty, value); }
        }

        public bool ShowColumnHeaders
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowColumnHeadersProperty); }
            set { this.SetValue(GridViewDataControl.ShowColumnHeadersProperty, value); }
        }

        /// <summary>
        /// Identifies the ShowGroupPanel property.
        /// </summary>
        public bool ShowGroupPanel
        {
            get { return (bool)this.GetValue(GridViewDataControl.ShowGroupPanelProperty); }
            set { this.SetValue(GridViewDataControl.ShowGroupPanelProperty, value); }
        }

        internal virtual bool CanUserGroup
        {
            get { return this.ShowGroupPanel; }
        }

        internal bool IsInEditMode
        {
            get
            {
                var cell = this.CurrentCell;

                // The current cell counts as editing only when it belongs to the row in edit mode
                // and both refer to the same data item. This matters because a realized row
                // container can be reused for a different item.
                if ((cell != null) && (cell.ParentRow != null) && ((cell.ParentRow)).Equals(this.RowInEditMode) && (cell != null))
                {
                    // A cell without its own DataContext falls back to its row's item for the
                    // comparison.
                    if (object.Equals(cell.DataContext ?? cell.ParentRow.Item, this.RowInEditMode.DataContext))
                    {
                        return this.RowInEditMode.IsInEditMode;
                    }
                }
                return false;
            }
        }

        internal void InvalidateScrollHost()
        {
            if (this.InternalScrollHost != null)
            {
                // The three invalidations are queued at ApplicationIdle, in this order, so they
                // run after pending layout and input work. They run in the order measure, arrange,
                // then scroll info.
                this.Dispatcher.BeginInvoke(new Action(this.InternalScrollHost.InvalidateMeasure), DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke(new Action(this.InternalScrollHost.InvalidateArrange), DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke(new Action(this.InternalScrollHost.InvalidateScrollInfo), DispatcherPriority.ApplicationIdle);
            }
        }

        internal virtual bool IsRootDataControl()
        {
            return false;
        }

        internal bool HandleKeyBoardNavigation(Key key)
        {
            // Without a collection view there is nothing to navigate, so the key is left to the
            // caller.
            if (this.Items.CollectionView == null)
            {
                return false;
            }

            // Moving focus to a visible new row has priority. Only when that fails does an upward
            // key (Up, Page Up, Home) scroll the panel to the top. The result tells the caller
            // whether the key was consumed.
            bool isNewRowActivated = this.MoveFocusToNewRow();

            if (!isNewRowActivated && IsUpNavigationKey(key))
            {
                return this.ScrollToTop();
            }

            return false;
        }

        static bool IsUpNavigationKey(Key key)
        {
            return key == Key.Up || key == Key.Prior || key == Key.Home;
        }

        bool ScrollToTop()
        {
            var panel = this.VirtualizingPanel;
            if (panel != null)
            {
                // Scrolling to the top works only when a virtualizing panel exists. Otherwise the
                // key is reported as not handled.
                panel.SetVerticalOffset(0);

                return true;
            }

            return false;
        }

        bool MoveFocusToNewRow()
        {
            GridViewNewRow newRow = this.NewRow;
            if (newRow == null)
            {
                return false;
            }

            if (newRow.Visibility != Visibility.Visible)
            {
                return false;
            }

            // The new row is selected before focus moves. If it is editing, focus goes to the
            // editor of the first cell in edit mode. The search stops at that cell even when it
            // has no editing element.
            newRow.IsSelected = true;

            if (newRow.IsInEditMode)
            {
                foreach (GridViewCell cell in newRow.Cells)
                {
                    if (cell.IsInEditMode)
                    {
                        UIElement element = cell.GetEditingElement() as UIElement;
                        if (element == null)
                        {
                            break;
                        }

                        element.Focus();

                        break;
                    }
                }
            }
            else
            {
                newRow.Focus();
            }

            // Returns true whenever a visible new row exists, even if no element actually received
            // focus.
            return true;
        }

        private static void OnShowGroupFootersPropertyChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl gridViewDataControl = (GridViewDataControl)dependencyObject;
            gridViewDataControl.OnShowGroupFootersChange();
        }

        private void OnShowGroupFootersChange()
        {
            this.LayoutStrategy.OnShowGroupFootersChange();
        }

        private void ExecuteAsyncAction(Action actionToExecute)
        {
            // When the collection view loads asynchronously the action cannot run yet. It is
            // deferred to the next CollectionChanged of the view, which marks the arrival of data.
            // In synchronous mode it runs at once.
            bool isItemsSourceInAsyncMode = this.Items.CollectionView != null && this.Items.CollectionView.IsAsynchronous;
            if (!isItemsSourceInAsyncMode)
            {
                actionToExecute();
                return;
            }

            if (this.Items.CollectionView != null)
            {
                NotifyCollectionChangedEventHandler handler = null;
                handler = (s, e) =>
                {
                    // The handler unsubscribes before it runs the action, so the action runs
                    // exactly once even if the action itself changes the collection.
                    this.Items.CollectionView.CollectionChanged -= handler;
                    actionToExecute();
                };
                this.Items.CollectionView.CollectionChanged += handler;
            }
        }

        public GridViewRow ParentRow
        {
            get { return (GridViewRow)this.GetValue(ParentRowProperty); }
            set { this.SetValue(ParentRowProperty, value); }
        }

        private void BindLanguagePropertyRelay()
        {
            // A one-way binding to the control's own Language copies every change into the relay
            // property.
            Binding binding = new Binding("Language");
            binding.Source = this;
            binding.Mode = System.Windows.Data.BindingMode.OneWay;
            this.SetBinding(LanguagePropertyRelayProperty, binding);
        }

        internal CompositeSelectionHandler GetSelectionHandler()
        {
            return this.Selection;
        }

        private static void SelectAllExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (gridView != null)
            {
                gridView.SelectAll();
            }

            e.Handled = true;
        }

        private static void SelectAllCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (gridView != null)
            {
                // Select-all needs a selection mode other than Single and user selection enabled.
                // The command is marked handled either way, so it stops here.
                e.CanExecute = gridView.SelectionMode != System.Windows.Controls.SelectionMode.Single && gridView.CanUserSelect;
            }

            e.Handled = true;
        }

        private static void CopyExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            // When copying is not possible the command is left unhandled, so it can route on to
            // other handlers. Paste below behaves the same way.
            if (!gridView.CanCopyToClipboard)
            {
                return;
            }

            gridView.CopyToClipboard();

            e.Handled = true;
        }

        private static void CopyCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            e.CanExecute = gridView.CanCopyToClipboard;
        }

        private static void PasteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            if (!gridView.CanPasteFromClipboard)
            {
                return;
            }

            gridView.PasteFromClipboard();

            e.Handled = true;
        }

        private static void PasteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;

            e.CanExecute = gridView.CanPasteFromClipboard;
        }

        protected override void InitializeSelection()
        {
            if (this.ItemSelection == null && this.ShouldHandleSelection)
            {
                // A selection handler is created only once, and only when this control is meant to
                // handle selection.
                this.ItemSelection = new GridViewItemSelectionHandler(this.Items, this, false);
            }
        }

        private void InitializeSelectionMode()
        {
            if (this.ItemSelection != null)
            {
                this.ItemSelection.SelectionMode = this.SelectionMode;
            }
        } 

        private void CreateChildTables()
        {
            this.ParentRow = this.ParentOfType<GridViewRow>();

            if (this.ParentRow != null &&
                this.ParentRow.GridViewDataControl != null &&
                this.ParentRow.GridViewDataControl.HierarchyChildTemplate == null &&
                this.ParentRow.GridViewDataControl.HierarchyChildTemplateSelector == null &&
                this.ParentOfType<DetailsPresenter>() == null &&
                this.ItemsSource == null &&
                this.ParentRow.GridViewDataControl.ChildTableDefinitions.ElementAtOrDefault(this.ParentRow.ChildDataControls.Count) != null)
            {
                TableDefinition td = this.ParentRow.GridViewDataControl.ChildTableDefinitions.ElementAt(this.ParentRow.ChildDataControls.Count);
                this.TableDefinition.CopyPropertiesFrom(td);

                // Only a definition with a non-self-reference relation takes this control as
                // owner. A self-reference keeps its owner, which is later read to find the root
                // items.
                if (td.Relation != null && !td.Relation.IsSelfReference)
                {
                    td.Owner = this;
                }

                this.InitializeItemsSourceFromTableDefinition(td);
                this.ParentRow.ChildDataControls.Add(this);
            }
        }

        internal void InitializeItemsSourceFromTableDefinition(TableDefinition definition)
        {
            object dataSource = definition.DataSource;

            RelationBase relation = definition.Relation as RelationBase;
            if (relation != null)
            {
                DataItemCollection rootItems = null;

                // For a self-referencing relation the rows come from the owning grid's items. For
                // any other relation they come from the parent row's grid.
                if (relation.IsSelfReference)
                {
                    GridViewDataControl gridViewDataControl = definition.Owner as GridViewDataControl;
                    if (gridViewDataControl != null)
                    {
                        rootItems = gridViewDataControl.Items;
                    }
                }
                else
                {
                    rootItems = this.ParentRow.GridViewDataControl.Items;
                }

                // An explicit DataSource on the definition takes precedence over both, and is
                // wrapped in a new item collection so the relation can search it.
                if (definition.DataSource != null)
                {
                    rootItems = new DataItemCollection();
                    rootItems.SetItemsSource(TransformItemsSource(definition.DataSource));
                }

                // The relation filters the root items down to those related to the parent row's
                // data item. Without a relation the definition's DataSource is used as is, and it
                // may be null.
                dataSource = relation.GetDataSource(this.ParentRow.DataContext, rootItems);
            }

            this.ItemsSource = dataSource;
        }

        /// <summary>
        /// Occurs when GridViewDataControl.Delete() method is called but before the item is deleted.
        /// </summary>
        internal virtual void OnDeleting(GridViewDeletingEventArgs args)
        {
            args.RoutedEvent = DeletingEvent;
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Occurs when the deleting of item is finished.
        /// </summary>
        internal virtual void OnDeleted(GridViewDeletedEventArgs args)
        {
            args.RoutedEvent = DeletedEvent;
            this.RaiseEvent(args);
        }

        internal bool TryDeleteSelectedItems()
        {
            if (this.GetCanExecuteDelete(null))
            {
                this.DeleteSelectedItems();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes one item through the same Deleting/Deleted sequence. Returns false when deletion
        /// is not allowed or a handler canceled it.
        /// </summary>
        internal bool TryDeleteItem(object item)
        {
            if (this.GetCanExecuteDelete(item))
            {
                var args = new GridViewDeletingEventArgs(this, new object[] { item });
                this.OnDeleting(args);
                if (!args.Cancel)
                {
                    this.DeleteItems(new object[] { item });

                    var e = new GridViewDeletedEventArgs(this, new object[] { item });
                    this.OnDeleted(e);
                    return true;
                }
                return false;
            }
            return false;
        }

        private void DeleteSelectedItems()
        {
            // The selection is copied first because removing items changes SelectedItems while the
            // loop runs. The same snapshot goes to the Deleting and Deleted events and to the
            // removal itself.
            ReadOnlyCollection<object> selectedItems = this.SelectedItems.ToReadOnlyCollection();

            GridViewDeletingEventArgs args = new GridViewDeletingEventArgs(this, selectedItems);
            this.OnDeleting(args);

            // A handler that sets Cancel stops the deletion, and no Deleted event is raised.
            if (!args.Cancel)
            {
                this.DeleteItems(selectedItems);

                var e = new GridViewDeletedEventArgs(this, selectedItems);
                this.OnDeleted(e);
            }
        }

        internal virtual void DeleteItems(IEnumerable<object> itemsToDelete)
        {
            // Aggregates are recalculated only when at least one item was passed. An empty
            // sequence changes nothing.
            bool itemDeleted = false;
            foreach (var item in itemsToDelete)
            {
                itemDeleted = true;
                this.Items.Remove(item);
            }

            if (itemDeleted)
            {
                this.CalculateAggregates();
            }
        }

        private void RefreshNonAutoGeneratedColumnsDataRelatedProperties()
        {
            foreach (GridViewColumn column in this.InternalColumns.OfType<GridViewColumn>().Where(column => !column.IsAutoGenerated))
            {
                column.RefreshDataRelatedProperties();
            }
        }

        internal void InitializeDisplayIndex()
        {
            // The frozen column count is coerced after the display indexes are rebuilt, because
            // its valid range depends on the current columns.
            this.InternalColumns.InitializeDisplayIndexes();
            this.CoerceValue(GridViewDataControl.FrozenColumnCountProperty);
        }

        private void UninitializeDisplayIndexes()
        {
            this.InternalColumns.ClearDisplayIndexMap();
        }
    }
}
