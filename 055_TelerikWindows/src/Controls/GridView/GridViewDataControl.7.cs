namespace Telerik.Windows.Controls.GridView
{
    using System;
    using System.Windows;
    using System.ComponentModel;
    using Telerik.Windows.Controls.FieldList;
    using System.Collections.Generic;
    using System.Windows.Input;
    using Telerik.Windows.Data;
    using Telerik.Windows.Controls;
    using System.Windows.Threading;
using System.Collections;
    using System.Linq;

    public partial class GridViewDataControl : BaseItemsControl, IScrollingServiceCore, IScrollingInfo, IDataControl, IWeakEventListener<PropertyChangedEventArgs>, IWeakEventListener<DataErrorsChangedEventArgs>
    {
        #region Focusable controls

        /// <summary>
        /// Controls that Tab cycles through inside the current cell or its row details. Null when
        /// there is no container.
        /// </summary>
        internal List<System.Windows.Controls.Control> FocusableControls
        {
            get
            {
                if (this.focusableControls == null)
                {
                    // The list is built lazily from the current cell, or from the row details when
                    // focus is there. It stays cached until set to null.
                    UIElement container = this.CurrentCell;
                    if (this.FocusIsInRowDetail && this.CurrentCell != null)
                    {
                        GridViewRow row = this.CurrentCell.ParentRow as GridViewRow;
                        if (row != null)
                        {
                            container = row.DetailsPresenter;
                        }
                    }

                    this.focusableControls = CreateFocusableControlsList(container);
                }

                return this.focusableControls;
            }
            set
            {
                this.focusableControls = value;
            }
        }

        internal bool FocusIsInRowDetail
        {
            get
            {
                return this.focusIsInRowDetail;
            }
            set
            {
                this.focusIsInRowDetail = value;
                // Leaving the row details drops the cached list so it is rebuilt from the current
                // cell next time.
                if (!value)
                {
                    this.FocusableControls = null;
                }
            }
        }

        #endregion

        #region Navigation

        private NavigationCellInfo OnArrowKeyDown(GridViewCellInfo currentCell, FocusNavigationDirection navigationDirection, KeyEventArgs keyArgs)
        {
            if (currentCell != null && currentCell.IsValid)
            {
                UIElement focusedUIElement = Keyboard.FocusedElement as UIElement;
                ContentElement focusedContentElement = focusedUIElement == null ? Keyboard.FocusedElement as ContentElement : null;

                if (focusedUIElement != null || focusedContentElement != null)
                {
                    KeyboardNavigationMode keyboardNavigationMode = KeyboardNavigation.GetDirectionalNavigation(this);

                    if (keyboardNavigationMode == KeyboardNavigationMode.Once)
                    {
                        System.Windows.Input.FocusNavigationDirection systemDirection = ConvertFocusNavigationDirectionToSystemNavigationDirection(navigationDirection);
                        DependencyObject predictedElement = this.PredictFocus(systemDirection);
                        // In Once mode the arrow keys never move between cells. Focus moves only
                        // when the predicted element lies outside this grid; otherwise nothing
                        // happens.
                        if (predictedElement != null && !this.IsAncestorOf(predictedElement))
                        {
                            Keyboard.Focus(predictedElement as IInputElement);
                        }

                        return null;
                    }

                    int currentDisplayIndex = currentCell.Column.DisplayIndex;
                    object currentItem = currentCell.Item;
                    int currentRowIndex = this.Items.IndexOf(currentItem);
                    // If the cell's item is not in Items, the row index is taken from CurrentItem
                    // instead.
                    if (currentRowIndex == -1)
                    {
                        currentRowIndex = this.Items.IndexOf(this.CurrentItem);
                    }

                    int nextDisplayIndex = currentDisplayIndex;
                    int nextRowIndex = currentRowIndex;
                    // Ctrl+Enter is not treated as a jump to the edge.
                    bool controlModifier = (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && keyArgs.Key != Key.Enter;

                    // In right-to-left layout Left and Right are swapped before any index math, so
                    // the handlers below always work in logical order.
                    navigationDirection = this.RevertNavigationDirection(navigationDirection);

                    if (!this.CalculateNextDisplayAndRowIndex(navigationDirection, controlModifier, keyboardNavigationMode, keyArgs, ref nextDisplayIndex, ref nextRowIndex))
                    {
                        return null;
                    }

                    GridViewColumn nextColumn = this.ColumnFromDisplayIndex(nextDisplayIndex);

                    if (controlModifier)
                    {
                        // A Ctrl jump along the row can land far off screen. Scroll it in now,
                        // while vertical moves scroll later in Move.
                        if (navigationDirection == FocusNavigationDirection.Left
                            || navigationDirection == FocusNavigationDirection.Right
                            || navigationDirection == FocusNavigationDirection.First
                            || navigationDirection == FocusNavigationDirection.Last)
                        {
                            this.ScrollCellIntoViewByIndex(nextRowIndex, nextColumn);
                        }
                    }

                    // Out-of-range rows give no target. For example, an empty Items with Ctrl+Down
                    // gives index 0 with Count 0.
                    if (nextRowIndex > -1 && nextRowIndex < this.Items.Count)
                    {
                        return new NavigationCellInfo { ItemIndex = nextRowIndex, Column = nextColumn };
                    }

                    return null;
                }
            }

            return null;
        }

        private FocusNavigationDirection RevertNavigationDirection(FocusNavigationDirection navigationDirection)
        {
            if (this.FlowDirection == FlowDirection.RightToLeft)
            {
                if (navigationDirection == FocusNavigationDirection.Left)
                {
                    navigationDirection = FocusNavigationDirection.Right;
                }
                else if (navigationDirection == FocusNavigationDirection.Right)
                {
                    navigationDirection = FocusNavigationDirection.Left;
                }
            }

            return navigationDirection;
        }

        /// <summary>
        /// Returns false when the handler consumed the key: focus moved out of the grid, the move
        /// was blocked in Contained mode, or the cell is already at the edge. The caller then
        /// reports no target.
        /// </summary>
        private bool CalculateNextDisplayAndRowIndex(FocusNavigationDirection navigationDirection, bool controlModifier, KeyboardNavigationMode keyboardNavigationMode, KeyEventArgs keyArgs, ref int nextDisplayIndex, ref int nextRowIndex)
        {
            switch (navigationDirection)
            {
                case FocusNavigationDirection.Left:
                    if (this.HandleLeftKey(controlModifier, ref nextDisplayIndex, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.First:
                    // Only the real Home key skips frozen columns. Ctrl+Left goes to the first
                    // visible column.
                    if (this.HandleLeftKey(true, ref nextDisplayIndex, keyboardNavigationMode, keyArgs != null ? keyArgs.Key == Key.Home : false))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Right:
                    if (this.HandleRightKey(controlModifier, ref nextDisplayIndex, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Last:
                    if (this.HandleRightKey(true, ref nextDisplayIndex, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Up:
                    if (this.HandleUpKey(ref nextRowIndex, controlModifier, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
                case FocusNavigationDirection.Down:
                default:
                    if (this.HandleDownKey(ref nextRowIndex, controlModifier, keyboardNavigationMode))
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        private static System.Windows.Input.FocusNavigationDirection ConvertFocusNavigationDirectionToSystemNavigationDirection(FocusNavigationDirection navigationDirection)
        {
            switch (navigationDirection)
            {
                case FocusNavigationDirection.Next:
                    return System.Windows.Input.FocusNavigationDirection.Next;
                case FocusNavigationDirection.Previous:
                    return System.Windows.Input.FocusNavigationDirection.Previous;
                case FocusNavigationDirection.First:
                case FocusNavigationDirection.Home:
                    return System.Windows.Input.FocusNavigationDirection.First;
                case FocusNavigationDirection.Last:
                case FocusNavigationDirection.End:
                    return System.Windows.Input.FocusNavigationDirection.Last;
                case FocusNavigationDirection.Left:
                    return System.Windows.Input.FocusNavigationDirection.Left;
                case FocusNavigationDirection.Right:
                    return System.Windows.Input.FocusNavigationDirection.Right;
                case FocusNavigationDirection.Up:
                case FocusNavigationDirection.Top:
                case FocusNavigationDirection.PageUp:
                    return System.Windows.Input.FocusNavigationDirection.Up;
                case FocusNavigationDirection.Down:
                case FocusNavigationDirection.Bottom:
                case FocusNavigationDirection.PageDown:
                    return System.Windows.Input.FocusNavigationDirection.Down;
                default:
                    // Unmapped directions fall back to Next.
                    return System.Windows.Input.FocusNavigationDirection.Next;
            }
        }

        private bool FocusWillStayInContainer(UIElement container, FocusNavigationDirection direction)
        {
            if (this.FocusableControls == null)
            {
                return false;
            }

            UIElement focusedElement = Keyboard.FocusedElement as UIElement;
            int focusedIndex = Telerik.Windows.Data.EnumerableExtensions.IndexOf(this.FocusableControls, focusedElement);
            bool isForward = direction == FocusNavigationDirection.Down || direction == FocusNavigationDirection.Right || direction == FocusNavigationDirection.Next;
            bool isOutsideContainer = false;

            if (focusedIndex == -1)
            {
                isOutsideContainer = true;
                // The focused element may be nested inside a listed control. Walk up the visual
                // tree to find the nearest listed ancestor, and stop at the container. Reaching
                // the root without meeting the container means focus is outside it.
                for (UIElement element = focusedElement; element != null; element = System.Windows.Media.VisualTreeHelper.GetParent(element) as UIElement)
                {
                    if (element.Equals(container))
                    {
                        isOutsideContainer = false;
                        break;
                    }

                    if (focusedIndex == -1)
                    {
                        focusedIndex = Telerik.Windows.Data.EnumerableExtensions.IndexOf(this.FocusableControls, element);
                    }
                }
            }

            if (isOutsideContainer)
            {
                if (isForward)
                {
                    System.Windows.Controls.Control containerControl = container as System.Windows.Controls.Control;
                    if (containerControl != null)
                    {
                        // The container is made a tab stop only long enough to take focus. Focus
                        // then sits inside the container before the next Tab, and the container
                        // does not become a permanent stop.
                        containerControl.IsTabStop = true;
                        containerControl.Focus();
                        containerControl.IsTabStop = false;
                    }
                }
            }

            if (isForward)
            {
                if (this.FocusableControls == null)
                {
                    return false;
                }

                // Forward stays inside while a control follows the focused one. Example: 3
                // controls, focused index 1, so 3 > 2 and focus stays. With index -1, any
                // non-empty list counts as staying.
                return this.FocusableControls.Count > focusedIndex + 1;
            }

            // Backward stays only if a control precedes the focused one; index 0 or -1 means
            // leaving.
            return focusedIndex - 1 >= 0;
        }

        private bool FocusWillStayInRowDetail(FocusNavigationDirection navigationDirection)
        {
            if (this.CurrentCell != null)
            {
                GridViewRow row = this.CurrentCell.ParentRow as GridViewRow;
                if (row != null && row.EffectiveDetailsVisibility == Visibility.Visible)
                {
                    if (this.FocusIsInRowDetail || this.CheckIsLeavingRow(row, this.CurrentCell.Column.DisplayIndex, navigationDirection))
                    {
                        if (!this.FocusIsInRowDetail)
                        {
                            // On entering the details, build the list from the details presenter
                            // now, because the cached list still describes the cell.
                            this.FocusableControls = CreateFocusableControlsList(row.DetailsPresenter);
                        }

                        if (this.FocusWillStayInContainer(row.DetailsPresenter, navigationDirection))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        private static List<System.Windows.Controls.Control> CreateFocusableControlsList(UIElement container)
        {
            // Null here tells FocusWillStayInContainer that Tab cannot stay in a container.
            if (container == null)
            {
                return null;
            }

            List<System.Windows.Controls.Control> controls = GridViewCell.GetAllChildFocusableControls(container);
            return controls;
        }

        private static void MarkKeyEventAsHandled(KeyEventArgs args, bool handled)
        {
            if (args != null)
            {
                args.Handled = handled;
            }
        }

        private bool HandleInnerTabNavigation(FocusNavigationDirection navigationDirection, KeyEventArgs args)
        {
            if (navigationDirection == FocusNavigationDirection.Next || navigationDirection == FocusNavigationDirection.Previous)
            {
                if (!this.FocusIsInRowDetail && this.FocusWillStayInContainer(this.CurrentCell, navigationDirection))
                {
                    this.IsTabNavigation = true;
                    // Not handled, so the default Tab handling moves focus between controls inside
                    // the cell.
                    MarkKeyEventAsHandled(args, false);
                    this.ExecutePendingCommand(false);
                    return true;
                }

                if (this.FocusWillStayInRowDetail(navigationDirection))
                {
                    this.FocusIsInRowDetail = true;
                    this.IsTabNavigation = true;
                    MarkKeyEventAsHandled(args, false);
                    this.ExecutePendingCommand(false);
                    return true;
                }

                if (this.FocusIsInRowDetail)
                {
                    this.FocusIsInRowDetail = false;
                    // Only a backward move out of the details returns focus to the current cell. A
                    // forward move falls through to normal cell navigation.
                    if (navigationDirection == FocusNavigationDirection.Previous
                        || navigationDirection == FocusNavigationDirection.Left
                        || navigationDirection == FocusNavigationDirection.Up)
                    {
                        this.CurrentCell.SetFocus();
                        MarkKeyEventAsHandled(args, true);
                        this.ExecutePendingCommand(true);
                        return true;
                    }
                }
            }

            return false;
        }

        private void Move(FocusNavigationDirection navigationDirection, KeyEventArgs keyArgs)
        {
            GridViewDataControl parentGrid = this.ParentOfType<GridViewDataControl>();
            if (parentGrid != null)
            {
                // A nested grid suppresses the parent's KeyDown while it handles the key. The flag
                // is cleared only when focus really leaves through tab navigation.
                parentGrid.ShouldSkipKeyDownEvent = true;
            }

            if (this.HandleInnerTabNavigation(navigationDirection, keyArgs))
            {
                this.ExecutePendingCommand(false);
                return;
            }

            this.EnsureCurrentColumn();

            // Item1 is the target position and Item2 the resolved cell info, which may be null and
            // is built below. Item3 is true when the target is in the current row, so no vertical
            // scroll is needed.
            Tuple<NavigationCellInfo, GridViewCellInfo, bool> nextCellResult = this.FindNextCellByNavigationDirection(navigationDirection, keyArgs);
            NavigationCellInfo nextCell = null;
            GridViewCellInfo nextCellInfo = null;
            bool isInSameRow = false;

            if (nextCellResult != null)
            {
                nextCell = nextCellResult.Item1;
                nextCellInfo = nextCellResult.Item2;
                isInSameRow = nextCellResult.Item3;
            }

            if (nextCell != null)
            {
                GridViewRow currentRow = this.CurrentCell != null ? this.CurrentCell.ParentRow as GridViewRow : null;
                object nextItem = null;

                // An index outside Items can still mean the add item while a new row is being
                // added.
                if (nextCell.ItemIndex >= 0 && nextCell.ItemIndex < this.Items.Count)
                {
                    nextItem = this.Items[nextCell.ItemIndex];
                }
                else if (this.Items.IsAddingNew)
                {
                    nextItem = this.Items.CurrentAddItem;
                }

                if (nextCellInfo == null)
                {
                    nextCellInfo = new GridViewCellInfo(nextItem, nextCell.Column);
                }

                bool wasInEditMode = this.IsInEditMode;
                this.CurrentCellInfo = nextCellInfo;
                // Assigning CurrentCellInfo can leave the old value in place, so compare after the
                // assignment. Only when the new cell actually became current do we scroll and
                // focus; otherwise the current column is just brought back into view.
                bool isCurrentCellChanged = nextCellInfo.Equals(this.CurrentCellInfo);

                if (isCurrentCellChanged)
                {
                    if (isInSameRow)
                    {
                        this.ScrollColumnIntoView(nextCellInfo.Column);

                        if (this.Items.IsAddingNew && this.Items.CurrentAddItem == nextCellInfo.Item && this.IsNewRowVisible)
                        {
                            MakeNextCellFocusedAndCurrent(nextCell, this.NewRow);
                        }
                        else
                        {
                            MakeNextCellFocusedAndCurrent(nextCell, currentRow);
                        }

                        MarkKeyEventAsHandled(keyArgs, true);
                        this.ExecutePendingCommand(true);
                        return;
                    }

                    if (this.GroupDescriptors != null && this.GroupDescriptors.Count > 0)
                    {
                        // With grouping, scroll by item reference. In edit mode nextItem is used
                        // because it may be CurrentAddItem, which has no valid index.
                        this.ScrollIntoViewAsync(wasInEditMode ? nextItem : this.Items[nextCell.ItemIndex], nextCell.Column, this.NextCellFocusedAction(nextCell), this.ExecutePendingCommandAction());
                    }
                    else
                    {
                        // Without grouping, scroll by index. In edit mode the index is looked up
                        // again from nextItem, since nextCell.ItemIndex may lie outside Items for
                        // the add item.
                        this.ScrollIndexIntoViewAsync(wasInEditMode ? this.Items.IndexOf(nextItem) : nextCell.ItemIndex, nextCell.Column, this.NextCellFocusedAction(nextCell), this.ExecutePendingCommandAction());
                    }
                }
                else
                {
                    this.ScrollColumnIntoView(this.CurrentCellInfo.Column);
                    this.ExecutePendingCommand(false);
                }

                MarkKeyEventAsHandled(keyArgs, true);
                return;
            }

            // No target cell means the move would leave the grid. From the bottom new row this
            // commits and starts a new insert instead. A failed commit keeps focus in the grid by
            // marking the key handled.
            bool canLeaveGrid = this.HandleNewRowAtBottomCase();
            if (this.IsInEditMode)
            {
                if (canLeaveGrid)
                {
                    canLeaveGrid = this.CommitEdit();
                }
            }

            this.ExecutePendingCommand(false);
            // IsTabNavigation true hands the key to WPF focus traversal, so the handled flag is
            // its inverse.
            this.IsTabNavigation = canLeaveGrid;
            MarkKeyEventAsHandled(keyArgs, !canLeaveGrid);

            if (this.IsTabNavigation && parentGrid != null)
            {
                parentGrid.ShouldSkipKeyDownEvent = false;
            }

            if (this.IsTabNavigation)
            {
                this.MoveFocus(new TraversalRequest(navigationDirection == FocusNavigationDirection.Next
                    ? System.Windows.Input.FocusNavigationDirection.Next
                    : System.Windows.Input.FocusNavigationDirection.Previous));
            }
        }

        private bool HandleNewRowAtBottomCase()
        {
            bool canProceed = true;
            bool isNewRowAtBottom = this.CurrentCell != null && this.CurrentCell.ParentRow is GridViewNewRow && this.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom;

            if (isNewRowAtBottom)
            {
                canProceed = this.CommitEdit();
                if (canProceed)
                {
                    this.ExecutePendingCommand(false);
                    // First() throws when no visible, editable bound column has StopInEditMode
                    // set. The new row needs at least one such column.
                    this.CurrentColumn = this.Columns
                        .OfType<GridViewBoundColumnBase>()
                        .Where(c => !c.IsReadOnly && GridViewTabStopExtensions.IsGridViewTabStopSet(c.TabStopMode, GridViewTabStop.StopInEditMode) && c.IsVisible)
                        .First();
                    // BeginInsert runs only after the commit succeeded and the current column was
                    // chosen, so the fresh new row opens on that column.
                    this.PendingCommands.Add(RadGridViewCommands.BeginInsert);
                    this.ExecutePendingCommand();
                }
            }

            return canProceed;
        }

        private void EnsureCurrentColumn()
        {
            if (this.CurrentColumn == null)
            {
                if (this.CurrentCellInfo != null && this.CurrentCellInfo.IsValid)
                {
                    this.CurrentColumn = this.CurrentCellInfo.Column;
                    return;
                }

                this.CurrentColumn = this.Columns.OfType<GridViewColumn>().FirstOrDefault();
            }
        }

        private Tuple<NavigationCellInfo, GridViewCellInfo, bool> FindNextCellByNavigationDirection(FocusNavigationDirection navigationDirection, KeyEventArgs keyArgs)
        {
            NavigationCellInfo nextCell = null;
            GridViewCellInfo nextCellInfo = null;
            bool isInSameRow = false;

            switch (navigationDirection)
            {
                case FocusNavigationDirection.Top:
                case FocusNavigationDirection.Bottom:
                case FocusNavigationDirection.PageDown:
                case FocusNavigationDirection.PageUp:
                    isInSameRow = false;
                    if (this.CurrentCellInfo != null && this.CurrentCellInfo.IsValid)
                    {
                        nextCell = this.OnPageUpOrDownKeyDown(this.CurrentCellInfo, navigationDirection);
                    }
                    break;

                case FocusNavigationDirection.Next:
                case FocusNavigationDirection.Previous:
                    if (this.CurrentCell != null)
                    {
                        isInSameRow = true;
                        GridViewCell nextGridCell = null;
                        Tuple<GridViewCell, bool> searchResult;

                        if (this.IsInEditMode)
                        {
                            searchResult = this.FindNextEditableCell(navigationDirection);
                            nextGridCell = searchResult.Item1;
                        }
                        else
                        {
                            searchResult = this.FindNextVisibleCell(navigationDirection);
                            nextGridCell = searchResult.Item1;
                        }

                        // Item2 set with no cell means the search ended without a target. Focus is
                        // pinned to the grid and no move happens.
                        if (nextGridCell == null && searchResult.Item2)
                        {
                            this.PreserveFocus();
                            return null;
                        }

                        nextCellInfo = nextGridCell != null ? new GridViewCellInfo(nextGridCell) : null;
                        // A Tab or Shift+Tab that wraps to another row counts as a row change, so
                        // vertical scrolling is used.
                        isInSameRow = nextCellInfo != null ? nextCellInfo.Item == this.CurrentCellInfo.Item : false;

                        if (nextCellInfo != null)
                        {
                            nextCell = new NavigationCellInfo { ItemIndex = this.Items.IndexOf(nextCellInfo.Item), Column = nextCellInfo.Column };
                        }
                    }
                    break;

                case FocusNavigationDirection.First:
                case FocusNavigationDirection.Last:
                case FocusNavigationDirection.Left:
                case FocusNavigationDirection.Right:
                case FocusNavigationDirection.Up:
                case FocusNavigationDirection.Down:
                    isInSameRow = true;
                    nextCell = this.OnArrowKeyDown(this.CurrentCellInfo, navigationDirection, keyArgs);
                    // Up and Down always change the row, even though they go through the same
                    // arrow path.
                    if (navigationDirection == FocusNavigationDirection.Down || navigationDirection == FocusNavigationDirection.Up)
                    {
                        isInSameRow = false;
                    }
                    break;

                case FocusNavigationDirection.Home:
                case FocusNavigationDirection.End:
                    if (this.CurrentCellInfo != null && this.CurrentCellInfo.IsValid && this.InternalColumns.Count > 0 && this.Items.Count > 0)
                    {
                        isInSameRow = false;
                        bool isHome = navigationDirection == FocusNavigationDirection.Home;
                        int rowIndex = isHome ? 0 : this.Items.Count - 1;

                        // Home on the first row, or End on the last, stays in the current row.
                        if (rowIndex == this.Items.IndexOf(this.CurrentCellInfo.Item))
                        {
                            isInSameRow = true;
                        }

                        // Home targets the first non-frozen visible column. Example: first visible
                        // index 0 with 2 frozen columns gives display index 2. End targets the
                        // last visible column.
                        GridViewColumn column = this.ColumnFromDisplayIndex(isHome
                            ? this.InternalColumns.FirstVisibleDisplayIndex + this.FrozenColumnCount
                            : this.InternalColumns.LastVisibleDisplayIndex);
                        nextCell = new NavigationCellInfo { ItemIndex = rowIndex, Column = column };
                    }
                    break;
            }

            return new Tuple<NavigationCellInfo, GridViewCellInfo, bool>(nextCell, nextCellInfo, isInSameRow);
        }

        private Action ExecutePendingCommandAction()
        {
            return () => this.ExecutePendingCommand(false);
        }

        /// <summary>
        /// Runs after the async scroll, when the target row container exists.
        /// </summary>
        private Action<FrameworkElement> NextCellFocusedAction(NavigationCellInfo nextCell)
        {
            return (FrameworkElement element) =>
            {
                MakeNextCellFocusedAndCurrent(nextCell, element as GridViewRow);
                this.ExecutePendingCommand(true);
            };
        }

        private static void MakeNextCellFocusedAndCurrent(NavigationCellInfo nextCell, GridViewRow row)
        {
            if (row == null)
            {
                return;
            }

            GridViewCell cell = null;
            if (row.Cells.Count > 0)
            {
                // Cells are matched by column, so a row whose cells are not yet realized does
                // nothing.
                cell = row.Cells.FirstOrDefault(c => c.Column == nextCell.Column) as GridViewCell;
            }

            if (cell != null)
            {
                cell.SetFocus();
                cell.IsCurrent = true;
            }
        }

        /// <summary>
        /// Scrolls the items by the mouse wheel delta.
        /// </summary>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (this.ItemsScrollViewer != null)
            {
                // The event is marked handled only if the scroll viewer actually scrolled, so an
                // unused wheel can bubble to outer scrollers.
                e.Handled = this.ItemsScrollViewer.HandleMouseWheel(e.Delta);
            }
        }

        internal void PreserveFocus()
        {
            // Focus() on the grid needs IsTabStop, so it is raised briefly and restored
            // afterwards. This runs only if focus is already inside the grid.
            if (this.IsKeyboardFocusWithin || this.ContainsFocus)
            {
                bool tabStopChanged = false;
                if (!this.IsTabStop)
                {
                    tabStopChanged = true;
                    this.IsTabStop = true;
                }

                this.Focus();

                if (tabStopChanged)
                {
                    this.IsTabStop = false;
                }
            }
        }

        internal bool GetIfNextMoveWillLeaveCurrentRow(FocusNavigationDirection navigationDirection)
        {
            bool willLeaveRow = false;

            switch (navigationDirection)
            {
                case FocusNavigationDirection.Next:
                case FocusNavigationDirection.Previous:
                    IList<GridViewColumn> columns = null;
                    // In edit mode only visible columns editable for this row count, matching
                    // FindNextEditableCell. Otherwise all visible columns count.
                    if (this.CurrentCell.IsInEditMode)
                    {
                        columns = this.Columns.Cast<GridViewColumn>()
                            .Where(c => c.CanEdit(this.CurrentCell.DataContext) && c.IsVisible)
                            .ToList();
                    }
                    else
                    {
                        columns = this.Columns.Cast<GridViewColumn>()
                            .Where(c => c.IsVisible)
                            .ToList();
                    }

                    // Leaving the row is decided by position in the filtered list. If the current
                    // column is not in that list, IndexOf is -1 and neither end matches.
                    willLeaveRow = navigationDirection == FocusNavigationDirection.Next
                        ? columns.IndexOf(this.CurrentCell.Column) == columns.Count - 1
                        : columns.IndexOf(this.CurrentCell.Column) == 0;
                    break;

                case FocusNavigationDirection.First:
                case FocusNavigationDirection.Last:
                case FocusNavigationDirection.Left:
                case FocusNavigationDirection.Right:
                    willLeaveRow = false;
                    break;

                case FocusNavigationDirection.Up:
                case FocusNavigationDirection.Down:
                    willLeaveRow = true;
                    break;
            }

            return willLeaveRow;
        }

        private bool HandleDownKey(ref int nextRowIndex, bool controlModifier, KeyboardNavigationMode keyboardNavigationMode)
        {
            if (controlModifier)
            {
                // Math.Max keeps the index at 0 for an empty Items; the range check in
                // OnArrowKeyDown then rejects it.
                nextRowIndex = Math.Max(0, this.Items.Count - 1);
            }
            else
            {
                nextRowIndex++;
                // Past the last row: Cycle wraps to 0, Contained swallows the key, and any other
                // mode moves focus out of the grid downward.
                if (nextRowIndex >= this.Items.Count)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextRowIndex = 0;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Down));
                        return true;
                    }
                }
            }

            return false;
        }

        private bool HandleUpKey(ref int nextRowIndex, bool controlModifier, KeyboardNavigationMode keyboardNavigationMode)
        {
            if (controlModifier)
            {
                nextRowIndex = 0;
            }
            else
            {
                nextRowIndex--;
                // Before the first row: Cycle wraps to the last row, Contained swallows, and other
                // modes move focus upward out of the grid.
                if (nextRowIndex < 0)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextRowIndex = this.Items.Count - 1;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Up));
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool HandleRightKey(bool controlModifier, ref int nextDisplayIndex, KeyboardNavigationMode keyboardNavigationMode)
        {
            if (controlModifier)
            {
                // Clamped to 0 when there is no visible column (index -1). A Ctrl move already at
                // the edge returns true, so the key is consumed without a move.
                int lastVisibleDisplayIndex = Math.Max(0, this.InternalColumns.LastVisibleDisplayIndex);
                if (nextDisplayIndex == lastVisibleDisplayIndex)
                {
                    return true;
                }

                nextDisplayIndex = lastVisibleDisplayIndex;
            }
            else
            {
                nextDisplayIndex++;
                int columnCount = this.Columns.Count;
                // Hidden columns are skipped by display order. Reaching Count means no visible
                // column lies to the right.
                while (nextDisplayIndex < columnCount)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(nextDisplayIndex);
                    if (column.IsVisible)
                    {
                        break;
                    }

                    nextDisplayIndex++;
                }

                if (nextDisplayIndex >= this.Columns.Count)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextDisplayIndex = this.InternalColumns.FirstVisibleDisplayIndex;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Right));
                        return true;
                    }
                }
            }

            return false;
        }

        internal bool HandleLeftKey(bool controlModifier, ref int nextDisplayIndex, KeyboardNavigationMode keyboardNavigationMode)
        {
            return this.HandleLeftKey(controlModifier, ref nextDisplayIndex, keyboardNavigationMode, false);
        }

        internal bool HandleLeftKey(bool controlModifier, ref int nextDisplayIndex, KeyboardNavigationMode keyboardNavigationMode, bool isHomeKeyPressed)
        {
            if (controlModifier)
            {
                // The frozen offset applies only to the real Home key.
                int frozenOffset = isHomeKeyPressed ? this.FrozenColumnCount : 0;
                int firstDisplayIndex = this.InternalColumns.FirstVisibleDisplayIndex + frozenOffset;
                if (nextDisplayIndex == firstDisplayIndex)
                {
                    return true;
                }

                nextDisplayIndex = firstDisplayIndex;
            }
            else
            {
                nextDisplayIndex--;
                // Hidden columns are skipped leftward. A result below 0 means no visible column
                // lies to the left.
                while (nextDisplayIndex >= 0)
                {
                    GridViewColumn column = this.ColumnFromDisplayIndex(nextDisplayIndex);
                    if (column.IsVisible)
                    {
                        break;
                    }

                    nextDisplayIndex--;
                }

                if (nextDisplayIndex < 0)
                {
                    if (keyboardNavigationMode == KeyboardNavigationMode.Cycle)
                    {
                        nextDisplayIndex = this.InternalColumns.LastVisibleDisplayIndex;
                    }
                    else
                    {
                        if (keyboardNavigationMode == KeyboardNavigationMode.Contained)
                        {
                            return true;
                        }

                        this.MoveFocus(new TraversalRequest(System.Windows.Input.FocusNavigationDirection.Left));
                        return true;
                    }
                }
            }

            return false;
        }

        internal GridViewCellBase TryFindCell(object item, GridViewColumn column)
        {
            GridViewRow row = this.GetRowForItem(item, false);
            // Cells are fetched by position in InternalColumns, not by display index.
            int columnIndex = this.InternalColumns.IndexOf(column);
            if (row != null && columnIndex >= 0)
            {
                return row.TryGetCell(columnIndex);
            }

            return null;
        }

        #endregion
    }
}
