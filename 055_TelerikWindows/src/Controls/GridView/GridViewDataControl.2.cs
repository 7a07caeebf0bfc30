using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Input;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Clipboard;
using System.Windows.Threading;
using System.ComponentModel;
using Telerik.Windows.Controls.Commands;
using Telerik.Windows.Controls.Data;
using Telerik.Windows.Controls.Data.ValidationView;
using Telerik.Windows.Controls.GridView.Localization;
using System.Windows.Automation.Peers;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Defines an <see cref="ItemsControl"/> that supports functionalities related to grid data visualization 
    /// such as: complex columns with customizable content, hierarchy (details), style-ability and template-ability,
    /// cell editing and much more.
    /// </summary>
    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, Telerik.Windows.Data.IWeakEventListener<PropertyChangedEventArgs>, Telerik.Windows.Data.IWeakEventListener<Telerik.Windows.Data.DataErrorsChangedEventArgs>
    {
        #region Clipboard Copy/Paste methods

        private void PerformPaste(string text)
        {
            if (this.RaisePastingEvent())
            {
                return;
            }

            // The cast assumes SelectedCells is a CellInfoCollection; UpperLeftCellLocation and
            // CellAtLocation are only reachable through that type.
            var selectedCells = this.SelectedCells as Selection.CellInfoCollection;

            // Every paste path except the single-value fill starts from the upper-left selected
            // cell, whatever order the cells were selected in.
            Telerik.Windows.Controls.GridView.Selection.CellLocation gridCellLocation = selectedCells.UpperLeftCellLocation;

            // Cached here so that writes made later in this paste can read whether the item type
            // implements INotifyPropertyChanged.
            this.DataItemsImplementPropertyChanged = this.Items.ElementType.IsCompatibleWith(typeof(INotifyPropertyChanged));

            List<List<string>> tabSeparatedValues = ClipboardHelper.ParseStringToTabSeparatedValues(text);
            // A null or empty parse result falls through to the else branch, which writes the raw
            // text into the single upper-left cell.
            if (tabSeparatedValues != null && tabSeparatedValues.Count > 0)
            {
                // Fill mode applies only when one value was copied (one row, one column) and more
                // than one cell is selected; that value then goes into every selected cell. With a
                // 2x2 selection and clipboard text "5", all four cells receive "5".
                if (this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.AllSelectedCells)
                    && selectedCells.Count > 1
                    && tabSeparatedValues.Count == 1
                    && tabSeparatedValues[0].Count == 1)
                {
                    foreach (var selectedCell in selectedCells)
                    {
                        selectedCell.SetPastedValue(tabSeparatedValues[0][0]);
                    }
                }
                else
                {
                    // The parsed rows are replaced by the result of GetAddableItems before the
                    // right boundary is computed, so the boundary is based on the rows that will
                    // actually be pasted.
                    tabSeparatedValues = this.GetAddableItems(gridCellLocation, tabSeparatedValues);
                    // maxRight bounds the columns that each pasted row may write into, starting
                    // from the upper-left cell.
                    int maxRight = this.GetRightBoundaryForPasteOperation(gridCellLocation, tabSeparatedValues);
                    // The paste modes are checked in a fixed order: AllSelectedRows wins over
                    // InsertNewRows, and the plain positional paste is used only when neither flag
                    // is set.
                    if (this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.AllSelectedRows))
                    {
                        this.InsertFromClipboardValuesCollectionToAllSelectedCells(tabSeparatedValues, gridCellLocation, maxRight);
                    }
                    else if (this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.InsertNewRows))
                    {
                        var insertedItems = this.InsertNewRowsFromClipboardValuesCollection(tabSeparatedValues, maxRight);
                        // The selection is replaced by the inserted cells, so after the paste only
                        // the new rows' cells are selected.
                        selectedCells.Clear();
                        selectedCells.AddRange(insertedItems);
                    }
                    else
                    {
                        this.InsertFromClipboardValuesCollection(tabSeparatedValues, gridCellLocation, maxRight);
                    }
                }
            }
            else
            {
                // This fallback assumes a cell exists at the upper-left location; the raw text is
                // written there unparsed.
                Selection.CellInfo cell = selectedCells.CellAtLocation(gridCellLocation);
                cell.SetPastedValue(text);
            }

            // Pasted is raised on every path that was not cancelled, including the single-value
            // fill and the raw-text fallback.
            this.RaisePastedEvent();
        }

        /// <summary>
        /// Returns true when a Copying handler cancelled the copy.
        /// </summary>
        private bool RaiseCopyingEvent()
        {
            GridViewClipboardEventArgs eventArgs = new GridViewClipboardEventArgs();
            eventArgs.RoutedEvent = CopyingEvent;
            this.RaiseEvent(eventArgs);
            return eventArgs.Cancel;
        }

        private void RaiseCopiedEvent()
        {
            var eventArgs = new Windows.RadRoutedEventArgs(CopiedEvent);
            this.RaiseEvent(eventArgs);
        }

        /// <summary>
        /// Returns true when a Pasting handler cancelled the paste; PerformPaste then stops before
        /// changing any cell.
        /// </summary>
        private bool RaisePastingEvent()
        {
            GridViewClipboardEventArgs eventArgs = new GridViewClipboardEventArgs();
            eventArgs.RoutedEvent = PastingEvent;
            this.RaiseEvent(eventArgs);
            return eventArgs.Cancel;
        }
        private void RaisePastedEvent()
        {
            var eventArgs = new Windows.RadRoutedEventArgs(PastedEvent);
            this.RaiseEvent(eventArgs);
        }

        internal bool DataItemsImplementPropertyChanged { get; private set; }

        #endregion Clipboard Copy/Paste methods

        private bool CanCopyToClipboard
        {
            get
            {
                // Copy needs at least one selected cell, a copy mode without the None flag, and an
                // enabled clipboard provider.
                bool canCopy = this.SelectedCells.Count > 0 && !this.ClipboardCopyMode.HasFlag(GridViewClipboardCopyMode.None);
                canCopy = canCopy && this.ClipboardProvider.GetIsEnabled();
                return canCopy;
            }
        }

        private bool CanPasteFromClipboard
        {
            get
            {
                bool canPaste;
                // A read-only grid, or a paste mode with the None flag, blocks paste even when the
                // clipboard provider is enabled.
                if (this.IsReadOnly || this.ClipboardPasteMode.HasFlag(GridViewClipboardPasteMode.None))
                {
                    canPaste = false;
                }
                else
                {
                    canPaste = true;
                }

                canPaste = canPaste && this.ClipboardProvider.GetIsEnabled();

                return canPaste;
            }
        }

        #region IScrollingServiceCore Members

        void IScrollingServiceCore.ScrollHorizontal(double offsetX)
        {
            // All scrolling and extent queries are forwarded to VirtualizingPanel, so it must
            // exist before any of these members are used.
            this.VirtualizingPanel.SetHorizontalOffset(offsetX);
        }

        void IScrollingServiceCore.ScrollVertical(double offsetY)
        {
            this.VirtualizingPanel.SetVerticalOffset(offsetY);
        }

        double IScrollingInfo.ExtentHeight
        {
            get 
            { 
                return this.VirtualizingPanel.ExtentHeight; 
            }
        }

        double IScrollingInfo.ExtentWidth
        {
            get 
            { 
                return this.VirtualizingPanel.ExtentWidth;
            }
        }

        double IScrollingInfo.HorizontalOffset
        {
            get 
            { 
                return this.VirtualizingPanel.HorizontalOffset;
            }
        }

        Point IScrollingInfo.TransformFromDropTargetToViewPort(Point positionInDropTarget)
        {
            // The point is converted from this control's coordinates into the panel's, which is
            // the viewport.
            return this.TranslatePoint(positionInDropTarget, (UIElement)this.VirtualizingPanel);
        }

        double IScrollingInfo.VerticalOffset
        {
            get 
            {
                return this.VirtualizingPanel.VerticalOffset;
            }
        }

        double IScrollingInfo.ViewportHeight
        {
            get 
            { 
                return this.VirtualizingPanel.ViewportHeight; 
            }
        }

        double IScrollingInfo.ViewportWidth
        {
            get 
            { 
                return this.VirtualizingPanel.ViewportWidth; 
            }
        }

        #endregion IScrollingServiceCore Members

        /// <summary>
        /// This holds the argument passed to routed pending commands; when it is a KeyEventArgs,
        /// that key event can be marked handled.
        /// </summary>
        internal object CommandContext
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the collection of commands that will be ported to ExecutePendingCommand execution
        /// that occurs after the user navigates to another item
        /// </summary>
        public List<ICommand> PendingCommands
        {
            // The list is created lazily on first access and is never null after that, so callers
            // may add to it directly.
            get
            {
                if (pendingCommands == null)
                {
                    pendingCommands = new List<ICommand>();
                }

                return this.pendingCommands;
            }
        }

        /// <summary>
        /// Commands are chained: a successful step runs the next queued command, while a failed
        /// step drops the whole queue so later steps never run on an unexpected state.
        /// </summary>
        internal void ExecutePendingCommand(bool lastCommandComletedSuccessfully)
        {
            if (lastCommandComletedSuccessfully)
            {
                this.ExecutePendingCommand();
            }
            else
            {
                this.PendingCommands.Clear();
            }
        }

        /// <summary>
        /// Executes the pending command.
        /// </summary>
        public void ExecutePendingCommand()
        {
            // A requery is requested before the next command is taken, so CanExecute reflects the
            // state left by the previous step.
            this.SuggestCommandRequery();

            if (this.PendingCommands != null && this.PendingCommands.Count > 0)
            {
                ICommand command = this.PendingCommands[0];

                // Every queued command except a tab move marks the originating key event as
                // handled.
                if (!IsTabMoveCommand(command))
                {
                    this.MarkKeyEventAsHandled(this.CommandContext as KeyEventArgs, true);
                }

                RoutedCommand routedCommand = command as RoutedCommand;

                // The command is dequeued before it runs, so if its handler calls
                // ExecutePendingCommand again, the next command is taken and the same one does not
                // repeat.
                this.PendingCommands.RemoveAt(0);

                if (routedCommand != null)
                {
                    // A routed command is checked and run with CommandContext as its parameter and
                    // this control as its target.
                    if (routedCommand.CanExecute(this.CommandContext, this))
                    {
                        routedCommand.Execute(this.CommandContext, this);
                    }
                    else
                    {
                        // If a queued command cannot run, the remaining queue is cleared instead
                        // of being skipped over.
                        this.PendingCommands.Clear();
                    }
                }
                else
                {
                    // Non-routed commands get a null parameter.
                    if (command.CanExecute(null))
                    {
                        command.Execute(null);
                    }
                    else
                    {
                        this.PendingCommands.Clear();
                    }
                }
            }
        }
        #region Command Registration

        /// <summary>
        /// Bindings are registered per class, so every instance and every subclass of
        /// GridViewDataControl handles these commands.
        /// </summary>
        static void RegisterCommand(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            CommandManager.RegisterClassCommandBinding(typeof(GridViewDataControl), new CommandBinding(command, executed, canExecute));
        }

        static void RegisterCommands()
        {
            RegisterCommand(RadGridViewCommands.CommitEdit, OnCommitEditCommand, CanCommitEditExecute);
            RegisterCommand(RadGridViewCommands.CommitCellEdit, OnCommitCellEditCommand, CanCommitCellEditExecute);
            RegisterCommand(RadGridViewCommands.BeginEdit, OnBeginEditCommand, CanBeginEditExecute);
            RegisterCommand(RadGridViewCommands.BeginInsert, OnBeginInsertCommand, CanBeginInsertExecute);
            RegisterCommand(RadGridViewCommands.Copy, CopyExecuted, CopyCanExecute);
            RegisterCommand(RadGridViewCommands.CancelCellEdit, OnCancelCellEditCommand, CanCancelCellEditExecute);
            RegisterCommand(RadGridViewCommands.CancelRowEdit, OnCancelRowEditCommand, CanCancelRowEditExecute);
            RegisterCommand(RadGridViewCommands.Delete, OnDeleteCommand, CanDeleteExecute);
            RegisterCommand(RadGridViewCommands.MoveLeft, OnMoveLeftCommand, CanMoveLeftExecute);
            RegisterCommand(RadGridViewCommands.MoveRight, OnMoveRightCommand, CanMoveRightExecute);
            RegisterCommand(RadGridViewCommands.MoveUp, OnMoveUpCommand, CanMoveUpExecute);
            RegisterCommand(RadGridViewCommands.MoveDown, OnMoveDownCommand, CanMoveDownExecute);
            RegisterCommand(RadGridViewCommands.MoveNext, OnMoveNextCommand, CanMoveNextExecute);
            RegisterCommand(RadGridViewCommands.Paste, PasteExecuted, PasteCanExecute);
            RegisterCommand(RadGridViewCommands.MovePrevious, OnMovePreviousCommand, CanMovePreviousExecute);
            RegisterCommand(RadGridViewCommands.MoveFirst, OnMoveFirstCommand, CanMoveFirstExecute);
            RegisterCommand(RadGridViewCommands.MoveLast, OnMoveLastCommand, CanMoveLastExecute);
            RegisterCommand(RadGridViewCommands.MoveHome, OnMoveHomeCommand, CanMoveHomeExecute);
            RegisterCommand(RadGridViewCommands.MoveEnd, OnMoveEndCommand, CanMoveEndExecute);
            RegisterCommand(RadGridViewCommands.MovePageDown, OnMovePageDownCommand, CanMovePageDownExecute);
            RegisterCommand(RadGridViewCommands.MovePageUp, OnMovePageUpCommand, CanMovePageUpExecute);
            RegisterCommand(RadGridViewCommands.MoveTop, OnMoveTopCommand, CanMoveTopExecute);
            RegisterCommand(RadGridViewCommands.MoveBottom, OnMoveBottomCommand, CanMoveBottomExecute);
            RegisterCommand(RadGridViewCommands.SelectCurrentItem, OnSelectCurrentItemCommand, CanSelectCurrentItemExecute);
            RegisterCommand(RadGridViewCommands.SelectCurrentUnit, OnSelectCurrentUnitCommand, CanSelectCurrentUnitExecute);
            RegisterCommand(RadGridViewCommands.ExtendSelectionToCurrentUnit, OnExtendSelectionToCurrentUnitCommand, CanExtendSelectionToCurrentUnitExecute);
            RegisterCommand(RadGridViewCommands.ActivateRow, OnActivateRowCommand, CanActivateRowExecute);
            RegisterCommand(RadGridViewCommands.ExpandHierarchyItem, OnExpandHierarchyItemCommand, CanExpandHierarchyItemExecute);
            RegisterCommand(RadGridViewCommands.CollapseHierarchyItem, OnCollapseHierarchyItemCommand, CanCollapseHierarchyItemExecute);

            // The standard application Copy and Paste share their handlers with the grid's own
            // Copy and Paste commands, so both routes behave the same.
            RegisterCommand(ApplicationCommands.SelectAll, SelectAllExecuted, SelectAllCanExecute);
            RegisterCommand(ApplicationCommands.Copy, CopyExecuted, CopyCanExecute);
            RegisterCommand(ApplicationCommands.Paste, PasteExecuted, PasteCanExecute);
        }

        static void OnExpandHierarchyItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;

            object parameter = GetEffectiveCommandParameter(dataControl, e.Parameter);
            dataControl.ExpandHierarchyItem(parameter);

            dataControl.ExecutePendingCommand(true);

            e.Handled = true;
        }

        static void OnCollapseHierarchyItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;

            object parameter = GetEffectiveCommandParameter(dataControl, e.Parameter);
            dataControl.CollapseHierarchyItem(parameter);

            dataControl.ExecutePendingCommand(true);

            e.Handled = true;
        }

        static void CanExpandHierarchyItemExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            dataControl.CanExpandHierarchyItemExecute(e);
            e.Handled = true;
        }

        /// <summary>
        /// If the row has no realized container (for example it is virtualized), expand is reported
        /// as possible without checking the row. When ItemContainerGenerator is null, CanExecute is
        /// left unchanged.
        /// </summary>
        internal virtual void CanExpandHierarchyItemExecute(CanExecuteRoutedEventArgs e)
        {
            object parameter = GetEffectiveCommandParameter(this, e.Parameter);

            if (this.ItemContainerGenerator != null)
            {
                // The generator is asked for the container of the effective parameter, which is
                // the current item when the given parameter is not a grid item.
                GridViewRow expandableRow = this.ItemContainerGenerator.ContainerFromItem(parameter) as GridViewRow;

                if (expandableRow != null)
                {
                    e.CanExecute = expandableRow.IsExpandable && !expandableRow.IsExpanded;
                }
                else
                {
                    e.CanExecute = true;
                }
            }
        }

        static void CanCollapseHierarchyItemExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            if (dataControl != null)
            {
                dataControl.CanCollapseHierarchyItemExecute(e);
                e.Handled = true;
            }
        }

        /// <summary>
        /// As with expand, an item with no realized row is reported as collapsible.
        /// </summary>
        internal virtual void CanCollapseHierarchyItemExecute(CanExecuteRoutedEventArgs e)
        {
            object parameter = GetEffectiveCommandParameter(this, e.Parameter);

            GridViewRow collapsableRow = this.ItemContainerGenerator.ContainerFromItem(parameter) as GridViewRow;

            if (collapsableRow != null)
            {
                e.CanExecute = collapsableRow.IsExpanded;
            }
            else
            {
                e.CanExecute = true;
            }
        }

        /// <summary>
        /// A null parameter, or one that is not among the Items, is replaced by CurrentItem, so
        /// commands without a valid item apply to the current row.
        /// </summary>
        private static object GetEffectiveCommandParameter(GridViewDataControl dataControl, object parameter)
        {
            if (parameter == null || !dataControl.Items.Contains(parameter))
            {
                return dataControl.CurrentItem;
            }
            else
            {
                return parameter;
            }
        }

        static void OnActivateRowCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            // An explicit parameter is selected only when its exact runtime type equals the
            // element type; derived types do not match. Otherwise an existing selection is kept,
            // and CurrentItem is used only when nothing is selected.
            if (dataControl.Items.ElementType == e.Parameter.GetType() && dataControl.Items.Contains(e.Parameter))
            {
                dataControl.SelectedItem = e.Parameter;
            }
            else if (dataControl.SelectedItem == null)
            {
                dataControl.SelectedItem = dataControl.CurrentItem;
            }

            // RowActivated is raised for SelectedRow, which can be a different row from the one
            // given in the parameter.
            dataControl.RaiseRowActivated(dataControl.SelectedRow, dataControl);

            dataControl.ExecutePendingCommand(true);

            e.Handled = true;
        }

        static void CanActivateRowExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            GridViewDataControl dataControl = sender as GridViewDataControl;
            bool isSenderValid = dataControl != null && e.Parameter != null && dataControl.Items.ElementType == e.Parameter.GetType() && dataControl.Items.Contains(e.Parameter);
            // A key-triggered activation needs an existing selection, and activation of any kind
            // is blocked while editing.
            e.CanExecute = (isSenderValid || (e.Parameter is KeyEventArgs && dataControl.SelectedItem != null)) && !dataControl.IsInEditMode;
            e.Handled = true;
        }

        static void OnSelectCurrentItemCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            dataControl.ItemSelection.SelectJustOneItem(dataControl.CurrentItem);
            // The queued commands continue only if the current item actually became the selected
            // item.
            bool hasSelected = dataControl.SelectedItem == dataControl.CurrentItem;

            dataControl.ExecutePendingCommand(hasSelected);
            e.Handled = true;
        }

        static void CanSelectCurrentItemExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        static void OnSelectCurrentUnitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            // The queue is cleared when there is no current cell or it has no parent row. The
            // event is left unhandled on this path.
            if (dataControl.CurrentCell == null || dataControl.CurrentCell.ParentRow == null)
            {
                dataControl.ExecutePendingCommand(false);
                return;
            }
            dataControl.SelectCurrentUnit();
            dataControl.ExecutePendingCommand(true);
            e.Handled = true;
        }

        static void CanSelectCurrentUnitExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        static void OnExtendSelectionToCurrentUnitCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl.CurrentCell == null || dataControl.CurrentCell.ParentRow == null)
            {
                dataControl.ExecutePendingCommand(false);
                return;
            }
            dataControl.ExtendSelectionToCurrentUnit();
            dataControl.ExecutePendingCommand(true);
            e.Handled = true;
        }

        static void CanExtendSelectionToCurrentUnitExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        static void OnCommitEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                bool wasCommited = dataControl.CommitEdit();
                dataControl.ExecutePendingCommand(wasCommited);
            }

            e.Handled = true;
        }

        static void CanCommitEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                e.CanExecute = dataControl.IsInEditMode;
            }

            e.Handled = true;
        }

        static void OnCommitCellEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                // Only the current cell is committed; the queue continues only if the commit
                // succeeded.
                bool wasCommited = dataControl.CommitCellEdit(dataControl.CurrentCell, false);

                dataControl.ExecutePendingCommand(wasCommited);
            }

            e.Handled = true;
        }

        static void CanCommitCellEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null && dataControl.CurrentCell != null)
            {
                e.CanExecute = dataControl.CurrentCell.IsInEditMode;
            }

            e.Handled = true;
        }

        static void OnBeginEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;

            if (dataControl != null)
            {
                // BeginEdit's result decides whether the queued commands continue.
                bool endedEdit = dataControl.BeginEdit(e.Parameter as RoutedEventArgs);
                dataControl.ExecutePendingCommand(endedEdit);
            }

            e.Handled = true;
        }

        static void CanBeginEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                bool canBeginEdit = EvaluateBeginEditCanExecute(dataControl);
                e.CanExecute = canBeginEdit;
            }

            e.Handled = true;
        }

        private static bool EvaluateBeginEditCanExecute(GridViewDataControl gridViewDataControl)
        {
            bool canExecute = true;
            if (gridViewDataControl.CurrentCell != null && gridViewDataControl.CurrentCell.Column != null)
            {
                // When there is a current cell in a column, that column decides editability for
                // the row's data and IsReadOnly is not checked. IsReadOnly applies only when there
                // is no current cell or column.
                canExecute &= gridViewDataControl.CurrentCell.Column.CanEdit(gridViewDataControl.CurrentCell.DataContext);
            }
            else
            {
                canExecute &= !gridViewDataControl.IsReadOnly;
            }

            return canExecute;
        }

        static void OnBeginInsertCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                Action<FrameworkElement> beginInsert = (el) =>
                {
                    bool wasInserted = dataControl.BeginInsert();
                    dataControl.ExecutePendingCommand(wasInserted);
                };
                // When the new row is at the bottom, the grid scrolls to the end first so that the
                // new row's container exists before the insert.
                if (dataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom)
                {
                    // Items.Count is one past the last index, so the grid is scrolled just beyond
                    // the final item.
                    int scrollToBottom = dataControl.Items.Count;
                    // Grouped data is scrolled to the bottom synchronously and the insert runs
                    // immediately. Otherwise the insert is deferred until the asynchronous scroll
                    // has completed.
                    if (dataControl.ItemsScrollViewer != null && dataControl.Items.IsGrouped)
                    {
                        dataControl.ItemsScrollViewer.ScrollToBottom();
                        bool wasInserted = dataControl.BeginInsert();
                        dataControl.ExecutePendingCommand(wasInserted);
                    }
                    else
                    {
                        dataControl.ScrollIndexIntoViewAsync(scrollToBottom, beginInsert);
                    }
                }
                else
                {
                    bool wasInserted = dataControl.BeginInsert();
                    dataControl.ExecutePendingCommand(wasInserted);
                }
            }

            e.Handled = true;
        }

        static void CanBeginInsertExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                e.CanExecute = dataControl.CanUserInsertRows && !dataControl.IsReadOnly && !dataControl.IsInEditMode;
            }

            e.Handled = true;
        }

        static void OnCancelCellEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.CancelEdit(GridViewEditingUnit.Cell);
                dataControl.ExecutePendingCommand(true);
            }

            e.Handled = true;
        }

        static void CanCancelCellEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsGridViewDataControlInEditMode(sender);
            e.Handled = true;
        }

        static void OnCancelRowEditCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                dataControl.CancelEdit(GridViewEditingUnit.Row);
                dataControl.ExecutePendingCommand(true);
            }

            e.Handled = true;
        }

        static void CanCancelRowEditExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = IsGridViewDataControlInEditMode(sender);
            e.Handled = true;
        }

        static bool IsGridViewDataControlInEditMode(object sender)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            return dataControl != null && dataControl.IsInEditMode;
        }

        static void OnDeleteCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                bool hasDeleted;
                // A missing parameter, or one coming from a key press, deletes the whole
                // selection; any other parameter is treated as a single item to delete.
                if (e.Parameter == null || e.Parameter != null && e.Parameter is KeyEventArgs)
                {
                    hasDeleted = dataControl.TryDeleteSelectedItems();
                }
                else
                {
                    hasDeleted = dataControl.TryDeleteItem(e.Parameter);
                }

                dataControl.ExecutePendingCommand(hasDeleted);

                // After the delete, focus returns to the grid and the current cell is rebuilt from
                // CurrentItem and CurrentColumn.
                dataControl.Focus();
                if (dataControl.CurrentItem != null && dataControl.CurrentColumn != null)
                {
                    dataControl.CurrentCellInfo = new GridViewCellInfo(dataControl.CurrentItem, dataControl.CurrentColumn);
                }
                dataControl.SuggestCommandRequery();
            }
            e.Handled = true;
        }

        static void CanDeleteExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                e.CanExecute = dataControl.GetCanExecuteDelete(e.Parameter);
            }

            e.Handled = true;
        }

        static void OnMoveLeftCommand(object sender, ExecutedRoutedEventArgs e)
        {
            GridViewDataControl dataControl = (GridViewDataControl)sender;
            if (dataControl != null)
            {
                // A parameter that is not a KeyEventArgs reaches MoveLeft as null.
                dataControl.MoveLeft(e.Parameter as KeyEventArgs);
            }

            e.Handled = true;
        }
        #endregion

    }
}
