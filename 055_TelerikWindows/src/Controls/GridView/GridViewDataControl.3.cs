using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls.GridView.Selection;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents the control that contains the data-related parts of GridView.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<Telerik.Windows.Data.DataErrorsChangedEventArgs>
    {
        #region CommandHandlers

        /// <summary>
        /// Left is blocked at the leading edge, which depends on flow direction. In left-to-right
        /// layouts that edge is DisplayIndex 0, and in right-to-left layouts it is the last display
        /// index.
        /// </summary>
        private static void CanMoveLeftExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Starting from false means the command stays disabled whenever there is no current
            // cell or column.
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            // Called before the null check, so that the current column may be filled in on this
            // query.
            SetCurrentColumnIfNeeded(dataControl);

            if (dataControl != null && dataControl.CurrentCell != null && dataControl.CurrentCell.Column != null)
            {
                if (dataControl.FlowDirection == FlowDirection.LeftToRight)
                {
                    // DisplayIndex is compared, not the position in Columns, so reordered columns
                    // are judged by where they are shown.
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == 0);
                }
                else
                {
                    // In right-to-left layouts the visual left is the highest display index. With
                    // 4 columns, left is blocked at display index 3.
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == dataControl.Columns.Count - 1);
                }
            }

            e.Handled = true;
        }

        private static void OnMoveRightCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveRight(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Mirror of the left check. Right is blocked at the last display index in left-to-right
        /// layouts and at 0 in right-to-left layouts.
        /// </summary>
        private static void CanMoveRightExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            SetCurrentColumnIfNeeded(dataControl);

            if (dataControl != null && dataControl.CurrentCell != null && dataControl.CurrentCell.Column != null)
            {
                if (dataControl.FlowDirection == FlowDirection.LeftToRight)
                {
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == dataControl.Columns.Count - 1);
                }
                else
                {
                    e.CanExecute = !(dataControl.CurrentCell.Column.DisplayIndex == 0);
                }
            }

            e.Handled = true;
        }

        private static void OnMoveUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveUp(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Shared check for every vertical command. Up needs a row above the current index, and
        /// Down needs a row below it. A sender that is not a GridViewDataControl gives false.
        /// </summary>
        private static bool CanMoveUpDownExecute(object sender, FocusNavigationDirection direction)
        {
            GridViewDataControl gridView = sender as GridViewDataControl;
            if (gridView != null)
            {
                // This runs before the index lookup so that a later move has a current column to
                // work with, even when navigation starts before any cell was made current.
                SetCurrentColumnIfNeeded(gridView);

                int currentIndex = GetCurrentIndexFromCurrentCellOrItem(gridView);

                if (direction == FocusNavigationDirection.Up)
                {
                    return currentIndex > 0;
                }
                else
                {
                    // The current index must be below the last index. With 5 items, moving down is
                    // allowed only for indexes up to 3.
                    return currentIndex < gridView.Items.Count - 1;
                }
            }
            return false;
        }

        private static void CanMoveUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanMoveUpDownExecute(sender, FocusNavigationDirection.Up);
            e.Handled = true;
        }

        private static void OnMoveDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveDown(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Makes sure a current column exists. The column of a valid current cell info is used
        /// first, then the first column, and null when there are no columns. An existing
        /// CurrentColumn is never replaced.
        /// </summary>
        private static void SetCurrentColumnIfNeeded(GridViewDataControl dataControl)
        {
            /* Set the CurrentColumn if it is not set */
            if (dataControl != null && dataControl.CurrentColumn == null)
            {
                // An invalid cell info is skipped here, so a stale column is never taken from it.
                if (dataControl.CurrentCellInfo != null && dataControl.CurrentCellInfo.IsValid)
                {
                    dataControl.CurrentColumn = dataControl.CurrentCellInfo.Column;
                }
                else
                {
                    dataControl.CurrentColumn = dataControl.Columns.Count > 0 ? dataControl.Columns[0] : null;
                }
            }
        }

        private static void CanMoveDownExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanMoveUpDownExecute(sender, FocusNavigationDirection.Down);
            e.Handled = true;
        }

        /// <summary>
        /// Returns the row index used for up and down checks, or -1 when neither the current cell's
        /// item nor CurrentItem is in Items. With -1, moving up is refused and moving down is
        /// allowed whenever Items is not empty.
        /// </summary>
        private static int GetCurrentIndexFromCurrentCellOrItem(GridViewDataControl grid)
        {
            int currentIndex = -1;

            object item;
            // The item comes from the current cell info first. It falls back to CurrentItem only
            // when that info is invalid or its item is not in Items, in which case IndexOf gives
            // -1.
            if (grid.CurrentCellInfo != null && TryGetItemFromCell(grid.CurrentCellInfo, out item))
            {
                currentIndex = grid.Items.IndexOf(item);
            }

            if (currentIndex == -1)
            {
                currentIndex = grid.Items.IndexOf(grid.CurrentItem);
            }

            return currentIndex;
        }

        private static bool TryGetItemFromCell(GridViewCellInfo cellInfo, out object item)
        {
            item = null;

            if (cellInfo.IsValid)
            {
                item = cellInfo.Item;
                return true;
            }

            return false;
        }

        private static void OnMoveNextCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveNext(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GetCanMoveNextExecute(sender, e);
            e.Handled = true;
        }

        /// <summary>
        /// Next and Previous are only enabled when a current cell exists. Unlike the arrow checks,
        /// no edge of the grid is tested here.
        /// </summary>
        private static void GetCanMoveNextExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = false;

            GridViewDataControl gridView = sender as GridViewDataControl;
            SetCurrentColumnIfNeeded(gridView);
            if (gridView != null)
            {
                canExecute = (gridView.CurrentCell != null);
            }

            e.CanExecute = canExecute;
        }

        private static void OnMovePreviousCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MovePrevious(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMovePreviousExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Previous uses the same rule as Next, so both are enabled or disabled together.
            GetCanMoveNextExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveFirstCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveFirst(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveFirstExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // First is enabled under the same condition as Left, so it is blocked when the current
            // cell is already at the leading edge.
            CanMoveLeftExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveLastCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveLast(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
            
        }

        private static void CanMoveLastExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Last is enabled under the same condition as Right.
            CanMoveRightExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveHomeCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveHome(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Home is enabled when the grid can move either left or up, so it stays active in the
        /// first column while rows remain above.
        /// </summary>
        private static void CanMoveHomeExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // The same event args are reused for both checks, so each result is copied out before
            // the next check overwrites CanExecute.
            CanMoveLeftExecute(sender, e);
            bool canMoveLeft = e.CanExecute;
            CanMoveUpExecute(sender, e);
            bool canMoveUp = e.CanExecute;

            e.CanExecute = canMoveLeft || canMoveUp;
            e.Handled = true;
        }

        private static void OnMoveEndCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveEnd(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// End is enabled when the grid can move either right or down.
        /// </summary>
        private static void CanMoveEndExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveRightExecute(sender, e);
            bool canMoveRight = e.CanExecute;
            CanMoveDownExecute(sender, e);
            bool canMoveDown = e.CanExecute;

            e.CanExecute = canMoveDown || canMoveRight;
            e.Handled = true;
        }

        private static void OnMovePageDownCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MovePageDown(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Page and top/bottom moves reuse the single-step vertical checks. PageDown is therefore
        /// disabled only on the last row.
        /// </summary>
        private static void CanMovePageDownExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveDownExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMovePageUpCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MovePageUp(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMovePageUpExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveUpExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveBottomCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveBottom(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveBottomExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveDownExecute(sender, e);
            e.Handled = true;
        }

        private static void OnMoveTopCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.MoveTop(e.Parameter as KeyEventArgs);
            }
            e.Handled = true;
        }

        private static void CanMoveTopExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            CanMoveUpExecute(sender, e);
            e.Handled = true;
        }

        #endregion

        internal void MoveTop(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Top, args);
        }

        internal void MoveBottom(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Bottom, args);
        }

        internal void MovePageUp(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.PageUp, args);
        }

        internal void MovePageDown(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.PageDown, args);
        }

        internal void MoveEnd(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.End, args);
        }

        internal void MoveHome(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Home, args);
        }

        internal void MoveLast(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Last, args);
        }

        internal void MoveFirst(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.First, args);
        }

        internal void MoveNext(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Next, args);
        }

        internal void MovePrevious(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Previous, args);
        }

        internal void MoveLeft(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Left, args);
        }

        internal void MoveRight(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Right, args);
        }

        internal void MoveUp(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Up, args);
        }

        internal void MoveDown(KeyEventArgs args)
        {
            this.ExecuteMoveCommands(FocusNavigationDirection.Down, args);
        }

        /// <summary>
        /// All keyboard moves go through this single entry point. The key arguments may be null
        /// when the command parameter was not a KeyEventArgs.
        /// </summary>
        internal void ExecuteMoveCommands(FocusNavigationDirection direction, KeyEventArgs args)
        {
            this.Move(direction, args);
        }

        /// <summary>
        /// Forces WPF to query the CanExecute handlers again, so the enabled state of the move
        /// commands is refreshed after the current cell changes.
        /// </summary>
        internal virtual void SuggestCommandRequery()
        {
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Gets the visual items which considered a part of the GridView control panel. The visual items are contained in a header that
        /// will be placed over regular GridViewControl elements (eg, Grpups panel, Paging etc);
        /// </summary>
        /// <value>The control panel items.</value>
        public ObservableCollection<IControlPanelItem> ControlPanelItems
        {
            // The collection is created on first access, and its change handler is attached only
            // once, at the same time.
            get 
            {
                if (controlPanelItems == null)
                {
                    controlPanelItems = new ObservableCollection<IControlPanelItem>();
                    controlPanelItems.CollectionChanged += new NotifyCollectionChangedEventHandler(OnControlPanelItemsCollectionChanged);
                }
                return controlPanelItems; 
            }
        }

        /// <summary>
        /// Content added as a FrameworkElement gets this grid as its DataContext, so its bindings
        /// resolve against the grid. Content that is removed has the DataContext cleared, which
        /// drops that binding to the grid. Content that is not a FrameworkElement is left alone.
        /// </summary>
        private void OnControlPanelItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (object item in e.NewItems)
                {
                    IControlPanelItem controlPanelItem = item as IControlPanelItem;
                    if (controlPanelItem != null)
                    {
                        FrameworkElement frameworkElement = controlPanelItem.Content as FrameworkElement;
                        if (frameworkElement != null)
                        {
                            frameworkElement.DataContext = this;
                        }
                    }
                }
            }

            if (e.OldItems != null)
            {
                foreach (object item in e.OldItems)
                {
                    IControlPanelItem controlPanelItem = item as IControlPanelItem;
                    if (controlPanelItem != null)
                    {
                        FrameworkElement frameworkElement = controlPanelItem.Content as FrameworkElement;
                        if (frameworkElement != null)
                        {
                            frameworkElement.DataContext = null;
                        }
                    }
                }
            }
        }

        #region Fields

        private AggregateResultCollection aggregateResults = new AggregateResultCollection();
        private List<Action> initColumnWidthActions = new List<Action>();
        /// <summary>
        /// Holds a reference to the collection of Rows
        /// </summary>
        private HashSet<GridViewRowItem> rowTrackingRoot = new HashSet<GridViewRowItem>();

        /// <summary>
        /// Holds a reference to the collection of recycled Rows.
        /// </summary>
        private HashSet<GridViewRowItem> recycledTracikingRoot = new HashSet<GridViewRowItem>();

        #endregion

        public GridViewDataControl()
        {
            this.InternalColumns = new GridViewColumnCollectionInternal(this);
            this.InternalColumns.CollectionChanged += this.OnColumnsChanged;
            this.ColumnGroups = new ObservableCollection<GridViewColumnGroup>();

            // Registered with handledEventsToo set to true, so the mouse-up is still seen when a
            // child element has already handled it.
            this.AddHandler(UIElement.MouseLeftButtonUpEvent, new MouseButtonEventHandler(this.OnAnyMouseUp), true);

            // Row details start collapsed. The callbacks route the details' loading, unloading and
            // visibility changes back into this control.
            this.rowDetailsProvider = new DetailsProvider(null, Visibility.Collapsed, null, false,
                    new Action<FrameworkElement>(this.OnLoadingRowDetails),
                    new Action<FrameworkElement>(this.OnUnloadingRowDetails),
                    new Func<Visibility?, bool>(this.OnRowDetailsVisibilityChanging),
                    new Action<FrameworkElement>(this.OnRowDetailsVisibilityChanged));
            
            this.ItemStorage = new ItemAttachedStorage();
            this.ItemHeightsStorage = new ItemDataCellPresenterHeightStorage();
            this.CellSelection = new CellSelectionHandler(this);
            this.SelectionDispatcher = new CellAndRowSelectionDispatcher(this);
            this.SelectionDrag = new SelectionDrag(this);
            this.CellLocator = new DefaultCellLocator(this);

            this.InitializeCultureInfo();
            this.InitializeGroupCount();
            this.InitializeSelectionMode();
            // The composite selection is created after the cell selection, the dispatcher and the
            // selection mode have been set up.
            this.Selection = new CompositeSelectionHandler(this);

            this.GroupDescriptors.CollectionChanged += this.OnGroupDescriptorsCollectionChanged;
            this.GroupDescriptors.ItemChanged += this.GroupDescriptors_ItemChanged;

            this.BindLanguagePropertyRelay();

            this.Loaded += this.OnLoaded;
            this.Unloaded += this.OnUnloaded;
        }

        /// <summary>
        /// Items shown in rows that do not implement INotifyPropertyChanged get other
        /// subscriptions, so their changes can still be picked up. Null items are skipped.
        /// </summary>
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            if (this.VirtualizingPanel != null)
            {
                foreach (GridViewRow item in this.VirtualizingPanel.Children.OfType<GridViewRow>())
                {
                    INotifyPropertyChanged notifyPropertyChanged = item.Item as INotifyPropertyChanged;
                    if (notifyPropertyChanged == null && item.Item != null)
                    {
                        this.AddIctdSubscriptions(item.Item);
                    }
                }
            }

            if (this.propertyChangedCheckerTimer == null)
            {
                this.propertyChangedCheckerTimer = new DispatcherTimer();
                // 25000 ticks are 2.5 ms, because one tick is 100 ns. The timer is only created
                // when none exists, so a repeated Loaded does not start a second one.
                this.propertyChangedCheckerTimer.Interval = TimeSpan.FromTicks(25000);
                this.propertyChangedCheckerTimer.Tick += new EventHandler(this.PropertyChangedCheckerTimer_Tick);
                this.propertyChangedCheckerTimer.Start();
            }

            // Touch support is registered only once per element.
            if (TouchManager.GetTouchableElement(this) == null)
            {
                GridViewTouchableElement.RegisterTouch(this);
            }
        }

        /// <summary>
        /// The timer is stopped, unhooked and released on unload. A later Loaded then creates a
        /// fresh timer.
        /// </summary>
        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.ClearPropertyDescriptorValueChangedSubscriptions();
            if (this.propertyChangedCheckerTimer != null)
            {
                this.propertyChangedCheckerTimer.Stop();
                this.propertyChangedCheckerTimer.Tick -= this.PropertyChangedCheckerTimer_Tick;
                this.propertyChangedCheckerTimer = null;
            }
        }

        #region dp's
        #region ShowInsertRow

        /// <summary>
        /// Gets or sets a value determining whether the Insert Row will be shown in the GridView control.
        /// </summary>
        [Browsable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Obsolete("This property is obsolete. Please, use the NewRowPosition=\"Top\"")]
        public bool ShowInsertRow
        {
            get
            {
                return (bool)GetValue(ShowInsertRowProperty);
            }
            set
            {
                this.SetValue(ShowInsertRowProperty, value);
            }
        }

        public GridViewNewRowPosition NewRowPosition
        {
            get { return (GridViewNewRowPosition)GetValue(NewRowPositionProperty); }
            set { this.SetValue(NewRowPositionProperty, value); }
        }

        /// <summary>
        /// The obsolete ShowInsertRow maps to Top only while NewRowPosition is None. An explicit
        /// NewRowPosition always wins.
        /// </summary>
        internal GridViewNewRowPosition EffectiveNewRowPosition
        {
            get
            {
                if (this.ShowInsertRow && this.NewRowPosition == GridViewNewRowPosition.None)
                {
                    return GridViewNewRowPosition.Top;
                }

                return this.NewRowPosition;
            }
        }

        private bool IsNewRowVisible
        {
            get
            {
                return this.EffectiveNewRowPosition != GridViewNewRowPosition.None;
            }
        }

        public Visibility FrozenColumnsSplitterVisibility
        {
            get { return (Visibility)GetValue(FrozenColumnsSplitterVisibilityProperty); }
            set { this.SetValue(FrozenColumnsSplitterVisibilityProperty, value); }
        }

        private static void OnShowInsertRowChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewDataControl)target).OnShowInsertRowChanged((bool)args.OldValue, (bool)args.NewValue);
        }

        /// <summary>
        /// The combination is checked first, so an unsupported setting throws before the new row is
        /// added or removed.
        /// </summary>
        protected virtual void OnShowInsertRowChanged(bool oldValue, bool newValue)
        {
            this.ValidateNewRowPositionAndGroupRenderModeCombination();

            if (this.ItemsScrollViewer != null)
            {
                this.ItemsScrollViewer.AddOrRemoveNewRowIfNeeded();
            }

            // A bottom new row needs a new measure pass of the panel so that it is placed after
            // the last item.
            if (this.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom && this.VirtualizingPanel != null)
            {
                this.VirtualizingPanel.InvalidateMeasure();
            }

            this.ChangeVisualState(true);
        }

        private void ValidateNewRowPositionAndGroupRenderModeCombination()
        {
            // The combination is only checked after initialization, so NewRowPosition and
            // GroupRenderMode can be set in any order during loading. Any later change that leaves
            // Bottom together with a non-Flat mode throws.
            if (this.isInitialized
                && this.GroupRenderMode != Telerik.Windows.Controls.GridView.GroupRenderMode.Flat
                && this.NewRowPosition == GridViewNewRowPosition.Bottom)
            {
                throw new NotSupportedException("NewRowPosition Bottom is supported only when GroupRenderMode is Flat.");
            }
        }

        /// <summary>
        /// Position changes take the same path as ShowInsertRow changes. The old and new values
        /// passed along are not the real values, and the handler reads the current properties
        /// instead.
        /// </summary>
        private static void OnNewRowPositionChanged(DependencyObject target, DependencyPropertyChangedEventArgs args)
        {
            ((GridViewDataControl)target).OnShowInsertRowChanged(false, false);
        }
        #endregion
        #region CanUserResizeRows

        public bool CanUserResizeRows
        {
            get { return (bool)this.GetValue(CanUserResizeRowsProperty); }
            set { this.SetValue(CanUserResizeRowsProperty, value); }
        }

        #endregion CanUserResizeRows

        #region CurrentColumn

        private static object CurrentColumnCoerce(DependencyObject d, object baseValue)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;
            int index = -1;
            if (baseValue == null)
            {
                return baseValue;
            }

            if (dataControl.Columns != null)
            {
                index = dataControl.Columns.IndexOf(baseValue);
            }

            if (index >= 0)
            {
                return baseValue;
            }

            // A column that is not in Columns is coerced back to the unset value rather than kept,
            // so CurrentColumn can only hold null or a column this grid owns. Null passes through
            // untouched and clears the current column.
            return GridViewDataControl.UnsetValue;
        }

        private static void CurrentColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)d;

            // The value is read back from the property, not taken from e.NewValue, so it reflects
            // the value after coercion.
            GridViewColumn column = d.GetValue(e.Property) as GridViewColumn;

            // Clearing CurrentCell first means a cell container from the previous column never
            // stays current after the column changes.
            dataControl.CurrentCell = null;

            if (dataControl.CurrentCellInfo == null || dataControl.CurrentCellInfo.Column != column)
            {
                // The current cell info is rebuilt from the current item and the new column only
                // when its column differs. Assigning the same column again therefore keeps the
                // existing cell info.
                dataControl.CurrentCellInfo = new GridViewCellInfo(dataControl.CurrentItem, column);
            }

            // If the cell info ends up pointing at another column, CurrentColumn is pushed back to
            // match it. This keeps the two properties in step, and the setter re-enters this
            // callback once more with the cell info's column.
            if (dataControl.CurrentCellInfo != null && dataControl.CurrentCellInfo.Column != column)
            {
                dataControl.CurrentColumn = dataControl.CurrentCellInfo.Column;
            }

            dataControl.OnPropertyChanged("CurrentColumn");
        }

        public GridViewColumn CurrentColumn
        {
            get
            {
                return (GridViewColumn)this.GetValue(CurrentColumnProperty);
            }
            set
            {
                this.SetValue(CurrentColumnProperty, value);
            }
        }
        #endregion CurrentColumn

        #region RowIndicatorVisibility

        /// <summary>
        /// Gets or sets the visibility of the RowIndicator.
        /// </summary>
        public Visibility RowIndicatorVisibility
        {
            get
            {
                return (Visibility)GetValue(RowIndicatorVisibilityProperty);
            }
            set
            {
                this.SetValue(RowIndicatorVisibilityProperty, value);
            }
        }

        #endregion RowIndicatorVisibility

        #region RowHeight
        /// <summary>
        /// Gets or sets the height of the rows in the GridView.
        /// </summary>
        public double RowHeight
        {
            get
            {
                return (double)GetValue(RowHeightProperty);
            }
            set
            {
                this.SetValue(RowHeightProperty, value);
            }
        }
        #endregion RowHeight

        #region GroupHeaderTemplate
        /// <summary>
        /// Gets or sets the template that the GridView control uses to display the GroupHeader.
        /// </summary>
        public DataTemplate GroupHeaderTemplate
        {
            get { return (DataTemplate)GetValue(GroupHeaderTemplateProperty); }
            set { SetValue(GroupHeaderTemplateProperty, value); }
        }

        #endregion GroupHeaderTemplate

        #region ValidatesOnDataErrors

        /// <summary>
        /// Gets or sets whether the GridView is validating the business entities (inherit IDataErrorInfo) or not.
        /// </summary>
        public GridViewValidationMode ValidatesOnDataErrors
        {
            get
            {
                return (GridViewValidationMode)GetValue(ValidatesOnDataErrorsProperty);
            }
            set
            {
                this.SetValue(ValidatesOnDataErrorsProperty, value);
            }
        }
        #endregion ValidatesOnDataErrors

        #endregion dp's

        #region Row / Cell loaded +

        #region RowLoaded

        /// <summary>
        /// Occurs when a row is loaded on the screen.
        /// </summary>
        public event EventHandler<RowLoadedEventArgs> RowLoaded;

        /// <summary>
        /// Raises the <see cref="RowLoaded"></see> event.
        /// </summary>
        internal void OnRowLoaded(RowLoadedEventArgs e)
        {
            // With no subscribers, nothing is raised.
            if (this.RowLoaded != null)
            {
                this.RowLoaded(this, e);
            }
        }

        #endregion RowLoaded

        #region RowUnloaded

        /// <summary>
        /// Occurs when a row is unloaded from the screen.
        /// </summary>
        public event EventHandler<RowUnloadedEventArgs> RowUnloaded;

        /// <summary>
        /// Raises the <see cref="RowUnloaded"></see> event.
        /// </summary>
        internal void OnRowUnloaded(RowUnloadedEventArgs e)
        {
            if (this.RowUnloaded != null)
            {
                this.RowUnloaded(this, e);
            }
        }
        #endregion RowUnloaded

        #region CellLoaded

        /// <summary>
        /// Occurs when a cell is loaded on the screen (not only visible).
        /// </summary>
        public event EventHandler<CellEventArgs> CellLoaded
        {
            add
            {
                AddHandler(CellLoadedEvent, value);
            }
            remove
            {
                RemoveHandler(CellLoadedEvent, value);
            }
        }

        #endregion CellLoaded

        #region CellUnloaded

        /// <summary>
        /// Occurs when a cell is unloaded from the screen.
        /// </summary>
        public event EventHandler<CellEventArgs> CellUnloaded
        {
            add
            {
                AddHandler(CellUnloadedEvent, value);
            }
            remove
            {
                RemoveHandler(CellUnloadedEvent, value);
            }
        }
        #endregion CellUnloaded

        #endregion Row / Cell loaded


        #region Deleted

        /// <summary>
        /// Occurs before an item is deleted in the underlying data source associated with the GridView.
        /// </summary>
        public event EventHandler<GridViewDeletingEventArgs> Deleting
        {
            add
            {
                this.AddHandler(GridViewDataControl.DeletingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.DeletingEvent, value);
            }
        }

        /// <summary>
        /// Occurs when an item is deleted in the underlying data source.
        /// </summary>
        public event EventHandler<GridViewDeletedEventArgs> Deleted
        {
            add
            {
                this.AddHandler(GridViewDataControl.DeletedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.DeletedEvent, value);
            }
        }

        #endregion Deleted

        #region AddingNewDataItem

        /// <summary>
        /// Occurs before an item gets added.
        /// </summary>
        public event EventHandler<GridViewAddingNewEventArgs> AddingNewDataItem;

        /// <summary>
        /// Raises the <see cref="AddingNewDataItem"/> event.
        /// </summary>
        /// <param name="e">Arguments of the event. You could determine your new item.</param>
        public virtual void OnAddingNewDataItem(GridViewAddingNewEventArgs e)
        {
            // Handlers can supply the new item through the event arguments before it is added.
            if (this.AddingNewDataItem != null)
            {
                this.AddingNewDataItem(this, e);
            }
        }
        #endregion AddingNewDataItem
    }
}
