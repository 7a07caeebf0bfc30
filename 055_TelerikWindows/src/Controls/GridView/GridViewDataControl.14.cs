namespace Telerik.Windows.Controls.GridView
{
    #region Using Directives

    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.Windows.Threading;
    using Telerik.Windows.Data;

    #endregion

    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, Data.IWeakEventListener<PropertyChangedEventArgs>, Data.IWeakEventListener<DataErrorsChangedEventArgs>
    {
        private bool BeginEdit(GridViewEditTriggers editTrigger)
        {
            object item = null;
            if (this.CurrentCellInfo != null)
            {
                item = this.CurrentCellInfo.Item;
            }
            else if (base.CurrentItem != null)
            {
                item = base.CurrentItem;
            }
            else if (base.SelectedItem != null)
            {
                item = base.SelectedItem;
            }

            // An item is found even for the None trigger, but editing is never started for it.
            if (editTrigger != GridViewEditTriggers.None)
            {
                this.BeginEdit(item);
                return this.IsInEditMode;
            }

            return false;
        }

        private void BeginEdit(object item)
        {
            if (item == null)
            {
                return;
            }

            GridViewColumn columnToEdit = this.GetFirstEditableColumn();
            // When a current cell exists its own edit state decides; otherwise the grid-wide flag
            // does, so a grid already editing elsewhere does not start a second edit.
            bool isInEdit = this.CurrentCell != null ? this.CurrentCell.IsInEditMode : this.IsInEditMode;
            if (!isInEdit && columnToEdit != null)
            {
                GridViewNewRow gridViewNewRow = this.RowInEditMode as GridViewNewRow;
                // A new row already in edit mode is edited directly; it is not reached by
                // scrolling to an item.
                if (gridViewNewRow != null && gridViewNewRow.IsInEditMode)
                {
                    gridViewNewRow.BeginEditByColumn(columnToEdit);
                    return;
                }

                Action<FrameworkElement> doActionOnContainer = delegate(FrameworkElement f)
                    {
                        GridViewRow row = f as GridViewRow;
                        if (row != null)
                        {
                            row.BeginEditByColumn(columnToEdit);
                        }
                    };

                // The edit starts only once the item's container exists after scrolling, so the
                // returned IsInEditMode of the caller may still be false at that point.
                this.ScrollIntoViewAsync(item, columnToEdit, doActionOnContainer);
            }
        }

        internal RoutedEventArgs EditingEventArgs
        {
            get
            {
                return this.editingEventArgs;
            }

            set
            {
                if (!Object.Equals(this.editingEventArgs, value))
                {
                    this.editingEventArgs = value;
                }
            }
        }

        internal bool BeginEdit(GridViewCell gridViewCell)
        {
            return this.BeginEdit(gridViewCell, null);
        }

        internal bool BeginEdit(GridViewCell gridViewCell, RoutedEventArgs editEventArgs)
        {
            if ((gridViewCell == null || gridViewCell.IsInEditMode) ||
                !gridViewCell.IsEnabled)
            {
                return false;
            }

            GridViewDataControl parent = gridViewCell.ParentDataControl;

            // Setting the current cell first is what makes the AreCellsTheSame check below pass;
            // if the assignment is redirected or refused, no edit starts and the method returns
            // false.
            this.CurrentCellInfo = new GridViewCellInfo(gridViewCell);

            if (gridViewCell != null && GridViewCell.AreCellsTheSame(gridViewCell, this.CurrentCellInfo))
            {
                KeyEventArgs keyEventArgs = editEventArgs as KeyEventArgs;
                // F2 starts editing only when the cell's effective edit triggers include F2; other
                // keys and a null event argument are not filtered here.
                if (keyEventArgs != null && keyEventArgs.Key == Key.F2 &&
                    !gridViewCell.GetEffectiveEditTriggers().IsGridViewEditTriggerSet(GridViewEditTriggers.F2))
                {
                    return false;
                }

                if (gridViewCell.Column != null && gridViewCell.Column.CanEdit(gridViewCell.DataContext))
                {
                    GridViewBeginningEditRoutedEventArgs args = new GridViewBeginningEditRoutedEventArgs(gridViewCell, gridViewCell.ParentRow, GridViewDataControl.BeginningEditEvent);
                    if (parent != null)
                    {
                        parent.RaiseEvent(args);
                    }

                    if (args.Cancel)
                    {
                        return false;
                    }

                    if (parent != null)
                    {
                        // fill in the initial values of the data item
                        if (gridViewCell.ParentRow != null)
                        {
                            GridViewRow parentGridViewRow = gridViewCell.ParentRow as GridViewRow;
                            if (parentGridViewRow != null)
                            {
                                // The snapshot is taken only for the first cell edited in a row;
                                // later cells in the same row reuse it, so a cancel restores the
                                // values from before the whole row edit began. It is cleared to
                                // null only after RowEditEnded is raised.
                                if (this.currentlyEditedRowOldValues == null)
                                {
                                    // Keys are property names, or the binding path when the column
                                    // has no ItemPropertyInfo; only the first column bound to a
                                    // given name contributes, so two columns on the same member
                                    // share one entry.
                                    this.currentlyEditedRowOldValues = GenerateValuesDictionary(gridViewCell.ParentRow.DataContext, parent.Columns);
                                }
                            }
                        }
                    }

                    this.editingEventArgs = editEventArgs;
                    this.SwitchCellToEditMode(gridViewCell);
                    // A cell that was invalid before entering edit mode is marked as changed, so
                    // its value is revalidated even if the user leaves it untouched; then the
                    // invalid flag is cleared for the duration of the edit.
                    if (!gridViewCell.IsValid)
                    {
                        gridViewCell.CellValueIsChanged = true;
                    }

                    gridViewCell.IsValid = true;
                }
                else
                {
                    //handling GridViewDataColumn Read-only Property 
                    gridViewCell.IsCurrent = true;
                    gridViewCell.SetFocus();
                }

                this.SuggestCommandRequery();
            }

            // Cleared on every path, including the early returns of the nested checks, so the
            // focusable control list is rebuilt for the new state.
            this.FocusableControls = null;

            return gridViewCell != null ? gridViewCell.IsInEditMode : false;
        }

        internal static Dictionary<string, object> GenerateValuesDictionary(object dataContext, IEnumerable<GridViewColumn> columns)
        {
            Dictionary<string, object> oldValuesDictionary = new Dictionary<string, object>();

            foreach (GridViewColumn gridViewClolumn in columns)
            {
                GridViewBoundColumnBase boundColumn = gridViewClolumn as GridViewBoundColumnBase;
                if (boundColumn != null)
                {
                    if (boundColumn.ItemPropertyInfo != null)
                    {
                        if (!oldValuesDictionary.ContainsKey(boundColumn.ItemPropertyInfo.Name))
                        {
                            oldValuesDictionary.Add(boundColumn.ItemPropertyInfo.Name, boundColumn.ItemPropertyInfo.GetValue(dataContext));
                        }
                    }
                    else
                    {
                        object propertyValue = boundColumn.GetValueForItem(dataContext);

                        //This will handle the case of ICustomTypeDescriptor
                        if (boundColumn.DataMemberBinding != null)
                        {
                            PropertyPath propertyPath = boundColumn.DataMemberBinding.Path;
                            if (propertyPath != null && !oldValuesDictionary.ContainsKey(propertyPath.Path))
                            {
                                oldValuesDictionary.Add(propertyPath.Path, propertyValue);
                            }
                        }
                    }
                }
            }

            return oldValuesDictionary;
        }

        /// <summary>
        /// Forces the row of the specified index to commit and end it's editing. The row must be owned by this data control.
        /// </summary>
        /// <param name="gridViewRow">The grid view row.</param>
        /// <returns>True if successful, False otherwise.</returns>
        public virtual bool CommitRowEdit(GridViewRow gridViewRow)
        {
            if (gridViewRow == null)
            {
                return false;
            }

            // With a current cell, only that cell is committed, whatever row was passed in.
            if (this.CurrentCell != null)
            {
                return this.CommitCellEdit(this.CurrentCell, true);
            }

            // A row with no cells has nothing to commit and counts as success; a row with cells
            // but none in edit mode returns false.
            if (gridViewRow.Cells.Count == 0)
            {
                return true;
            }

            foreach (GridViewCell cell in gridViewRow.Cells)
            {
                if (cell.IsInEditMode)
                {
                    return this.CommitCellEdit(cell, true);
                }
            }

            return false;
        }

        private bool CommitCurrentEdit(GridViewRow gridViewRow)
        {
            GridViewDataControl parent = gridViewRow.GridViewDataControl;
            try
            {
                object item = gridViewRow.Item;
                GridViewEditOperationType editOperationType = GridViewEditOperationType.Edit;

                // Both pending operations are committed: CommitNew when adding, then CommitEdit
                // when an edit is also open. Adding wins the operation type, and a new row forces
                // Insert regardless.
                if (this.Items.IsAddingNew)
                {
                    this.Items.CommitNew();
                    editOperationType = GridViewEditOperationType.Insert;
                }

                if (this.Items.IsEditingItem)
                {
                    this.Items.CommitEdit();
                }

                if (gridViewRow is GridViewNewRow)
                {
                    editOperationType = GridViewEditOperationType.Insert;
                    GridViewDataControl.RefreshNewRowContent(gridViewRow);
                }

                // Raised only after the collection view commit succeeds; if a commit throws, no
                // RowEditEnded is raised and the old values are kept.
                GridViewDataControl.RaiseRowEditEndedEventAndUpdateGridState(gridViewRow, item, GridViewEditAction.Commit, editOperationType, parent);

                foreach (GridViewBoundColumnBase column in this.Columns.OfType<GridViewBoundColumnBase>())
                {
                    column.ClearOldItemReference();
                }

                return true;
            }
            catch (Exception ex)
            {
                if (parent != null)
                {
                    DataErrorEventArgs args = new DataErrorEventArgs(GridViewDataControl.DataErrorEvent, ex, gridViewRow);
                    args = parent.RaiseDataErrorEvent(args);

                    // Handlers of DataError decide the outcome: setting KeepRowInEditMode makes
                    // the commit report failure so the row stays in edit.
                    return !args.KeepRowInEditMode;
                }

                return false;
            }
        }

        private static void RefreshNewRowContent(GridViewRow gridViewRow)
        {
            // make the resulting row show the values of the new one
            GridViewDataControl parentGrid = gridViewRow.GridViewDataControl;
            if (parentGrid != null)
            {
                GridViewRow resultingGridViewRow = parentGrid.ItemContainerGenerator.ContainerFromItem(gridViewRow.DataContext) as GridViewRow;
                if (resultingGridViewRow != null)
                {
                    resultingGridViewRow.ForceDataItemUpdate();
                }
            }
        }

        private bool PerformRowValidation(GridViewRow gridViewRow)
        {
            GridViewRowValidatingEventArgs rowValidatingArgs = this.RaiseRowValidatingEvent(gridViewRow);

            gridViewRow.IsRowValid = rowValidatingArgs.IsValid;
            gridViewRow.DataErrors = null;
            System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, null);
            gridViewRow.HasInvalidCells = false;

            // A row rejected by RowValidating returns true, not false; the rejection is signalled
            // through IsRowValid, and the invalid state is shown unless a handler marked the event
            // handled.
            if (!gridViewRow.IsRowValid)
            {
                if (!rowValidatingArgs.Handled)
                {
                    GridViewDataControl.SetInvalidStateToRow(gridViewRow, rowValidatingArgs.ValidationResults, GridViewValidationMode.InEditMode);
                }

                return true;
            }

            // The first cell that fails validation in edit mode is reopened for editing, which
            // keeps the user in the row.
            GridViewBoundColumnBase columnToEdit = gridViewRow.GetFirstInvalidColumn(GridViewValidationMode.InEditMode);
            if (columnToEdit != null)
            {
                this.CurrentCellInfo = new GridViewCellInfo(gridViewRow.DataContext, columnToEdit);
                this.BeginEdit();
                gridViewRow.HasInvalidCells = true;
                return true;
            }

            GridViewRowValidatedEventArgs rowValidatedArgs = new GridViewRowValidatedEventArgs(GridViewDataControl.RowValidatedEvent, gridViewRow);
            rowValidatedArgs.ValidationResults.AddRange(rowValidatingArgs.ValidationResults);

            // Object-level IDataErrorInfo errors are checked only when the row is still valid and
            // the grid validates data errors in edit mode.
            if (gridViewRow.IsValid && gridViewRow.GridViewDataControl != null &&
                gridViewRow.GridViewDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode))
            {
                List<GridViewCellValidationResult> results = GridViewDataControl.PerformDataAnnotationValidationForItem(gridViewRow.DataContext).ToList();

                if (results != null)
                {
                    gridViewRow.DataErrors = results.Select(vr => vr.ErrorMessage);
                    gridViewRow.IsRowValid = results.Count == 0;

                    rowValidatedArgs.ValidationResults.AddRange(results);
                }
            }

            if (gridViewRow.GridViewDataControl != null)
            {
                gridViewRow.GridViewDataControl.RaiseEvent(rowValidatedArgs);
            }

            // Returning false here, unlike the rejection above, is the only result that reports a
            // validation failure to the caller; handlers of RowValidated can suppress it by
            // setting Handled.
            if (rowValidatedArgs.ValidationResults != null && rowValidatedArgs.ValidationResults.Count > 0 && !rowValidatedArgs.Handled)
            {
                GridViewDataControl.SetInvalidStateToRow(gridViewRow, rowValidatedArgs.ValidationResults, GridViewValidationMode.InEditMode);
                return false;
            }

            // A single result with no message yields an empty tooltip text, which clears the row
            // tooltip and its user errors.
            SetInvalidRowToolTip(gridViewRow, new List<GridViewCellValidationResult>() { new GridViewCellValidationResult() });
            return true;
        }

        private static void SetInvalidStateToRow(GridViewRow gridViewRow, IList<GridViewCellValidationResult> validationResults, GridViewValidationMode validationMode)
        {
            GridViewDataControl.SetInvalidRowToolTip(gridViewRow, validationResults);
            GridViewDataControl.FocusInvalidCellByValidationResult(gridViewRow, validationResults, validationMode);
        }

        private static void FocusInvalidCellByValidationResult(GridViewRow gridViewRow, IEnumerable<GridViewCellValidationResult> validationResults, GridViewValidationMode validationMode)
        {
            GridViewCell errorCell;
            foreach (GridViewCellValidationResult vr in validationResults)
            {
                // Results are tried in order; only the first cell whose column validates in this
                // mode gets focus.
                errorCell = gridViewRow.GetCellFromPropertyName(vr.PropertyName);

                if (errorCell != null && errorCell.DataColumn != null && errorCell.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(validationMode))
                {
                    GridViewDataControl.FocusInvalidCell(errorCell, gridViewRow);
                    return;
                }
            }

            if (gridViewRow.GridViewDataControl != null && gridViewRow.GridViewDataControl.ValidatesOnDataErrors.IsGridViewValidationModeSet(validationMode))
            {
                errorCell = null;

                // With no property match, the current column's cell is preferred when it is
                // editable, otherwise the first editable data cell.
                if (gridViewRow.GridViewDataControl != null && gridViewRow.GridViewDataControl.CurrentColumn != null &&
                    gridViewRow.GridViewDataControl.CurrentColumn.CanEdit(gridViewRow.DataContext))
                {
                    errorCell = gridViewRow.Cells
                        .OfType<GridViewCell>()
                        .Where(c => c.Column == gridViewRow.GridViewDataControl.CurrentColumn)
                        .FirstOrDefault();
                }

                if (errorCell == null)
                {
                    errorCell = gridViewRow.Cells
                        .OfType<GridViewCell>()
                        .Where(c => c.DataColumn != null && c.DataColumn.CanEdit(gridViewRow.DataContext))
                        .FirstOrDefault();
                }

                if (errorCell != null)
                {
                    GridViewDataControl.FocusInvalidCell(errorCell, gridViewRow);
                }
            }
        }

        private static void FocusInvalidCell(GridViewCell errorCell, GridViewRow gridViewRow)
        {
            if (errorCell != null && gridViewRow != null)
            {
                // Queued at Render priority so the cell is edited after the pending layout, not
                // during validation.
                gridViewRow.Dispatcher.BeginInvoke((Action)errorCell.BeginEdit, DispatcherPriority.Render);

                gridViewRow.HasInvalidCells = true;
            }
        }

        internal static IEnumerable<GridViewCellValidationResult> PerformDataAnnotationValidationForItem(object dataItem)
        {
            object value = dataItem;
            string portion = string.Empty;
            // The loop body runs once: it starts with the empty name, asks IDataErrorInfo for the
            // object-level error, and the trailing break ends it, so property-level errors are
            // never queried here.
            while (!string.IsNullOrEmpty(portion) || portion == string.Empty)
            {
                IDataErrorInfo dataError = value as IDataErrorInfo;

                if (dataError != null)
                {
                    string errorsForCell = dataError[portion];
                    if (!string.IsNullOrEmpty(errorsForCell))
                    {
                        yield return new GridViewCellValidationResult() { ErrorMessage = errorsForCell };
                    }
                }

                // Without this break the loop would never end, because portion stays empty and the
                // condition stays true.
                break;
            }

            yield break;
        }

        internal static IEnumerable<string> GetAllDataErrorsForItem(object dataItem)
        {
            List<string> errors = new List<string>();

            IEnumerable<GridViewCellValidationResult> dataErrorValidationResults = GridViewDataControl.PerformDataAnnotationValidationForItem(dataItem);
            if (dataErrorValidationResults != null)
            {
                errors.AddRange(dataErrorValidationResults.Select(vr => vr.ErrorMessage));
            }

            errors.AddRange(GridViewBoundColumnBase.GetDataErrorValidationErrors(dataItem, string.Empty));

            return errors;
        }

        private static void SetInvalidRowToolTip(GridViewRow gridViewRow, IEnumerable<GridViewCellValidationResult> validationResults)
        {
            string toolTipErrorMessage = string.Join(Environment.NewLine, validationResults.Select(r => r.ErrorMessage).ToArray());
            if (!string.IsNullOrEmpty(toolTipErrorMessage))
            {
                System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, toolTipErrorMessage);
                gridViewRow.UserErrors = validationResults.Select(r => r.ErrorMessage);
                foreach (GridViewCellValidationResult vr in validationResults)
                {
                    if (!string.IsNullOrEmpty(vr.PropertyName))
                    {
                        // Matching is by substring, so a property name like "Name" also matches a
                        // column bound to "FirstName"; the first such cell gets the error.
                        Func<GridViewBoundColumnBase, string, bool> dataMemberNameContains = (c, pn) => c.GetDataMemberName().Contains(pn);
                        GridViewCell errorCell = gridViewRow.Cells
                            .OfType<GridViewCell>().Where(c => c.DataColumn != null)
                            .Where(c => dataMemberNameContains(c.DataColumn, vr.PropertyName)).FirstOrDefault();

                        if (errorCell != null)
                        {
                            errorCell.IsValid = false;
                            List<string> currentCellErrors = errorCell.Errors != null ? errorCell.Errors.OfType<string>().ToList() : new List<string>();
                            currentCellErrors.Add(vr.ErrorMessage);
                            // Errors already on the cell are kept, and a repeated message is added
                            // only once.
                            errorCell.Errors = currentCellErrors.Distinct();
                        }
                    }
                }
            }
            else
            {
                System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, null);
                gridViewRow.UserErrors = null;
            }
        }

        private GridViewRowValidatingEventArgs RaiseRowValidatingEvent(GridViewRow gridViewRow)
        {
            // Despite its name, this flag is true when an edited cell failed validation; the
            // RowValidating event is then not raised and the row is reported invalid.
            bool isEditedCellValueValid = false;
            foreach (GridViewCell cell in gridViewRow.Cells)
            {
                if (cell.IsInEditMode && !cell.ValidationPassed)
                {
                    if (!this.PerformCellValidation(cell))
                    {
                        cell.EditorPresenter.IsContentValid = false;
                        isEditedCellValueValid = true;
                    }
                    else
                    {
                        cell.EditorPresenter.IsContentValid = true;
                    }
                }
            }

            GridViewEditOperationType editOperationType = GridViewEditOperationType.Edit;

            if (this.Items.IsAddingNew)
            {
                editOperationType = GridViewEditOperationType.Insert;
            }

            // Handlers receive the snapshot taken when the row edit began, which may be null if no
            // cell of a GridViewRow was edited.
            var args = new GridViewRowValidatingEventArgs(gridViewRow, this.currentlyEditedRowOldValues, GridViewDataControl.RowValidatingEvent);
            args.EditOperationType = editOperationType;

            if (isEditedCellValueValid)
            {
                args.IsValid = false;
            }
            else
            {
                gridViewRow.RaiseRowRelatedEditingEvent(args);
            }

            return args;
        }

        internal static void RaiseRowEditEndedEventAndUpdateGridState(GridViewRow gridViewRow, object newDataItem, GridViewEditAction editAction, GridViewEditOperationType editOperationType, GridViewDataControl parentGrid)
        {
            if (parentGrid == null)
            {
                return;
            }

            var args = new GridViewRowEditEndedEventArgs(gridViewRow, newDataItem, GridViewDataControl.RowEditEndedEvent, parentGrid.currentlyEditedRowOldValues);
            args.EditAction = editAction;
            args.EditOperationType = editOperationType;

            // Errors set by RowEditEnded handlers decide the row's validity after a commit; an
            // empty list clears earlier user errors.
            args.UserDefinedErrors = gridViewRow.UserErrors != null ? gridViewRow.UserErrors.OfType<string>().ToList() : new List<string>();

            parentGrid.RaiseEvent(args);

            // Cleared after the event so handlers still see the old values, and before the next
            // edit takes a fresh snapshot.
            parentGrid.currentlyEditedRowOldValues = null;
            parentGrid.CalculateAggregates();
            gridViewRow.RowEditFinalize();

            if (editAction == GridViewEditAction.Commit)
            {
                // This compares for equality, so a mode that combines InEditMode with other flags
                // still runs this after-commit check.
                if (parentGrid.ValidatesOnDataErrors != GridViewValidationMode.InEditMode)
                {
                    var errors = GetAllDataErrorsForItem(gridViewRow.DataContext);
                    if (errors.Count() > 0)
                    {
                        gridViewRow.DataErrors = errors;
                        gridViewRow.IsRowValid = false;
                    }
                }

                if (args.UserDefinedErrors.Count > 0)
                {
                    gridViewRow.UserErrors = args.UserDefinedErrors;
                    gridViewRow.IsRowValid = false;
                }
                else
                {
                    gridViewRow.UserErrors = null;
                }

                // Validity is restored only when no errors of any kind remain on the row.
                if (gridViewRow.Errors.Count() == 0)
                {
                    gridViewRow.IsRowValid = true;
                }
            }

            parentGrid.SuggestCommandRequery();

            // The current cell is rebuilt only for edits; after an insert it is left as the insert
            // made it.
            if (args.EditOperationType == GridViewEditOperationType.Edit)
            {
                GridViewDataControl.UpdateCurrentCellInfoDependingOnTheAction(parentGrid, args);
            }
        }

        private static void UpdateCurrentCellInfoDependingOnTheAction(GridViewDataControl parentGrid, GridViewRowEditEndedEventArgs e)
        {
            if (e.EditAction == GridViewEditAction.Commit)
            {
                parentGrid.PendingCommands.Clear();
                parentGrid.CurrentCellInfo = new GridViewCellInfo(e.EditedItem, parentGrid.CurrentColumn);
            }
            else
            {
                parentGrid.CurrentCellInfo = new GridViewCellInfo(parentGrid.CurrentItem, parentGrid.CurrentColumn);
            }
        }

        /// <summary>
        /// Forces the current row to exit the <see cref="RowInEditMode"/> state.
        /// </summary>        
        /// <returns>Returns True in case of success otherwise False.</returns>
        public bool CommitEdit()
        {
            if (this.RowInEditMode == null)
            {
                return true;
            }

            if (this.CurrentCell == null)
            {
                return this.CommitRowEdit(this.RowInEditMode);
            }

            return this.CommitCellEdit(this.CurrentCell, true);
        }

        internal void CancelCellEdit(GridViewCell cell)
        {
            if (cell != null)
            {
                this.FocusableControls = null;

                if (cell.IsInEditMode)
                {
                    // CellEditEnded is raised before the old value is written back, so handlers
                    // still see the edited value.
                    cell.RaiseCellEditEndedEvent(GridViewEditAction.Cancel);

                    // Only the cancelled cell's column is restored; other cells edited in the same
                    // row keep their values until the row edit is cancelled.
                    GridViewDataControl.ReturnOldValuesToRow(
                        new List<GridViewColumn>() { cell.DataColumn },
                        this.currentlyEditedRowOldValues,
                        cell.DataContext);

                    cell.UpdateCellValue();

                    cell.IsInEditMode = false;

                    if (cell.DataColumn != null &&
                        cell.DataColumn.GetEffectiveValidationMode().IsGridViewValidationModeSet(GridViewValidationMode.InViewMode))
                    {
                        cell.IsValid = cell.GetDataErrors().Count() > 0 ? false : true;
                    }
                    else
                    {
                        cell.IsValid = true;
                    }

                    if (cell.IsValid)
                    {
                        cell.RestoreOriginalToolTip();
                    }
                }
                else
                {
                    // Cancelling a cell that is not in edit mode escalates to cancelling its whole
                    // row.
                    this.CancelRowEdit(cell.ParentRow as GridViewRow);
                }
            }
        }

        /// <summary>
        /// Cancels the editing on the current row.
        /// </summary>
        public void CancelEdit()
        {
            this.CancelEdit(GridViewEditingUnit.Row);
        }

        internal void CancelEdit(GridViewEditingUnit editingUnit)
        {
            // The cell is cancelled first so its value is restored before the row-level restore
            // and RowEditEnded.
            this.CancelCellEdit(this.CurrentCell);
            if (editingUnit == GridViewEditingUnit.Row)
            {
                this.CancelRowEdit(this.RowInEditMode);
            }
        }

        internal void CancelRowEdit(GridViewRow gridViewRow)
        {
            if (gridViewRow != null && gridViewRow.GridViewDataControl != null && gridViewRow.GridViewDataControl.IsInEditMode)
            {
                this.PerformCancelRowEdit(gridViewRow);
            }    
        }

        private void PerformCancelRowEdit(GridViewRow gridViewRow)
        {
            GridViewDataControl.ReturnOldValuesToRow(gridViewRow.GridViewDataControl.Columns, this.currentlyEditedRowOldValues, gridViewRow.DataContext);

            gridViewRow.SetOutOfEditMode();

            if (gridViewRow.IsValid)
            {
                System.Windows.Controls.ToolTipService.SetToolTip(gridViewRow, null);
            }

            GridViewDataControl.CancelEditInternal(gridViewRow, gridViewRow.GridViewDataControl.Items, gridViewRow.GridViewDataControl);
        }

        private static void CancelEditInternal(GridViewRow gridViewRow, IEditableCollectionView editableCollectionView, GridViewDataControl parentGrid)
        {
            GridViewEditOperationType editOperationType = GridViewEditOperationType.Edit;
            // An edit is cancelled before a pending add; an InvalidOperationException from the
            // view's cancel is ignored so the add can still be cancelled and the end event still
            // raised.
            if (editableCollectionView.IsEditingItem)
            {
                try
                {
                    editableCollectionView.CancelEdit();
                }
                catch (InvalidOperationException)
                {
                }
            }

            if (editableCollectionView.IsAddingNew)
            {
                editableCollectionView.CancelNew();
                editOperationType = GridViewEditOperationType.Insert;
            }

            GridViewDataControl.RaiseRowEditEndedEventAndUpdateGridState(gridViewRow, null, GridViewEditAction.Cancel, editOperationType, parentGrid);
        }

        private static void ReturnOldValuesToRow(IList<GridViewColumn> columns, Dictionary<string, object> oldValues, object dataItem)
        {
            // With no snapshot nothing is restored, for example when no cell of the row entered
            // edit mode.
            if (oldValues == null)
            {
                return;
            }

            // Any failure while restoring stops the remaining columns silently; values already
            // restored stay restored.
            try
            {
                foreach (GridViewColumn gridViewColumn in columns)
                {
                    GridViewBoundColumnBase boundColumn = gridViewColumn as GridViewBoundColumnBase;
                    if (boundColumn != null)
                    {
                        if (boundColumn.ItemPropertyInfo != null)
                        {
                            string propertyName = boundColumn.ItemPropertyInfo.Name;
                            if (oldValues.ContainsKey(propertyName))
                            {
                                // Values are written back only when they differ, which avoids
                                // change notifications for untouched properties.
                                if (!object.Equals(boundColumn.ItemPropertyInfo.GetValue(dataItem), oldValues[propertyName]))
                                {
                                    boundColumn.ItemPropertyInfo.SetValue(dataItem, oldValues[propertyName]);
                                }
                            }
                        }
                        else
                        {
                            //Handling ICustomTypeDescriptor
                            GridViewDataControl.HanldeICustomTypeDescriptorOldValues(oldValues, dataItem, boundColumn);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private static void HanldeICustomTypeDescriptorOldValues(Dictionary<string, object> oldValues, object dataItem, GridViewBoundColumnBase dataColumn)
        {
            if (dataColumn.DataMemberBinding != null)
            {
                ICustomTypeDescriptor custom = dataItem as ICustomTypeDescriptor;
                if (custom != null)
                {
                    string propertyName = dataColumn.DataMemberBinding.Path.Path;

                    if (propertyName != null && oldValues.ContainsKey(propertyName))
                    {
                        // The property is found by its binding path with a case-insensitive
                        // lookup; a nested path usually matches no descriptor and is skipped.
                        PropertyDescriptor pd = custom.GetProperties().Find(propertyName, true);
                        if (pd != null && !object.Equals(pd.GetValue(dataItem), oldValues[propertyName]))
                        {
                            pd.SetValue(dataItem, oldValues[propertyName]);
                        }
                    }
                }
            }
        }

        internal bool IsSourceCollectionFixedSize
        {
            get
            {
                // With no item collection the source is treated as fixed size.
                return this.Items == null || this.Items.IsSourceCollectionFixedSize();
            }
        }
    }
}
