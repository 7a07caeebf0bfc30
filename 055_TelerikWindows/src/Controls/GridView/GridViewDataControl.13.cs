namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Data;
    using Telerik.Windows.Data;

    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        /// <summary>
        /// Occurs when a cell is being prepared for edit.
        /// </summary>
        public event EventHandler<GridViewPreparingCellForEditEventArgs> PreparingCellForEdit
        {
            // The add accessor retries Delegate.Combine until Interlocked.CompareExchange finds
            // the field unchanged, so a subscription made at the same moment on another thread is
            // never lost.
            add
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.je;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Combine(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.je, newHandler, handler));
            }

            // The remove accessor uses the same compare-and-swap loop; removing a handler that was
            // never added leaves the delegate unchanged.
            remove
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.je;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Remove(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.je, newHandler, handler));
            }
        }

        /// <summary>
        /// Occurs when a cell has been prepared for edit.
        /// </summary>
        public event EventHandler<GridViewPreparingCellForEditEventArgs> PreparedCellForEdit
        {
            // The same lock-free add pattern as PreparingCellForEdit, applied to the field behind
            // PreparedCellForEdit.
            add
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.jf;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Combine(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.jf, newHandler, handler));
            }

            remove
            {
                EventHandler<GridViewPreparingCellForEditEventArgs> handler;
                EventHandler<GridViewPreparingCellForEditEventArgs> newHandler;
                do
                {
                    handler = this.jf;
                    newHandler = (EventHandler<GridViewPreparingCellForEditEventArgs>)Delegate.Remove(handler, value);
                }
                while (handler != Interlocked.CompareExchange<EventHandler<GridViewPreparingCellForEditEventArgs>>(ref this.jf, newHandler, handler));
            }
        }

        /// <summary>
        /// Sets each bound column's SortingState from the descriptors in SortDescriptors, and skips
        /// columns with custom sorting, which manage their own state.
        /// </summary>
        private void UpdateDataColumnSortStatesOnRefresh()
        {
            var sortableColumns = this.Columns.OfType<GridViewBoundColumnBase>().Where(c => !c.IsCustomSortingEnabled);

            foreach (GridViewBoundColumnBase column in sortableColumns)
            {
                // A ColumnSortDescriptor that targets this column wins over a plain SortDescriptor
                // on the same data member, because it is concatenated first and FirstOrDefault
                // takes the first match.
                ISortDescriptor descriptor = (from sd in this.SortDescriptors.OfType<ColumnSortDescriptor>().Where(sd => sd.Column == column).Cast<ISortDescriptor>()
                                              .Concat(this.SortDescriptors.OfType<SortDescriptor>().Where(sd => sd.Member == column.GetDataMemberName()).Cast<ISortDescriptor>())
                                              select sd).FirstOrDefault();

                if (descriptor != null)
                {
                    column.SortingState = descriptor.SortDirection == ListSortDirection.Ascending ? SortingState.Ascending : SortingState.Descending;
                }
                else
                {
                    // A column with no matching descriptor is reset, so stale arrows do not
                    // survive a refresh.
                    column.SortingState = SortingState.None;
                }
            }
            this.UpdateColumnSortIndexes();
        }

        /// <summary>
        /// Clears the sort state of every column except the one being sorted, which keeps the
        /// single-column case showing one arrow.
        /// </summary>
        private void UpdateColumnSortStatesOnRefresh(GridViewSortingEventArgs sortingArgs)
        {
            IEnumerable<GridViewColumn> sortedColumns = this.Columns.OfType<GridViewColumn>().Where(c => c != sortingArgs.Column);

            foreach (var item in sortedColumns)
            {
                item.SortingState = SortingState.None;
            }
            this.UpdateColumnSortIndexes();
        }

        /// <summary>
        /// Order matters here: other columns are reset first, then the target column gets its new
        /// state, so the reset pass cannot overwrite the new state.
        /// </summary>
        private void UpdateColumnSortStatesOnSort(GridViewSortingEventArgs sortingArgs)
        {
            // A multi-column sort keeps the other columns' states; only a single-column sort that
            // was not cancelled clears them.
            if (!sortingArgs.Cancel && !sortingArgs.IsMultipleColumnSorting)
            {
                this.UpdateColumnSortStatesOnRefresh(sortingArgs);
                this.UpdateDataColumnSortStatesOnRefresh();
            }
            
            // Even a cancelled sort applies NewSortingState when a handler set a custom state
            // explicitly.
            if (!sortingArgs.Cancel || sortingArgs.IsCustomNewSortingStateSet)
            {
                sortingArgs.Column.SortingState = sortingArgs.NewSortingState;
            }

            this.UpdateColumnSortIndexes();
        }

        /// <summary>
        /// SortingIndex is the zero-based position of a column's ColumnSortDescriptor in
        /// SortDescriptors, shown only when more than one such descriptor exists. For example, with
        /// descriptors for B then A, B gets 0, A gets 1, and every other column gets -1.
        /// </summary>
        private void UpdateColumnSortIndexes()
        {
            List<ColumnSortDescriptor> sortDescriptorList = this.SortDescriptors.OfType<ColumnSortDescriptor>().ToList();

            // A single sorted column gets no index, since the position would carry no information.
            if (sortDescriptorList.Count() > 1 && this.ShowColumnSortIndexes)
            {
                foreach (var column in this.Columns)
                {
                    // SingleOrDefault throws if two descriptors point to the same column, so the
                    // code assumes at most one descriptor per column.
                    var descriptor = sortDescriptorList.SingleOrDefault(c => c.Column == column);
                    if (descriptor != null)
                    {
                        column.SortingIndex = sortDescriptorList.IndexOf(descriptor);
                    }
                    else
                    {
                        column.SortingIndex = -1;
                    }
                }
            }
            else
            {
                foreach (var column in this.Columns)
                {
                    column.SortingIndex = -1;
                }
            }
        }

        #region Cell edit and selection management
        /// <summary>
        /// Gets or sets a value indicating whether to show column sort indexes in the GridViewDataControl.
        /// </summary>   
        public bool ShowColumnSortIndexes
        {
            get
            {
                return this.showColumnSortIndexes;
            }
            // Indexes are recalculated only when the value actually changes.
            set
            {
                if (this.showColumnSortIndexes != value)
                {
                    this.showColumnSortIndexes = value;
                    this.UpdateColumnSortIndexes();
                }
            }
        }

        /// <summary>
        /// Gets the row that is in edit mode.
        /// </summary>
        public GridViewRow RowInEditMode
        {
            get
            {
                return this.rowInEditMode;
            }

            // Assigning a row also puts its item into edit through Items.EditItem, unless a new
            // item is being added, which is already in its own add transaction. Assigning null
            // does not end any edit.
            internal set
            {
                this.rowInEditMode = value;

                if (this.rowInEditMode != null)
                {
                    var item = this.rowInEditMode.Item;
                    if (!this.Items.IsAddingNew)
                    {
                        this.Items.EditItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Returns true when focus may move on. It returns false when the cell refuses to commit,
        /// or when validation fails and focus is sent back to the cell. A null cell or a grid not
        /// in edit mode counts as success.
        /// </summary>
        internal bool CommitCellEdit(GridViewCell currentCell, bool isLeavingRow)
        {
            bool canContinueEdit = true;
            if (currentCell == null)
            {
                return true;
            }

            if (!currentCell.CanCommitEdit())
            {
                return false;
            }

            if (!CalculateIsInEditMode(currentCell))
            {
                return true;
            }
            // Validation runs only once per edit; ValidationPassed skips it when it already
            // succeeded.
            if (!currentCell.ValidationPassed && currentCell.IsInEditMode)
            {
                canContinueEdit = PerformCellValidation(currentCell);
            }

            if (canContinueEdit)
            {
                // Resets the flag so the next edit of this cell validates again.
                currentCell.ValidationPassed = false;
                if (currentCell.IsInEditMode)
                {
                    PerformCellEditEnded(currentCell);
                }

                // This repeats the outer check, so the row is ended only on leaving the row and
                // only after a successful cell commit.
                if (canContinueEdit)
                {
                    if (isLeavingRow)
                    {
                        canContinueEdit = canContinueEdit && this.PerformRowEditEnded(currentCell);
                    }
                }

                // Clears the cached editor controls now that the edit is committed.
                this.FocusableControls = null;
            }
            else
            {
                ReturnFocusToInvalidCell(currentCell);

                // Marks the editor invalid only when the cell has no data errors of its own;
                // otherwise those errors already drive the error display.
                if (!currentCell.HasErrors())
                {
                    currentCell.EditorPresenter.IsContentValid = false;
                }
            }

            return canContinueEdit;
        }

        /// <summary>
        /// The owning grid's edit state takes precedence over the cell's own flag. The cell flag is
        /// used only when the cell has no parent grid.
        /// </summary>
        private static bool CalculateIsInEditMode(GridViewCell currentCell)
        {
            GridViewDataControl parentDataControl = currentCell.ParentDataControl;
            if (parentDataControl != null)
            {
                return parentDataControl.IsInEditMode;
            }
            return currentCell.IsInEditMode;
        }

        /// <summary>
        /// An invalid cell does not raise CellEditEnded. Instead its row is flagged as having
        /// invalid cells and focus returns to the cell.
        /// </summary>
        private static bool PerformCellEditEnded(GridViewCell currentCell)
        {
            bool isValid = currentCell.IsValid;
            if (isValid)
            {
                currentCell.RaiseCellEditEndedEvent(GridViewEditAction.Commit);
                currentCell.CellValueIsChanged = false;
            }
            else
            {
                SetIsContentValidToRow(currentCell.ParentRow as GridViewRow, false);
                ReturnFocusToInvalidCell(currentCell);
            }

            return isValid;
        }

        /// <summary>
        /// Validates the row and commits it when valid. When the commit fails and InEditMode
        /// validation is on, it re-enters edit on an editable cell so the user can correct the
        /// data.
        /// </summary>
        private bool PerformRowEditEnded(GridViewCell currentCell)
        {
            bool canContinueEdit = true;
            GridViewRow row = currentCell.ParentRow as GridViewRow;
            if (row != null)
            {
                // This must run before reading row.IsValid, which this validation updates.
                bool rowValidationPassed = this.PerformRowValidation(row);

                canContinueEdit = row.IsValid;
                if (canContinueEdit)
                {
                    row.SetOutOfEditMode();
                    canContinueEdit = CommitCurrentEdit(row);
                }

                if (!canContinueEdit)
                {
                    if (ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
                    {
                        if (rowValidationPassed)
                        {
                            GridViewCell cellToBeginEdit = currentCell;
                            // If the current cell's column cannot edit this item, the first
                            // editable cell is chosen instead, falling back to the current cell.
                            if (!currentCell.Column.CanEdit(currentCell.DataContext) && row.Cells.Count > 0)
                            {
                                cellToBeginEdit = row.Cells.OfType<GridViewCell>().FirstOrDefault(c => c.Column.CanEdit(currentCell.DataContext)) ?? currentCell;
                            }

                            bool shouldBeginEdit = true;
                            // A target column that does not validate in edit mode cannot keep the
                            // row open, so the row is committed and leaving is allowed.
                            if (cellToBeginEdit.DataColumn != null && !cellToBeginEdit.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
                            {
                                shouldBeginEdit = false;

                                row.SetOutOfEditMode();
                                this.CommitCurrentEdit(row);


                                canContinueEdit = true;
                            }

                            if (shouldBeginEdit && !cellToBeginEdit.IsInEditMode)
                            {
                                cellToBeginEdit.SetFocus();
                                this.BeginEdit(cellToBeginEdit);
                            }
                        }
                    }
                    else
                    {
                        // Without InEditMode validation, the row is forced out of edit and
                        // committed, whatever the result.
                        row.SetOutOfEditMode();
                        this.CommitCurrentEdit(row);

                        canContinueEdit = true;
                    }
                }
            }

            return canContinueEdit;
        }

        internal static void SetIsContentValidToRow(GridViewRow parentRow, bool isValid)
        {
            if (parentRow != null)
            {
                parentRow.HasInvalidCells = !isValid;
            }
        }

        /// <summary>
        /// Focus is posted to the dispatcher so it is applied after the current focus change
        /// finishes; setting it synchronously would be overridden. Nothing is posted when the
        /// editor already has focus.
        /// </summary>
        internal static void ReturnFocusToInvalidCell(GridViewCell cell)
        {
            UIElement elementToFocus = cell.EditorPresenter.Content as UIElement;
            if (FocusManagerHelper.GetFocusedElement(cell) != elementToFocus)
            {
                cell.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        if (elementToFocus != default(UIElement))
                        {
                            elementToFocus.Focus();
                        }
                    }));
            }
        }

        internal bool IsTabNavigation { get; set; }

        internal static bool PerformCellValidation(GridViewCell cell)
        {
            if (!cell.IsInEditMode)
            {
                return true;
            }

            return ValidateCell(cell);
        }

        /// <summary>
        /// Runs CellValidating first, writes the editor value to the source only when the value is
        /// valid and changed or a CellEditTemplate is used, then merges data errors and raises
        /// CellValidated.
        /// </summary>
        private static bool ValidateCell(GridViewCell cell)
        {
            var validatingEventArgs = RaiseCellValidatingEvent(cell);
            bool contentIsValid = validatingEventArgs.IsValid;

            cell.EditorPresenter.IsContentValid = contentIsValid;
            cell.EditorPresenter.ErrorMessage = contentIsValid ? null : validatingEventArgs.ErrorMessage;
            cell.EditorPresenter.ChangeVisualState();

            cell.IsValid = contentIsValid;

            IList<string> errors = null;

            if (contentIsValid)
            {
                bool updateSource = false;

                // With a custom edit template the value is always pushed, because change detection
                // against OldValue does not apply there.
                if (cell.Column != null && cell.Column.CellEditTemplate != null)
                {
                    updateSource = true;
                }

                object newValue = GetNewValueFromCellEditor(cell);
                // The |= keeps the changed flag set across repeated validations within one edit.
                cell.CellValueIsChanged |= !object.Equals(cell.OldValue, newValue);
                if (!updateSource && cell.CellValueIsChanged)
                {
                    updateSource = true;
                }

                if (updateSource)
                {
                    errors = cell.UpdateSourceWithEditorValue();
                }
            }
            else
            {
                // A value rejected by CellValidating is never written to the source, and
                // CellValidated is not raised.
                return contentIsValid;
            }

            var validationResult = new GridViewCellValidationResult();

            if ((cell.DataColumn != null) && cell.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
            {
                // Data errors are read from the cell only when UpdateSourceWithEditorValue
                // returned none.
                if (errors == null)
                {
                    errors = new List<string>();
                    foreach (var item in cell.GetDataErrors())
                    {
                        errors.Add(item.ToString());
                    }
                }

                if ((errors != null) && errors.Count > 0)
                {
                    var messages = errors.Select(r => r).ToArray();
                    // Multiple errors are shown as one message, one per line; for example, two
                    // errors produce "a" and "b" on two lines.
                    var message = string.Join(Environment.NewLine, messages);
                    validationResult.ErrorMessage = message;
                    validationResult.PropertyName = cell.DataColumn.GetDataMemberName();

                    if (!cell.HasErrors())
                    {
                        cell.EditorPresenter.ErrorMessage = message;
                    }
                    contentIsValid = false;
                }
            }

            var validatedEventArgs = new GridViewCellValidatedEventArgs(CellValidatedEvent, validationResult, cell, cell.EditorPresenter.Content);
            if (cell.ParentDataControl != null)
            {
                cell.ParentDataControl.RaiseEvent(validatedEventArgs);
            }
            // A handler that marks CellValidated as handled takes over the tooltip and row error
            // state.
            if (!validatedEventArgs.Handled)
            {
                UpdateCellAndRowValidationStates(contentIsValid, cell, validationResult);
            }

            return contentIsValid;
        }

        private static void UpdateCellAndRowValidationStates(bool contentIsValid, GridViewCell cell, GridViewCellValidationResult validationResult)
        {
            if (contentIsValid)
            {
                cell.RestoreOriginalToolTip();
                cell.Errors = null;

                if (cell.ParentDataControl != null && cell.ParentDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
                {
                    GridViewRow row = cell.ParentRow as GridViewRow;
                    if (row != null)
                    {
                        // The row flag is recomputed from every cell, so a row stays invalid while
                        // any other cell is still invalid.
                        row.HasInvalidCells = row.Cells.OfType<GridViewCell>().Any(c => !c.IsValid);
                    }
                }
            }
            else
            {
                ToolTipService.SetToolTip(cell, validationResult.ErrorMessage);
            }
        }

        private static GridViewCellValidatingEventArgs RaiseCellValidatingEvent(GridViewCell cell)
        {
            var newValue = GetNewValueFromCellEditor(cell);

            var validatingArgs = new GridViewCellValidatingEventArgs(cell, cell.ParentRow, CellValidatingEvent, cell.Value, newValue);
            validatingArgs.EditingElement = cell.GetEditingElement();

            if (cell.ParentDataControl != null)
            {
                cell.ParentDataControl.RaiseEvent(validatingArgs);
            }

            // Focus is kept on a cell that a handler rejected.
            if (!validatingArgs.IsValid)
            {
                cell.SetFocus();
            }

            return validatingArgs;
        }

        /// <summary>
        /// Returns null outside edit mode. Otherwise it prefers the typed conversion and falls back
        /// to the raw editor value.
        /// </summary>
        private static object GetNewValueFromCellEditor(GridViewCell cell)
        {
            object newValue = null;
            if (cell.IsInEditMode)
            {
                if (!cell.TryConvertValueFromEditor(out newValue))
                {
                    newValue = cell.GetNewValueFromEditor();
                }
            }

            return newValue;
        }

        /// <summary>
        /// Gets a value indicating whether the passed cell belongs to a row other than the current cell's row.
        /// </summary>
        private bool LeavingRow(GridViewCellBase cell)
        {
            // With no current cell, any click counts as leaving the row, which forces a row
            // commit.
            if (cell == null || this.CurrentCell == null)
            {
                return true;
            }

            if (!GridViewRow.AreRowsTheSame(cell.ParentRow, this.CurrentCell.ParentRow))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The edit-start rules are checked in order: a CellClick trigger, then a click in the row
        /// already in edit, then a click on the current cell with the CurrentCellClick trigger.
        /// Otherwise the click only moves currency, and only when not editing.
        /// </summary>
        internal void OnCellMouseDown(GridViewCell cell, MouseButtonEventArgs args)
        {
            this.ContainsFocus = true;

            GridViewEditTriggers effectiveTriggers = cell.GetEffectiveEditTriggers();
            if (effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CellClick))
            {
                this.BeginEdit(cell, args);
                SetArgsAsHandled(args);
                return;
            }

            if (this.CurrentCell != null && !this.LeavingRow(cell) && this.IsInEditMode)
            {
                this.BeginEdit(cell, args);
                SetArgsAsHandled(args);
                return;
            }

            bool shouldBeginEdit = cell.IsCurrent && effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CurrentCellClick);
            if (shouldBeginEdit)
            {
                this.BeginEdit(cell, args);
                SetArgsAsHandled(args);
                return;
            }

            if (!this.IsInEditMode)
            {
                cell.IsCurrent = true;
            }
        }

        /// <summary>
        /// The same rules as OnCellMouseDown for touch input, which has no event args to mark
        /// handled.
        /// </summary>
        internal void OnTapDown(GridViewCell cell, Point position, int tapCount)
        {
            this.ContainsFocus = true;

            GridViewEditTriggers effectiveTriggers = cell.GetEffectiveEditTriggers();
            if (effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CellClick))
            {
                this.BeginEdit(cell);
                return;
            }

            if (this.CurrentCell != null && !this.LeavingRow(cell) && this.IsInEditMode)
            {
                this.BeginEdit(cell);
                return;
            }

            bool shouldBeginEdit = cell.IsCurrent && effectiveTriggers.IsGridViewEditTriggerSet(GridViewEditTriggers.CurrentCellClick);
            if (shouldBeginEdit)
            {
                this.BeginEdit(cell);
                return;
            }

            if (!this.IsInEditMode)
            {
                cell.IsCurrent = true;
            }
        }

        private static void SetArgsAsHandled(MouseButtonEventArgs args)
        {
            if (args != null)
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// The current cell must commit before another cell becomes current, and the row is
        /// committed too when the target is in a different row. The result is cached in
        /// contentIsValid.
        /// </summary>
        internal bool CanCellBecomeCurrent(GridViewCell cell)
        {
            this.contentIsValid = this.CommitCellEdit((GridViewCell)this.CurrentCell, this.LeavingRow(cell));
            return this.contentIsValid;
        }

        internal void OnCellEditModeChanged(GridViewCell cell, bool newIsInEditMode)
        {
            if (newIsInEditMode)
            {
                this.CurrentCellInfo = new GridViewCellInfo(cell);
                if (cell.DataColumn != null && cell.DataColumn.ItemPropertyInfo != null)
                {
                    // OldValue is read straight from the item property when possible, giving the
                    // baseline that ValidateCell compares against.
                    cell.OldValue = cell.DataColumn.ItemPropertyInfo.GetValue(cell.DataContext);
                }
                else
                {
                    cell.OldValue = cell.Value;
                }

                ((GridViewRow)cell.ParentRow).IsInEditMode = true;
            }

            cell.ChangeVisualState(false);
            cell.ToggleEditor();
        }

        internal bool ContainsFocus
        {
            get
            {
                return this.containsFocus;
            }
            set
            {
                if (this.containsFocus != value)
                {
                    this.containsFocus = value;
                    this.ChangeVisualStatesOffAllSelectedRows();
                }
            }
        }

        private void ChangeVisualStatesOffAllSelectedRows()
        {
            foreach (var row in this.ChildrenOfType<GridViewRow>().Where(r => r.IsSelected))
            {
                row.ChangeVisualState(false);
            }
        }

        protected override void OnLostFocus(RoutedEventArgs e)
        {
            this.HandleLostFocus();

            base.OnLostFocus(e);
        }

        internal void HandleLostFocus()
        {
            this.HandleLostFocus(null);
        }

        /// <summary>
        /// Ends the pending edit only when the newly focused element is outside this grid. Parent
        /// grids then check the same element, so nested grids each decide for themselves.
        /// </summary>
        internal void HandleLostFocus(DependencyObject focusedDependencyObject)
        {
            if (this.ContainsFocus)
            {
                bool handleLostFocus = true;
                if (focusedDependencyObject == null)
                {
                    // do not use FocusManager.GetFocusedElement(), because it is more robust and it is used by
                    // many GridView functions that eventually leads to VisualTreeHelper.GetParent exceptions.
                    focusedDependencyObject = FocusManagerHelper.GetFocusedElement(this) as DependencyObject;
                }

                DependencyObject parent;

                // The walk follows the visual parent and falls back to the logical Parent, so
                // popups and detached elements are still traced back to the grid.
                for (var dependencyObject = focusedDependencyObject; dependencyObject != null; dependencyObject = parent)
                {
                    if (dependencyObject == this)
                    {
                        handleLostFocus = false;
                        break;
                    }

                    parent = null;
                    try
                    {
                        parent = VisualTreeHelper.GetParent(dependencyObject);
                    }
                    catch (InvalidOperationException)
                    {
                        // There was a focused element, but it is not in the visual tree. I.e. It was removed from the tree.
                    }

                    if (parent == null)
                    {
                        var fe = dependencyObject as FrameworkElement;
                        if (fe != null)
                        {
                            parent = fe.Parent;
                        }
                    }
                }

                if (handleLostFocus)
                {
                    this.PerformLostFocus();
                }

                var parents = this.GetParents().OfType<GridViewDataControl>().ToList();

                foreach (GridViewDataControl gridViewDataControl in parents)
                {
                    gridViewDataControl.HandleLostFocus(focusedDependencyObject);
                }
            }
        }

        private void PerformLostFocus()
        {
            if (this.HasPendingEdit && this.CurrentCell != null)
            {
                this.CurrentCell.HandlePendingEditOnLostFocus();
            }

            this.ContainsFocus = false;
        }

        protected override void OnGotFocus(RoutedEventArgs e)
        {
            if (!this.ContainsFocus)
            {
                this.ContainsFocus = true;
                
                // On first focus with no current cell, the first row's first enabled cell becomes
                // current. This is skipped while grouping, where row 0 may not be a data row.
                if (this.CurrentCell == null && !this.IsGrouping)
                {
                    this.MakeFirstCellCurrent();
                    if (!GridViewCell.FocusIsInElement(this))
                    {
                        this.Focus();
                    }
                }
            }

            base.OnGotFocus(e);
        }

        /// <summary>
        /// Ends the current edit according to the lost focus action.
        /// </summary>
        internal void PerformLostFocusAction()
        {
            this.ContainsFocus = false;
            this.EndEditAccordingToLostFocusAction();
        }

        private void EndEditAccordingToLostFocusAction()
        {
            switch (this.ActionOnLostFocus)
            {
                case ActionOnLostFocus.None:
                    break;
                case ActionOnLostFocus.CommitEdit:
                    this.CommitEdit();
                    break;
                case ActionOnLostFocus.CancelEdit:
                    this.CancelEdit(GridViewEditingUnit.Row);
                    break;
            }
        }

        private void MakeFirstCellCurrent()
        {
            if (this.Items.Count > 0)
            {
                GridViewRow row = this.GetRowFromIndex(0);
                if (row != null)
                {
                    row.MakeFirstEnabledCellCurrent();
                }
            }
        }

        /// <summary>
        /// Edit mode is set only if the cell actually became current; setting IsCurrent can be
        /// refused, for example when the previous cell fails validation.
        /// </summary>
        internal static void SwitchCellToEditMode(GridViewCell cell)
        {
            if (!cell.IsCurrent)
            {
                cell.IsCurrent = true;
            }

            if (cell.IsCurrent)
            {
                cell.IsInEditMode = true;
            }
        }

        internal static GridViewEditTriggers GetAllTriggers()
        {
            GridViewEditTriggers allTriggers =
                GridViewEditTriggers.None | GridViewEditTriggers.CellClick | GridViewEditTriggers.CurrentCellClick |
                GridViewEditTriggers.F2 | GridViewEditTriggers.TextInput;
            return allTriggers;
        }

        /// <summary>
        /// Prefers the current column when it can edit the current item; otherwise it returns the
        /// first visible editable column, or null.
        /// </summary>
        internal GridViewColumn GetFirstEditableColumn()
        {
            GridViewColumn firstEditableColumn = null;
            var currentColumn = this.CurrentColumn;
            var currentItem = (this.Items != null) ? this.Items.CurrentItem : this.CurrentItem;

            if (currentColumn != null && currentColumn.CanEdit(currentItem))
            {
                firstEditableColumn = currentColumn;
            }
            else
            {
                var columns = this.Columns.Cast<GridViewColumn>();
                if (columns.Count() > 0)
                {
                    firstEditableColumn = columns.Cast<GridViewColumn>().FirstOrDefault(c => c.CanEdit(currentItem) && c.IsVisible);
                }
            }
            
            return firstEditableColumn;
        }
        #endregion

        internal void RaisePreparedCellForEdit(GridViewPreparingCellForEditEventArgs preparingCellForEditEventArgs)
        {
            if (this.jf != null)
            {
                this.jf(this, preparingCellForEditEventArgs);
            }
        }

        /// <summary>
        /// The args are returned so the caller can see what handlers changed on them.
        /// </summary>
        internal GridViewPreparingCellForEditEventArgs RaisePreparingCellForEdit(FrameworkElement editingElement)
        {
            var e = new GridViewPreparingCellForEditEventArgs(this.CurrentColumn, this.RowInEditMode, editingElement, this.editingEventArgs);
            if (this.je != null)
            {
                this.je(this, e);
            }

            return e;
        }

        /// <summary>
        /// Begins cell editing.
        /// </summary>
        /// <returns>true if the switch to edit mode is successful.</returns>
        public bool BeginEdit()
        {
            var triggers = GridViewDataControl.GetAllTriggers();
            return this.BeginEdit(triggers);
        }

        /// <summary>
        /// Begins cell editing.
        /// </summary>
        /// <param name="editEventArgs">The routed event args that should be routed to the editor.</param>
        /// <returns>true if the switch to edit mode is successful.</returns>
        public bool BeginEdit(RoutedEventArgs editEventArgs)
        {
            if (this.CurrentCell != null)
            {
                return this.BeginEdit((GridViewCell)this.CurrentCell, editEventArgs);
            }
            return false;
        }
    }
}
