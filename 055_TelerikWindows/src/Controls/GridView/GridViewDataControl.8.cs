namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Threading;
    using Telerik.Windows;
    using Telerik.Windows.Controls;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents the base covered by the <see cref="Telerik.Windows.Controls.GridViewDataControl"/> and the <see cref="Telerik.Windows.Controls.GridViewHierarchyItem"/>
    /// classes.
    /// </summary>
    [TemplateVisualState(Name = "Busy", GroupName = "GridViewActivity")]
    [TemplateVisualState(Name = "Idle", GroupName = "GridViewActivity")]
    [StyleTypedProperty(Property = "AlternateRowStyle", StyleTargetType = typeof(GridViewRow))]
    [StyleTypedProperty(Property = "RowStyle", StyleTargetType = typeof(GridViewRow))]
    [StyleTypedProperty(Property = "GroupRowStyle", StyleTargetType = typeof(GridViewGroupRow))]
    [StyleTypedProperty(Property = "GroupFooterRowStyle", StyleTargetType = typeof(GridViewGroupFooterRow))]
    [StyleTypedProperty(Property = "HeaderRowStyle", StyleTargetType = typeof(GridViewHeaderRow))]
    [StyleTypedProperty(Property = "GroupPanelStyle", StyleTargetType = typeof(GridViewGroupPanel))]
    [StyleTypedProperty(Property = "GroupPanelItemStyle", StyleTargetType = typeof(GridViewGroupPanelItem))]
    [StyleTypedProperty(Property = "HierarchyExpandButtonStyle", StyleTargetType = typeof(GridViewToggleButton))]
    [StyleTypedProperty(Property = "RowDetailsStyle", StyleTargetType = typeof(DetailsPresenter))]
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl,
                                                IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        #region Public Methods

        /// <summary>
        /// Commits the pending changes and begins new insert operation.
        /// </summary>
        /// <returns>True if new item is entered into edit mode. Otherwise false.</returns>
        public bool BeginInsert()
        {
            if (!this.CommitEdit())
            {
                return false;
            }

            if (!(this.CanUserInsertRows && this.NewRow != null))
            {
                return false;
            }

            if (!this.AutoGenerateColumns || this.Columns.Count != 0)
            {
                // there are columns but none of them is visible
                int visibleCount = this.Columns.OfType<GridViewColumn>().Where(c => c.IsVisible).Count();
                if (visibleCount == 0 && RowStyle == null && RowStyleSelector == null && RowDetailsStyle == null
                    && RowDetailsStyleSelector == null && RowDetailsTemplate == null && RowDetailsTemplateSelector == null)
                {
                    return false;
                }
            }


            if (insertNewItemIsInProgress)
            {
                return false;
            }

            // The flag stays true while ShowInsertRowIfNeeded has queued the scroll-and-edit work.
            // The queued callbacks reset it, so a second call before they run returns false.
            insertNewItemIsInProgress = this.ShowInsertRowIfNeeded();

            // Reports whether the items collection is adding new at this moment. When the insert
            // row is shown through the deferred scroll path, this can already be true even though
            // edit mode begins later.
            return this.Items.IsAddingNew;
        }

        #endregion

        #region //Focus and navigation logic

        private Tuple<GridViewCell, bool> FindNextVisibleCell(FocusNavigationDirection direction)
        {
            var nextCell = this.FindNextCell(this.CurrentCell, direction);
            // This skips cells whose columns are hidden or are not tab stops in view mode. The
            // loop ends on a null cell, or on a cell with no column, which is returned as it is.
            while (nextCell.Item1 != null && nextCell.Item1.Column != null && (!nextCell.Item1.Column.IsVisible || !nextCell.Item1.Column.TabStopMode.IsGridViewTabStopSet(GridViewTabStop.StopInViewMode)))
            {
                nextCell = this.FindNextCell(nextCell.Item1, direction);
            }
            return nextCell;
        }

        private Tuple<GridViewCell, bool> FindNextEditableCell(FocusNavigationDirection direction)
        {
            var nextCell = this.FindNextCell(this.CurrentCell, direction);
            // This skips cells that are not edit-mode tab stops or cannot be edited. Each skipped
            // column is scrolled into view first so the following cell's container is realized
            // before TryGetCell is asked for it.
            while (nextCell.Item1 != null && nextCell.Item1.Column != null && (!nextCell.Item1.Column.TabStopMode.IsGridViewTabStopSet(GridViewTabStop.StopInEditMode) || !IsCellEditable(nextCell.Item1)))
            {
                // Get the next visible cell if the column cannot be edited.
                this.ScrollColumnIntoView(nextCell.Item1.Column);
                nextCell = this.FindNextCell(nextCell.Item1, direction);
            }

            return nextCell;
        }

        private static bool IsCellEditable(GridViewCell cell)
        {
            return cell.IsEnabled
                && cell.Column != null
                && cell.Column.IsVisible
                && cell.Column.CanEdit(cell.DataContext);
        }

        private Tuple<GridViewCell, bool> FindNextCell(GridViewCell currentCell, FocusNavigationDirection focusNavigationDirection)
        {
            bool requiresScrolling = false;
            GridViewCell nextCell = null;
            if (currentCell == null)
            {
                return Tuple.Create(default(GridViewCell), requiresScrolling);
            }
            GridViewRowItem parentRow = currentCell.ParentRow;
            if (parentRow == null)
            {
                return Tuple.Create(default(GridViewCell), requiresScrolling);
            }

            int? currentCellIndex = null;
            if (currentCell.Column != null)
            {
                currentCellIndex = currentCell.Column.DisplayIndex;
            }

            if (currentCellIndex.HasValue)
            {
                if (CheckIsLeavingRow(parentRow, currentCellIndex.Value, focusNavigationDirection))
                {
                    var result = this.HandleDifferentRowCase(parentRow, focusNavigationDirection);
                    nextCell = result.Item1;
                    requiresScrolling = result.Item2;
                }
                else
                {
                    nextCell = this.HandleSameRowCase(parentRow, currentCellIndex.Value, focusNavigationDirection);
                }
            }

            // A disabled cell is skipped by recursing from it in the same direction. Each step
            // moves past the disabled cell, so the recursion ends at an enabled cell, at a row
            // boundary that yields null, or when a row is not realized.
            if (nextCell != null && nextCell.IsEnabled == false)
            {
                return this.FindNextCell(nextCell, focusNavigationDirection);
            }

            return Tuple.Create(nextCell, requiresScrolling);
        }

        private static bool CheckIsLeavingRow(GridViewRowItem parentRow, int currentCellIndex, FocusNavigationDirection focusNavigationDirection)
        {
            // If the row is not attached to a data control, navigation stays within the row.
            GridViewDataControl dataControl = parentRow.GridViewDataControl ?? parentRow.GridViewDataControl;
            if (dataControl == null)
            {
                return false;
            }

            bool shouldChangeRow = true;
            int indexStep = 0;

            if (focusNavigationDirection == FocusNavigationDirection.Next)
            {
                indexStep++;
            }
            else
            {
                indexStep--;
            }

            // The walk starts one column past the current one, so the current column never counts
            // as a reason to stay on the row.
            currentCellIndex += indexStep;

            // Columns are looked up by display index. If no visible column remains in the
            // direction of travel, the row is left.
            while (currentCellIndex >= 0 && currentCellIndex < dataControl.InternalColumns.Count)
            {
                var column = dataControl.InternalColumns.ColumnFromDisplayIndex(currentCellIndex);
                if (column != null && column.IsVisible)
                {
                    shouldChangeRow = false;
                    break;
                }

                currentCellIndex += indexStep;
            }

            return shouldChangeRow;
        }

        private Tuple<GridViewCell, bool> HandleDifferentRowCase(GridViewRowItem parentRow, FocusNavigationDirection focusNavigationDirection)
        {
            bool requiresScrolling = false;
            if (parentRow.Item != null)
            {
                var nextRowTuple = this.FindNextRow(parentRow, focusNavigationDirection);

                GridViewRowItem nextRow = nextRowTuple.Item1;

                requiresScrolling = nextRowTuple.Item2;
                if (nextRow != null)
                {
                    // Starting one step outside the column range (-1 going forward, Count going
                    // backward) makes FindNextVisibleCellIndex land on the first or last visible
                    // column of the new row.
                    int currentIndex = focusNavigationDirection == FocusNavigationDirection.Next ? -1 : this.InternalColumns.Count;
                    currentIndex = this.FindNextVisibleCellIndex(currentIndex, focusNavigationDirection);

                    this.ScrollColumnIntoView(this.InternalColumns.ColumnFromDisplayIndex(currentIndex));

                    var nextcell = nextRow.TryGetCell(currentIndex) as GridViewCell;

                    return Tuple.Create(nextcell, requiresScrolling);
                }
            }

            return Tuple.Create(null as GridViewCell, requiresScrolling);
        }

        private GridViewCell HandleSameRowCase(GridViewRowItem parentRow, int currentCellIndex, FocusNavigationDirection focusNavigationDirection)
        {
            if (parentRow.Cells.Count > 0)
            {
                int index = this.FindNextVisibleCellIndex(currentCellIndex, focusNavigationDirection);
                // Guards against the out-of-range index FindNextVisibleCellIndex returns when no
                // visible column lies in that direction.
                if (index < 0 || index > this.InternalColumns.Count - 1)
                {

                    return null;
                }

                this.ScrollColumnIntoView(this.InternalColumns.ColumnFromDisplayIndex(index));

                var nextCell = parentRow.TryGetCell(index) as GridViewCell;

                return nextCell;
            }

            return null;
        }

        private int FindNextVisibleCellIndex(int currentCellIndex, FocusNavigationDirection focusNavigationDirection)
        {
            int index = currentCellIndex;

            int indexStep = focusNavigationDirection == FocusNavigationDirection.Next ? 1 : -1;
            var internalColumnCollection = this.InternalColumns.OfType<GridViewColumn>();

            // Both bounds stop at -1 and Columns.Count, so a walk that finds no visible column
            // returns an index outside the column range; callers must range-check the result
            // before using it as a display index.
            while (index >= -1 && index <= this.Columns.Count)
            {
                index = index + indexStep;

                var column = internalColumnCollection.ElementAtOrDefault(index);

                if (column != null && this.IsColumnVisible(index))
                {
                    break;
                }
            }

            return index;
        }

        private bool IsColumnVisible(int displayIndex)
        {
            GridViewColumn column = this.InternalColumns.ColumnFromDisplayIndex(displayIndex);
            if (column == null)
            {
                return false;
            }

            return column.IsVisible;
        }

        private Tuple<GridViewRowItem, bool> FindNextRow(GridViewRowItem currentRow, FocusNavigationDirection focusNavigationDirection)
        {
            bool requiresScrolling = false;
            object nextItem = null;

            if (currentRow is GridViewNewRow)
            {
                if (this.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
                {
                    return Tuple.Create(default(GridViewRowItem), requiresScrolling);
                }

                // When the new row sits at the top, the step away from it goes to the first data
                // item, or to the second one when the new row's own item is already first in
                // Items.
                nextItem = this.Items.Count > 0 ? (currentRow.Item != this.Items[0]) ? this.Items[0] : this.Items[1] : null;
            }
            else
            {
                var currentRowIndex = this.Items.IndexOf(currentRow.Item);
                int newRowIndex = -1;

                if (focusNavigationDirection != FocusNavigationDirection.Previous)
                {
                    newRowIndex = currentRowIndex + 1;
                }
                else
                {
                    newRowIndex = currentRowIndex - 1;
                }

                if (newRowIndex > -1 && newRowIndex < this.Items.Count)
                {
                    nextItem = this.Items[newRowIndex];
                }
            }

            if (nextItem == null)
            {
                return Tuple.Create(default(GridViewRowItem), requiresScrolling);
            }

            // A null row means the next item has no realized container because it is scrolled out
            // of view. The item is scrolled in asynchronously and Move is replayed from the
            // callback, so the returned cell is null and the flag tells the caller a move is still
            // pending.
            GridViewRowItem nextRow = this.GetRowForItem(nextItem);
            if (nextRow == null)
            {
                requiresScrolling = true;
                this.ScrollIntoViewAsync(nextItem, (FrameworkElement f) => this.Move(focusNavigationDirection, null));
            }

            return Tuple.Create(nextRow, requiresScrolling);
        }

        private void RefreshVisualizedRows()
        {
            this.ItemContainerGeneratorInternal.Refresh();
        }

        internal void RaiseCurrentCellChangedEvent(GridViewCell oldCell, GridViewCell newCell)
        {
            GridViewCurrentCellChangedEventArgs args = new GridViewCurrentCellChangedEventArgs(oldCell, newCell);
            args.RoutedEvent = GridViewDataControl.CurrentCellChangedEvent;
            this.RaiseEvent(args);
        }

        internal bool CanColumnGroup(string columnName)
        {
            if (string.IsNullOrEmpty(columnName))
            {
                return false;
            }

            foreach (var column in this.Columns)
            {
                GridViewBoundColumnBase c = column as GridViewBoundColumnBase;
                if (c != null && c.GetDataMemberName() == columnName)
                {
                    return c.CanGroup();
                }
            }

            return false;
        }

        #endregion

        #region Columns

        /// <summary>
        /// This method changes the current position of a column in the ordered sequence of columns
        /// in the GridView control. This method is not reversible and has to be called manually, or
        /// using AllowColumnReordering built-in capability.
        /// </summary>
        /// <param name="oldIndex">The index of the moved column before the change</param>
        /// <param name="newIndex">The new index of the column</param>
        public void ReorderColumns(int oldIndex, int newIndex)
        {
            if (this.Columns.Count == 0)
            {
                return;
            }

            if (oldIndex != newIndex)
            {
                // If no column is found at oldIndex, the event is not raised, but rows are still
                // rearranged and the frozen count is still adjusted.
                GridViewColumn column = this.InternalColumns.ColumnFromDisplayIndex(oldIndex);

                if (column != null)
                {
                    column.DisplayIndex = newIndex;
                    GridViewColumnEventArgs args = new GridViewColumnEventArgs(column);
                    this.OnColumnReordered(args);
                }

                this.InvalidateInternalRowsArrange();
                // The frozen count is adjusted after the display index changes and uses the
                // indices as they were passed in.
                UpdateFrozenColumnsCount(oldIndex, newIndex);
            }
        }

        /// <summary>
        /// Occurs when the user initiates column reordering via the GridView UI.
        /// </summary>
        public event EventHandler<ColumnReorderingEventArgs> ColumnReordering
        {
            add
            {
                this.AddHandler(ColumnReorderingEvent, value);
            }
            remove
            {
                this.RemoveHandler(ColumnReorderingEvent, value);
            }
        }

        /// <summary>
        /// Occurs when a column has changed its position in the ordered sequence of
        /// columns as a result of the user reordering the column via the UI.
        /// </summary>
        public event EventHandler<GridViewColumnEventArgs> ColumnReordered;

        /// <summary>
        /// Raises the ColumnReordered event.
        /// </summary>
        protected internal virtual void OnColumnReordered(GridViewColumnEventArgs e)
        {
            if (ColumnReordered != null)
            {
                ColumnReordered(this, e);
            }
        }

        #endregion

        #region New item row

        internal bool ShowInsertRowIfNeeded()
        {
            if (this.Items.CollectionView == null)
            {
                // Items source is empty.
                return false;
            }

            if (this.IsReadOnly || this.NewRow == null)
            {
                return false;
            }

            var newItem = this.CreateNewItem();

            if (newItem != null)
            {
                if (!this.IsNewRowVisible)
                {
                    // With no visible new row, a fixed-size source or a failed add moves the new
                    // row to the top. Otherwise the added item is scrolled into view at Render
                    // priority and its row enters edit mode once realized; both the success and
                    // failure callbacks clear insertNewItemIsInProgress.
                    if (this.IsSourceCollectionFixedSize || !this.dataAddedSuccessfully)
                    {
                        this.NewRowPosition = GridViewNewRowPosition.Top;
                    }
                    else
                    {
                        Action<FrameworkElement> showInsertRowEditorAction = delegate(FrameworkElement element) { ((GridViewRow)element).BeginEdit(); this.insertNewItemIsInProgress = false; };
                        this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action<object, GridViewColumn, Action<FrameworkElement>, Action>(ScrollIntoViewAsync), newItem, this.CurrentColumn, showInsertRowEditorAction, new Action(() => { this.insertNewItemIsInProgress = false; }));
                        return true;                        
                    }
                }

                // This re-checks visibility because setting NewRowPosition above may have made the
                // new row visible.
                if (this.IsNewRowVisible && this.NewRow != null)
                {
                    this.NewRow.Item = newItem;
                    this.NewRow.DataContext = newItem;
                    this.SubscribeForEvents(newItem, this.NewRow);

                    this.NewRow.BeginEdit();
                }               
            }

            return false;
        }

        internal object CreateNewItem()
        {
            var eventArgs = new GridViewAddingNewEventArgs(this);
            this.OnAddingNewDataItem(eventArgs);
            if (eventArgs.Cancel)
            {
                return null;
            }

            object createdNewItem = eventArgs.NewObject;

            // Notifications are suspended only when the visible new row hosts the item, presumably
            // so that adding it does not also produce a regular data row.
            if (this.IsNewRowVisible)
            {
                this.Items.SuspendNotifications();
            }

            if (createdNewItem == null)
            {
                createdNewItem = this.Items.AddNew();
                // AddNew with no argument reports success only by returning a non-null item; the
                // overload that takes an item reports success as a bool.
                this.dataAddedSuccessfully = createdNewItem != null;
            }
            else
            {
                this.dataAddedSuccessfully = this.Items.AddNew(createdNewItem);
            }

            // For a child table, each relation field of the new item is set from the parent row's
            // item, so the new child stays linked to its parent.
            if (createdNewItem != null && this.ParentRow != null
                  && this.TableDefinition.Relation is TableRelation)
            {
                TableRelation relation = (TableRelation)this.TableDefinition.Relation;
                foreach (FieldDescriptorNamePair fields in relation.FieldNames)
                {
                    this.SetForeignKey(createdNewItem, fields);
                }
            }

            return createdNewItem;
        }

        private void SetForeignKey(object data, FieldDescriptorNamePair fields)
        {
            object parentKeyValue = ObjectDataBinder.GetValue(ParentRow.Item, fields.ParentFieldDescriptorName);
            bool setValue = false;

            // Handle DataRowViews and DataRows the same because the PropertyDescriptor
            // cannot be used to set the value - column caption is used instead of name.
            var dataRow = data as System.Data.DataRow;
            // DataRow values are matched by DataColumn.ColumnName rather than through a
            // PropertyDescriptor. If no column matches, the code falls back to the descriptor
            // lookup below.
            if (dataRow != null)
            {
                foreach (System.Data.DataColumn col in dataRow.Table.Columns)
                {
                    if (col.ColumnName == fields.ChildFieldDescriptorName)
                    {
                        dataRow[col] = parentKeyValue;
                        setValue = true;
                        break;
                    }
                }
            }

            // For all other types - use PropertyDescriptors.
            if (!setValue)
            {
                foreach (var prop in TypeDescriptor.GetProperties(data))
                {
                    if (((PropertyDescriptor)prop).Name == fields.ChildFieldDescriptorName)
                    {
                        // This will work even for PropertyDescriptors which have a property with 
                        // differnt name, name not used.
                        ((PropertyDescriptor)prop).SetValue(data, parentKeyValue);
                        break;
                    }
                }
            }
        }

        #endregion

        private void UpdateFrozenColumnsCount(int oldIndex, int newIndex)
        {
            // Moving a column from the unfrozen part into the frozen part grows the frozen count
            // by one, and moving it out shrinks the count. For example, with FrozenColumnCount 2,
            // moving index 4 to 0 makes the count 3.
            if (newIndex < this.FrozenColumnCount && oldIndex >= this.FrozenColumnCount)
            {
                this.FrozenColumnCount += 1;
            }

            if (newIndex >= this.FrozenColumnCount && oldIndex < this.FrozenColumnCount)
            {
                this.FrozenColumnCount -= 1;
            }
        }

        private void RefreshInternalScrollHost()
        {
            if (this.InternalScrollHost != null)
            {
                // The scroll host is invalidated at ApplicationIdle so the work runs after pending
                // layout and input have been processed.
                this.Dispatcher.BeginInvoke((Action)this.InternalScrollHost.InvalidateMeasure, DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke((Action)this.InternalScrollHost.InvalidateArrange, DispatcherPriority.ApplicationIdle);
                this.Dispatcher.BeginInvoke((Action)this.InternalScrollHost.InvalidateScrollInfo, DispatcherPriority.ApplicationIdle);
            }
        }

        #region Hierarchy Expansion

        /// <summary>
        /// Expands the current hierarchy item.
        /// </summary>
        public void ExpandHierarchyItem(object hierarchyItem)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, true, false);
        }

        /// <summary>
        /// Expands the current hierarchy item.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties. 
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void ExpandHierarchyItem(object hierarchyItem, bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, true, preserveLocalSettings);
        }

        /// <summary>
        /// Collapses the current hierarchy item.
        /// </summary>
        public void CollapseHierarchyItem(object hierarchyItem)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, false, false);
        }

        /// <summary>
        /// Collapses the current hierarchy item.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties.
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void CollapseHierarchyItem(object hierarchyItem, bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemExpandState(hierarchyItem, false, preserveLocalSettings);
        }

        /// <summary>
        /// Gets the expanded state of the specified item.
        /// </summary>
        /// <param name="item">The item which expanded state should be tested.</param>
        /// <returns></returns>
        public bool IsExpanded(object item)
        {
            var group = item as IGroup;
            if (group != null)
            {
                // Groups are checked through the IsExpanded overload that takes an IGroup.
                return IsExpanded(group);
            }

            object isExpanded = null;
            this.ItemStorage.TryGetValue(item, GridViewRow.IsExpandedProperty, out isExpanded);
            // An item with no stored IsExpanded value counts as collapsed.
            if (isExpanded == null)
            {
                return false;
            }

            return (bool)isExpanded;
        }

        internal virtual void ToggleHierarchyItemExpandState(object hierarchyItem, bool newState, bool preserveLocalSettings)
        {
            GridViewRow row = this.GetRowForItem(hierarchyItem);
    
            // The raise method's return value is used as a cancel flag: expansion is toggled only
            // when it returns false.
            if (!this.RaiseRowIsExpandedChanging(row))
            {
                this.ToggleHierarchyItemExpandStateCore(hierarchyItem, newState, preserveLocalSettings);
            }          
        }

        internal virtual void ToggleHierarchyItemExpandStateCore(object hierarchyItem, bool newState, bool preserveLocalSettings)
        {
            GridViewRow row = this.GetRowForItem(hierarchyItem);
            // With preserveLocalSettings, expandability comes from a RowStyle or RowStyleSelector
            // setter and falls back to true; otherwise it is forced to true. GetRowIsExpandable
            // never returns null, so the row's own IsExpandable is never used as a fallback here.
            bool? hierarchyItemIsExpandableObject = preserveLocalSettings ? this.GetRowIsExpandable(hierarchyItem) : (bool?)true;

            bool? shouldSet;

            if (row != null)
            {
                hierarchyItemIsExpandableObject = hierarchyItemIsExpandableObject.HasValue ? hierarchyItemIsExpandableObject : row.IsExpandable;
                shouldSet = hierarchyItemIsExpandableObject;
                // The row's properties, and IsExpanded in ItemStorage below, are written only when
                // the item is expandable. IsExpandable itself is always stored, so row containers
                // realized later pick up the state.
                if (shouldSet.GetValueOrDefault() && shouldSet.HasValue)
                {
                    row.SetValue(GridViewRow.IsExpandableProperty, hierarchyItemIsExpandableObject);
                    row.SetValue(GridViewRow.IsExpandedProperty, newState);
                }
            }

            this.ItemStorage.SetValue(hierarchyItem, GridViewRow.IsExpandableProperty, hierarchyItemIsExpandableObject);

            bool? hierarchyItemIsExpandable = hierarchyItemIsExpandableObject;
            if (hierarchyItemIsExpandable.GetValueOrDefault() && hierarchyItemIsExpandable.HasValue)
            {
                this.ItemStorage.SetValue(hierarchyItem, GridViewRow.IsExpandedProperty, newState);
            }
        }

        private bool? GetRowIsExpandable(object item)
        {
            if (this.RowStyle != null)
            {
                bool? expandable = GetRowIsExpandableFromStyle(this.RowStyle, item);
                return expandable.HasValue ? expandable : true;
            }

            if (this.RowStyleSelector != null)
            {
                Style style = this.RowStyleSelector.SelectStyle(item, null);
                bool? expandable = GetRowIsExpandableFromStyle(style, item);

                return expandable.HasValue ? expandable : true;
            }

            return true;
        }

        private static bool? GetRowIsExpandableFromStyle(Style style, object item)
        {
            if (style != null)
            {
                // Only the first IsExpandable setter in the style is read. A Binding is evaluated
                // against the item, and a value that is not a bool gives null.
                Setter setter = style.Setters.OfType<Setter>().Where(x => x.Property == GridViewRow.IsExpandableProperty).FirstOrDefault();
            
                if (setter != null)
                {
                    Binding binding = setter.Value as Binding;
                    if (binding != null)
                    {
                        return BindingExpressionHelper.GetValue(item, binding) as bool?;
                    }

                    return setter.Value as bool?;
                }
            }

            return null;
        }

        /// <summary>
        /// Expands all hierarchy items.
        /// </summary>
        public void ExpandAllHierarchyItems()
        {
            this.ToggleHierarchyItemsExpandState(true, false);
        }

        /// <summary>
        /// Expands all hierarchy items.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties. 
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void ExpandAllHierarchyItems(bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemsExpandState(true, preserveLocalSettings);
        }

        /// <summary>
        /// Collapses all hierarchy items.
        /// </summary>
        public void CollapseAllHierarchyItems()
        {
            this.ToggleHierarchyItemsExpandState(false, false);
        }

        /// <summary>
        /// Collapses all hierarchy items.
        /// </summary>
        /// <param name="preserveLocalSettings">True to set the <see cref="GridViewRow.IsExpandableProperty"/> and the <see cref="GridViewRow.IsExpandedProperty"/> attached properties. 
        /// False to use values generated from the local GridViewDataControl DetailsTemplate.</param>
        public void CollapseAllHierarchyItems(bool preserveLocalSettings)
        {
            this.ToggleHierarchyItemsExpandState(false, preserveLocalSettings);
        }

        internal virtual void ToggleHierarchyItemsExpandState(bool isExpanded, bool preserveLocalSettings)
        {
            // When grouping, the leaves of the groups are toggled, so every data item is reached.
            IEnumerable collection = this.IsGrouping ? this.Groups.Leaves() : this.Items;

            foreach (var childItem in collection)
            {
                this.ToggleHierarchyItemExpandState(childItem, isExpanded, preserveLocalSettings);
            }
        }

        #endregion

        #region Protected Methods

        /// <summary>
        /// Overrides the OnMouseLeftButtonDown method to mark the event as handled for the hierarchical rows.
        /// </summary>
        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            this.FocusIfNeeded();
            // In a nested child grid the click is marked handled so that the parent grid does not
            // process it as well.
            if (this.ParentRow != null)
            {
                e.Handled = true;
            }
        }

        private void FocusIfNeeded()
        {
            if (!this.IsKeyboardFocusWithin)
            {
                this.Focus();
            }
        }

        private void OnAnyMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.SelectionDrag.End();
            if (this.ParentRow != null)
            {
                e.Handled = true;
            }
        }

        #endregion

        #region IScrollingServiceCore and IScrollingInfo members

        internal GridViewScrollViewer InternalScrollHost
        {
            get
            {
                this.EnsureInternalScrollControls();
                return this.internalScrollHost;
            }
        }

        /// <summary>
        /// Gets the internal <see cref="ScrollContentPresenter"/> used for scrolling the visual data.
        /// </summary>
        internal ScrollContentPresenter InternalScrollContentPresenter
        {
            get
            {
                this.EnsureInternalScrollControls();
                return this.internalScrollContentPresenter;
            }
        }

        internal void EnsureInternalScrollControls()
        {
            // The presenter and the scroll host are looked up lazily, from ItemsHost or, failing
            // that, from the first tracked row. A lookup through ItemsHost is accepted only when
            // the nearest enclosing GridViewDataControl is this one, so a nested grid never takes
            // its parent's scroll parts. The SizeChanged handler and the offset binding are
            // attached only once, when the field is first set.
            if (this.internalScrollContentPresenter == null)
            {
                if (this.ItemsHost != null)
                {
                    var contentPresenter = this.ItemsHost.ParentOfType<ScrollContentPresenter>();
                    if (contentPresenter != null && contentPresenter.ParentOfType<GridViewDataControl>() == this)
                    {
                        this.internalScrollContentPresenter = contentPresenter;
                    }
                }
                else if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
                {
                    GridViewRowItem row = this.rowTrackingRoot.First();
                    this.internalScrollContentPresenter = row.ParentOfType<ScrollContentPresenter>();
                }

                if (this.internalScrollContentPresenter != null)
                {
                    this.internalScrollContentPresenter.SizeChanged += this.OnInternalScrollContentPresenterSizeChanged;
                }
            }

            if (this.internalScrollHost == null)
            {
                if (this.ItemsHost != null)
                {
                    var scrollHost = this.ItemsHost.ParentOfType<GridViewScrollViewer>();
                    if (scrollHost != null && scrollHost.ParentOfType<GridViewDataControl>() == this)
                    {
                        this.internalScrollHost = scrollHost;
                    }
                }
                else if (this.rowTrackingRoot != null && this.rowTrackingRoot.Count > 0)
                {
                    GridViewRowItem row = this.rowTrackingRoot.First();
                    this.internalScrollHost = row.ParentOfType<GridViewScrollViewer>();
                }

                if (this.internalScrollHost != null)
                {
                    var binding = new Binding("ContentHorizontalOffset");
                    binding.Source = this.internalScrollHost;
                    this.SetBinding(GridViewDataControl.HorizontalScrollOffsetProperty, binding);
                }
            }
        }

        private object OnDelayedViewportWidthChanged(object args)
        {
            // Returns early if the pending change has already been handled.
            if (!this.viewportWidthChangeNotificationPending)
            {
                return null;
            }

            double difference = this.finalViewportWidth - this.originalViewportWidth;
            if (!DoubleUtil.AreClose(difference, 0))
            {
                this.NotifyPropertyChanged(this, "ViewportWidth", default(DependencyPropertyChangedEventArgs), UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter | UpdateTarget.CellsPresenter);
                double ActualViewportWidth = this.finalViewportWidth;
                // Columns are sized against the viewport width minus the cells panel's horizontal
                // offset. For example, a final width of 750 with an offset of 30 leaves 720.
                ActualViewportWidth -= this.CellsPanelHorizontalOffset;
                this.InternalColumns.SetColumnWidthsOnAvailableSpaceChange(difference, ActualViewportWidth);
                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.InvalidateMeasure();
                }                
            }

            // The flag is cleared even when there was no net change, so the next size change
            // schedules a new pass.
            this.viewportWidthChangeNotificationPending = false;

            return null;
        }

        private static void OnNotifyHorizontalOffsetPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((GridViewDataControl)d).NotifyPropertyChanged(d, e, UpdateTarget.ColumnCollection | UpdateTarget.ColumnHeadersPresenter | UpdateTarget.CellsPresenter);
        }

        internal double HorizontalScrollOffset
        {
            get
            {
                return (double)this.GetValue(GridViewDataControl.HorizontalScrollOffsetProperty);
            }
        }

        internal void OnViewportSizeChanged(Size oldSize, Size newSize)
        {
            // While column widths are still being calculated, the resize is ignored because that
            // pass will use the new size anyway.
            if (this.InternalColumns.ColumnWidthsCalculationPending)
            {
                // we will calculate all coulmns with all new sizes when the layout is updated
                return;
            }

            double difference = newSize.Width - oldSize.Width;

            if (!DoubleUtil.AreClose(difference, 0))
            {
                this.finalViewportWidth = newSize.Width;
                // Several size changes before the dispatcher runs are folded into one. The
                // original width is kept from the first change and the final width from the
                // latest. For example, 800 to 780 to 750 gives one adjustment with a difference of
                // -50.
                if (!this.viewportWidthChangeNotificationPending)
                {
                    this.originalViewportWidth = oldSize.Width;
                    this.Dispatcher.BeginInvoke(new DispatcherOperationCallback(this.OnDelayedViewportWidthChanged), DispatcherPriority.Loaded, this);
                    this.viewportWidthChangeNotificationPending = true;
                }
            }
        }

        #endregion

        #region Column Resize event

        public event EventHandler<ColumnWidthChangedEventArgs> ColumnWidthChanged
        {
            add
            {
                this.AddHandler(GridViewDataControl.ColumnWidthChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.ColumnWidthChangedEvent, value);
            }
        }

        internal void RaiseColumnWidthChanged(GridViewColumn column, GridViewLength originalLength, GridViewLength currentLength)
        {
            ColumnWidthChangedEventArgs args = new ColumnWidthChangedEventArgs(GridViewDataControl.ColumnWidthChangedEvent, column, originalLength, currentLength);
            this.RaiseEvent(args);
        }

        #endregion

        #region Column Resizing

        public event EventHandler<ColumnWidthChangingEventArgs> ColumnWidthChanging
        {
            add
            {
                this.AddHandler(GridViewDataControl.ColumnWidthChangingEvent, value);
            }
            remove
            {
                this.RemoveHandler(GridViewDataControl.ColumnWidthChangingEvent, value);
            }
        }

        #endregion
    }
}
