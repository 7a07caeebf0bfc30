/*
 * Handles drag and drop for a grid's header cells and its group panel. A header cell dragged onto
 * another header cell reorders columns, a header cell dragged onto the panel adds a grouping, and
 * a panel cell dragged within or off the panel moves or removes its grouping. The constructor
 * hooks cell load and unload events so each header cell gets its own drag handlers, and
 * TrackGroupPanel does the same for the panel and its cells. A drag starts in one of the
 * DragInitialize handlers, which store a drag cue and a payload in static properties shared by
 * every instance. DragOver handlers read that payload to set effects, drop marks and insertion
 * points, and during header drags they preview the reorder live. Drop, completion and
 * QueryContinueDrag handlers then commit the change or roll it back, and clear the shared state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Telerik.Windows.Controls;
using Telerik.Windows.DragDrop;
using Telerik.Windows.DragDrop.Behaviors;
using DragEventHandler = Telerik.Windows.DragDrop.DragEventHandler;
using GiveFeedbackEventHandler = Telerik.Windows.DragDrop.GiveFeedbackEventHandler;
using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
using QueryContinueDragEventHandler = Telerik.Windows.DragDrop.QueryContinueDragEventHandler;
using QueryContinueDragEventArgs = Telerik.Windows.DragDrop.QueryContinueDragEventArgs;

namespace Telerik.Windows.Controls.GridView
{
    internal class DragDropController
    {
        private GridViewDataControl dataControl;
        private GridViewGroupPanel groupPanel;
        /// <summary>
        /// Set to true by group panel drag over, group cell drag start and group cell drag over.
        /// Set to false on panel drag leave and when a header drag completes.
        /// OnGroupCellDragDropCompleted reads it to tell whether a group cell drag ended outside
        /// the panel.
        /// </summary>
        private bool isDraggingOverGroupPanel;

        /// <summary>
        /// These four properties are static, so every controller shares them. A drag that starts in
        /// one grid is visible to the handlers of any other grid.
        /// </summary>
        private static object CurrentDragCue { get; set; }
        /// <summary>
        /// Kept here so that OnHeaderCellQueryContinueDrag can read the reorder options, and so
        /// that ClearControllerCache can strip the cell references from the payload after a drop.
        /// </summary>
        private static object CurrentPayload { get; set; }
        /// <summary>
        /// Set when a header drag starts. OnHeaderCellDragOver accepts a header drop only when this
        /// controller's grid is the grid the drag came from.
        /// </summary>
        private static GridViewDataControl SourceDataControl { get; set; }
        /// <summary>
        /// True from a drag initialize in this class until the drag completes or is dropped on the
        /// grid. While it is false, group panel drag over forces the root cursor to an arrow.
        /// </summary>
        private static bool IsControllerSourceOfDrag { get; set; }

        /// <summary>
        /// Initializes a new instance of the DragDropController class.
        /// </summary>
        /// <param name="dataControl"></param>
        public DragDropController(GridViewDataControl dataControl)
        {
            // A null grid is rejected here, because every handler below dereferences dataControl
            // without checking it.
            if (dataControl == null)
            {
                throw new ArgumentNullException("dataControl");
            }

            this.TrackDataControl(dataControl);
        }

        #region Track GridViewDataControl

        /// <summary>
        /// Handle the events for GridViewDataControl.
        /// </summary>
        /// <param name="dc"></param>
        private void TrackDataControl(GridViewDataControl dc)
        {
            if (dc != null)
            {
                // Header cell handlers are attached per cell as each cell loads and are removed
                // when it unloads. Only loaded cells therefore point at this controller.
                dc.AddHandler(GridViewDataControl.CellLoadedEvent, new EventHandler<CellEventArgs>(this.OnHeaderCellLoaded));
                dc.AddHandler(GridViewDataControl.CellUnloadedEvent, new EventHandler<CellEventArgs>(this.OnHeaderCellUnloaded));

                this.dataControl = dc;

                // The final true asks for the handler to run even when the event is already
                // handled. OnHeaderCellDrop and OnGroupPanelDrop both mark their drops handled,
                // and this handler still needs to clear drop marks and the shared cache after
                // them.
                DragDropManager.AddDropHandler(this.dataControl, new DragEventHandler(this.OnGridViewDrop), true);
                DragDropManager.AddDragOverHandler(this.dataControl, new DragEventHandler(this.OnGridViewDragOver));
            }
        }

        /// <summary>
        /// Runs for any drag over the grid. It hides the no-drop cursor for cell drags and records
        /// whether the pointer is over this controller's own group panel. It also hides the drop
        /// mark of every header cell except the one under the pointer, so only the hovered cell can
        /// keep a mark.
        /// </summary>
        internal void OnGridViewDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            FrameworkElement draggedCell = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedCell") as FrameworkElement;

            if (draggedCell != null)
            {
                Grid dragCue = CurrentDragCue as Grid;
                DraggedElement element = DragDropHelper.GetElement(dragCue);

                if (element != null)
                {
                    element.HideNoCursor();
                }
            }

            GridViewGroupPanel destinationGroupPanel = (e.OriginalSource as GridViewGroupPanel) ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewGroupPanel>();

            // Only the panel tracked by this controller counts. A panel belonging to another grid
            // leaves the flag false.
            this.isDraggingOverGroupPanel = destinationGroupPanel != null && destinationGroupPanel == this.groupPanel;

            GridViewHeaderCell destinationCell = (e.OriginalSource as GridViewHeaderCell) ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewHeaderCell>();

            this.HideHeaderCellDropMarks(destinationCell);
        }

        /// <summary>
        /// Cleanup after any drop on the grid. It hides all drop marks, hides the no-drop cursor
        /// and resets the root cursor, then clears the static drag state shared by all controllers.
        /// </summary>
        internal void OnGridViewDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            if (this.dataControl.HeaderRow != null)
            {
                this.HideHeaderCellDropMarks(null);
            }

            Grid dragCue = CurrentDragCue as Grid;
            DraggedElement element = DragDropHelper.GetElement(dragCue);

            if (element != null)
            {
                element.HideNoCursor();
            }

            if (ApplicationHelper.RootVisual != null)
            {
                ApplicationHelper.RootVisual.Cursor = Cursors.Arrow;
            }

            IsControllerSourceOfDrag = false;
            ClearControllerCache();
        }

        #endregion

        #region Group panel DND

        /// <summary>
        /// The cell and reorder options are removed from the payload before the reference to it is
        /// dropped, so the payload no longer holds a header or panel cell. After that, the cue, the
        /// payload and the source grid are all reset.
        /// </summary>
        private static void ClearControllerCache()
        {
            DragDropPayloadManager.SetData(CurrentPayload, "DraggedCell", null);
            DragDropPayloadManager.SetData(CurrentPayload, "HeaderCellReorderOptions", null);
            CurrentDragCue = null;
            CurrentPayload = null;
            SourceDataControl = null;
        }

        /// <summary>
        /// With null, every header cell's drop mark is hidden. With a cell, all cells except that
        /// one are hidden, which lets the hovered cell keep its mark.
        /// </summary>
        internal void HideHeaderCellDropMarks(GridViewHeaderCell destinationCell)
        {
            if (this.dataControl.HeaderRow != null)
            {
                GridViewHeaderCell cell;
                foreach (GridViewCellBase baseCell in this.dataControl.HeaderRow.Cells)
                {
                    cell = baseCell as GridViewHeaderCell;

                    if (cell != null)
                    {
                        if (destinationCell == null || destinationCell != cell)
                        {
                            cell.HideDropMark();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The previous panel is untracked before the new one is hooked. Calling this with a
        /// different panel moves all the handlers across, and calling it with null just detaches
        /// them.
        /// </summary>
        public void TrackGroupPanel(GridViewGroupPanel panel)
        {
            // Handle GroupPanel
            this.UntrackGroupPanel(this.groupPanel);

            if (panel != null)
            {
                this.InitializeGroupPanelDragDrop(panel);
            }

            this.groupPanel = panel;

            if (this.groupPanel != null)
            {
                // Group cells are created inside the panel. These routed events are what let each
                // cell be given, and later lose, its own drag handlers.
                this.groupPanel.AddHandler(GridViewGroupPanel.GroupCellLoadedEvent, new RadRoutedEventHandler(this.OnGroupCellLoaded));
                this.groupPanel.AddHandler(GridViewGroupPanel.GroupCellUnloadingEvent, new RadRoutedEventHandler(this.OnGroupCellUnloading));
            }
        }

        /// <summary>
        /// Decides the effect for a drag over the panel. It shows insertion points for a groupable
        /// header cell (reorder options present) or for any panel cell. It then accepts the drop
        /// only on this controller's own panel and only when CanDropOnGroupPanel passes for the
        /// dragged cell.
        /// </summary>
        internal void OnGroupPanelDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            HeaderCellReorderOptions dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, "HeaderCellReorderOptions") as HeaderCellReorderOptions;
            object draggedElement = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedCell");
            GridViewHeaderCell draggedHeaderCell = draggedElement as GridViewHeaderCell;
            GridViewGroupPanelCell draggedPanelCell = draggedElement as GridViewGroupPanelCell;

            GridViewGroupPanel destinationGroupPanel = (e.OriginalSource as GridViewGroupPanel) ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewGroupPanel>();

            // Panel cell payloads carry no reorder options, so for them the index stays at -1 and
            // only the panel cell test below can show insertion points.
            int initialIndex = dragOptions != null ? dragOptions.InitialDisplayIndex : -1;

            // initialIndex is = -1 if we are not dragging over GridViewHeaderRow
            if ((initialIndex >= 0 && draggedHeaderCell != null && draggedHeaderCell.Column != null && draggedHeaderCell.Column.CanGroup()) || draggedPanelCell != null)
            {
                // Insertion points can appear here before acceptance is checked. The else branch
                // below hides them again when the drop is refused.
                this.groupPanel.ToggleInsertionPointVisibility(e.GetPosition(destinationGroupPanel), destinationGroupPanel);
            }

            if (this.groupPanel == destinationGroupPanel)
            {
                // Only one of the two casts is non-null. Each overload returns false for null, so
                // calling both covers header cells and panel cells alike.
                bool canDrop = this.CanDropOnGroupPanel(draggedHeaderCell) || this.CanDropOnGroupPanel(draggedPanelCell);

                if (canDrop)
                {
                    e.Effects = DragDropEffects.All;
                }
                else
                {
                    e.Effects = DragDropEffects.None;
                    this.groupPanel.HideInsertionPoints();
                }
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            // The flag is set whatever effect was chosen, because the pointer is over a panel
            // either way.
            if (!this.isDraggingOverGroupPanel)
            {
                this.isDraggingOverGroupPanel = true;
            }

            Grid dragCue = CurrentDragCue as Grid;
            DraggedElement element = null;

            if (dragCue != null)
            {
                element = DragDropHelper.GetElement(dragCue);
            }

            // The no-drop cursor is positioned relative to the drag cue element.
            if (e.Effects == DragDropEffects.None && element != null)
            {
                Point p = e.GetPosition(element);
                element.ShowNoCursor(p);
            }
            else if (element != null)
            {
                element.HideNoCursor();
            }

            if (!IsControllerSourceOfDrag)
            {
                ApplicationHelper.RootVisual.Cursor = Cursors.Arrow;      
            }

            // Marking the event handled stops ancestor DragOver handlers that were registered
            // without handled events from running for this event. That includes OnGridViewDragOver
            // when the panel sits inside the grid.
            e.Handled = true;
        }

        /// <summary>
        /// A header cell can be grouped on only if it belongs to this grid, its column allows
        /// grouping, and no column group descriptor already uses that column.
        /// </summary>
        internal bool CanDropOnGroupPanel(GridViewHeaderCell cell)
        {
            return cell != null && cell.IsOwnerGridViewItemsControl(this.dataControl) && cell.Column != null && cell.Column.CanGroup() && !this.IsAlreadyGroupedByColumn(cell.Column);
        }

        /// <summary>
        /// Two cases. A header cell adds a new ascending grouping at the insertion point. A panel
        /// cell moves its existing grouping to the insertion point. A header cell whose column is
        /// already grouped returns early and leaves the event unhandled.
        /// </summary>
        internal void OnGroupPanelDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            object payload = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedCell");
            GridViewHeaderCell headerCell = payload as GridViewHeaderCell;

            this.groupPanel.HideInsertionPoints();

            if (headerCell != null && this.IsAlreadyGroupedByColumn(headerCell.Column))
            {
                return;
            }

            if (e.Effects != DragDropEffects.None && headerCell != null)
            {
                ColumnGroupDescriptor groupDescriptor = new ColumnGroupDescriptor();
                groupDescriptor.Column = headerCell.Column;
                groupDescriptor.SortDirection = System.ComponentModel.ListSortDirection.Ascending;

                // Place inserts the grouping at the index chosen by the panel's insertion point.
                this.dataControl.RequestGrouping(groupDescriptor, this.groupPanel.InsertionPointIndex, GroupingEventAction.Place);
            }

            GridViewGroupPanelCell panelCell = payload as GridViewGroupPanelCell;
            if (e.Effects != DragDropEffects.None && panelCell != null)
            {
                this.groupPanel.HideInsertionPoints();

                // Insertion points sit between items, so for N groupings the index runs from 0 to
                // N. Insertion at originalIndex or originalIndex + 1 means the gap right before or
                // right after the dragged cell, which changes nothing.
                int originalIndex = this.dataControl.GroupDescriptors.IndexOf(panelCell.GroupDescriptor);

                // Checks if the on the draggedCell and insertion points are equal.
                bool noReorderIndexChange = originalIndex == this.groupPanel.InsertionPointIndex || originalIndex + 1 == this.groupPanel.InsertionPointIndex;

                if (!noReorderIndexChange)
                {
                    // Removing the cell shifts later positions left by one. Example: with
                    // groupings A, B, C, dragging A (index 0) to insertion point 3 gives 3 - 1 =
                    // 2, so the order becomes B, C, A. Dragging C (index 2) to insertion point 0
                    // keeps 0, giving C, A, B.
                    int destinationIndex = originalIndex < this.groupPanel.InsertionPointIndex ? this.groupPanel.InsertionPointIndex - 1 : this.groupPanel.InsertionPointIndex;
                    this.dataControl.RequestGrouping(panelCell.GroupDescriptor, destinationIndex, GroupingEventAction.Move);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// AllowDrop together with DragOver, Drop and DragLeave handlers is what lets the panel
        /// receive header cells and its own cells.
        /// </summary>
        private void InitializeGroupPanelDragDrop(GridViewGroupPanel panel)
        {
            panel.AllowDrop = true;
            DragDropManager.AddDragOverHandler(panel, new DragEventHandler(this.OnGroupPanelDragOver));
            DragDropManager.AddDropHandler(panel, new DragEventHandler(this.OnGroupPanelDrop));
            DragDropManager.AddDragLeaveHandler(panel, new DragEventHandler(this.OnGroupPanelDragLeave));
        }

        /// <summary>
        /// Removal works with fresh delegate instances because delegates compare equal when their
        /// target and method match.
        /// </summary>
        private void UnitializeGroupPanelDragDrop(GridViewGroupPanel panel)
        {
            panel.AllowDrop = false;
            DragDropManager.RemoveDragOverHandler(panel, new DragEventHandler(this.OnGroupPanelDragOver));
            DragDropManager.RemoveDropHandler(panel, new DragEventHandler(this.OnGroupPanelDrop));
            DragDropManager.RemoveDragLeaveHandler(panel, new DragEventHandler(this.OnGroupPanelDragLeave));
        }

        private void UntrackGroupPanel(GridViewGroupPanel gp)
        {
            if (gp != null)
            {
                this.UnitializeGroupPanelDragDrop(gp);
                gp.RemoveHandler(GridViewGroupPanel.GroupCellLoadedEvent, new RadRoutedEventHandler(this.OnGroupCellLoaded));
                gp.RemoveHandler(GridViewGroupPanel.GroupCellUnloadingEvent, new RadRoutedEventHandler(this.OnGroupCellUnloading));
            }
        }

        /// <summary>
        /// A panel cell is accepted only if it lives in the panel this controller currently tracks.
        /// </summary>
        private bool CanDropOnGroupPanel(GridViewGroupPanelCell cell)
        {
            return cell != null && cell.ParentOfType<GridViewGroupPanel>() == this.groupPanel;
        }

        /// <summary>
        /// Only column group descriptors are compared. Group descriptors of other types never block
        /// a new grouping.
        /// </summary>
        private bool IsAlreadyGroupedByColumn(GridViewColumn gridViewColumn)
        {
            return this.dataControl.GroupDescriptors.OfType<ColumnGroupDescriptor>().Any(d => d.Column == gridViewColumn);
        }

        /// <summary>
        /// Collapses every insertion point and clears the flag. If the drag then ends outside the
        /// panel, OnGroupCellDragDropCompleted sees the flag as false.
        /// </summary>
        private void OnGroupPanelDragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            this.ClearGroupPandelDropIndicators();

            this.isDraggingOverGroupPanel = false;
        }

        /// <summary>
        /// The original source is taken to be the panel item, and its cell is the element that
        /// receives drag behaviour.
        /// </summary>
        private void OnGroupCellLoaded(object sender, RadRoutedEventArgs e)
        {
            GridViewGroupPanelCell cell = (e.OriginalSource as GridViewGroupPanelItem).Cell;
            this.InitializeGroupPanelCellDragDrop(cell);
        }

        private void OnGroupCellUnloading(object sender, RadRoutedEventArgs e)
        {
            GridViewGroupPanelCell cell = (e.OriginalSource as GridViewGroupPanelItem).Cell;

            if (cell != null)
            {
                this.DeinitializeGroupPanelCellDragDrop(cell);
            }
        }

        /// <summary>
        /// Enables mouse dragging, captured dragging and touch hold-and-move dragging on the cell.
        /// The GiveFeedback handler is shared with header cells, so both kinds of drag show an
        /// arrow cursor.
        /// </summary>
        private void InitializeGroupPanelCellDragDrop(GridViewGroupPanelCell cell)
        {
            DragDropManager.SetAllowDrag(cell, true);
            DragDropManager.SetAllowCapturedDrag(cell, true);
            DragDropManager.SetTouchDragTrigger(cell, Telerik.Windows.DragDrop.TouchDragTrigger.HoldAndTranslation);

            DragDropManager.AddDragInitializeHandler(cell, new DragInitializeEventHandler(this.OnGroupCellDragInitialize));
            DragDropManager.AddDragOverHandler(cell, new DragEventHandler(this.OnGroupCellDragOver));
            DragDropManager.AddDragDropCompletedHandler(cell, new DragDropCompletedEventHandler(this.OnGroupCellDragDropCompleted));
            DragDropManager.AddDropHandler(cell, new DragEventHandler(this.OnGroupCellDrop));
            DragDropManager.AddGiveFeedbackHandler(cell, new GiveFeedbackEventHandler(this.OnHeaderCellGiveFeedback));
            DragDropManager.AddDragLeaveHandler(cell, new DragEventHandler(OnGroupPanelCellDragLeave));
        }

        /// <summary>
        /// Undoes each setting and handler that InitializeGroupPanelCellDragDrop applied, and turns
        /// the touch trigger off.
        /// </summary>
        private void DeinitializeGroupPanelCellDragDrop(GridViewGroupPanelCell cell)
        {
            DragDropManager.SetAllowDrag(cell, false);
            DragDropManager.SetAllowCapturedDrag(cell, false);
            DragDropManager.SetTouchDragTrigger(cell, Telerik.Windows.DragDrop.TouchDragTrigger.None);

            DragDropManager.RemoveDragInitializeHandler(cell, new DragInitializeEventHandler(this.OnGroupCellDragInitialize));
            DragDropManager.RemoveDragOverHandler(cell, new DragEventHandler(this.OnGroupCellDragOver));
            DragDropManager.RemoveDragDropCompletedHandler(cell, new DragDropCompletedEventHandler(this.OnGroupCellDragDropCompleted));
            DragDropManager.RemoveDropHandler(cell, new DragEventHandler(this.OnGroupCellDrop));
            DragDropManager.RemoveGiveFeedbackHandler(cell, new GiveFeedbackEventHandler(this.OnHeaderCellGiveFeedback));
            DragDropManager.RemoveDragLeaveHandler(cell, new DragEventHandler(OnGroupPanelCellDragLeave));
        }

        /// <summary>
        /// Starts a group cell drag. The cue is built from the cell and made 1.5 times taller, so a
        /// cue 20 high becomes 30. The payload carries only the dragged cell, with no reorder
        /// options.
        /// </summary>
        private void OnGroupCellDragInitialize(object sender, DragInitializeEventArgs e)
        {
            GridViewGroupPanelCell groupPanelCell = sender as GridViewGroupPanelCell;

            e.AllowedEffects = DragDropEffects.All;
            // The drag begins inside the panel, so the flag starts as true. Completion then
            // removes the grouping only if a DragLeave cleared the flag or the effect is None.
            this.isDraggingOverGroupPanel = true;

            // Create and set the drag cue and data
            CurrentDragCue = DragDropHelper.CreateDragCue(groupPanelCell);
            (CurrentDragCue as Grid).Height = (CurrentDragCue as Grid).Height * 3.0d / 2.0d;

            e.DragVisual = CurrentDragCue;

            var payload = DragDropPayloadManager.GeneratePayload(null);
            payload.SetData("DraggedCell", groupPanelCell);
            CurrentPayload = payload;

            e.Data = payload;

            e.Handled = true;

            IsControllerSourceOfDrag = true;
        }

        /// <summary>
        /// Uses the same acceptance rule as OnGroupPanelDragOver, for the case where the pointer is
        /// over a group cell.
        /// </summary>
        private void OnGroupCellDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            FrameworkElement draggedCell = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedCell") as FrameworkElement;

            Grid dragCue = CurrentDragCue as Grid;
            DraggedElement element = null;

            if (dragCue != null)
            {
                element = DragDropHelper.GetElement(dragCue);
            }

            if (this.CanDropOnGroupPanel(draggedCell as GridViewHeaderCell) || this.CanDropOnGroupPanel(draggedCell as GridViewGroupPanelCell))
            {
                e.Effects = DragDropEffects.All;
            }
            else
            {
                e.Effects = DragDropEffects.None;
            }

            if (e.Effects == DragDropEffects.None && element != null)
            {
                // MouseClickPoint is recorded in root visual coordinates when a header drag
                // starts. Here it is transformed into the dragged cell's coordinates to place the
                // no-drop cursor.
                Point p = ApplicationHelper.RootVisual.TransformToVisualSafe(draggedCell).Transform(this.MouseClickPoint);
                element.ShowNoCursor(p);
            }
            else if (element != null)
            {
                element.HideNoCursor();
            }

            // Hovering any group cell counts as being over the panel, so the flag is kept true.
            this.isDraggingOverGroupPanel = true;
        }

        /// <summary>
        /// A drop onto a group cell. When the effect is None, the sender cell's grouping is removed
        /// first. In every case the drop is then handled as a panel drop, so the panel's insertion
        /// index decides the placement.
        /// </summary>
        private void OnGroupCellDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            GridViewGroupPanelCell groupPanelCell = sender as GridViewGroupPanelCell;

            if (e.Effects == DragDropEffects.None)
            {
                this.CleanGroupCellDragOperation(groupPanelCell);
            }

            this.OnGroupPanelDrop(sender, e);

            e.Handled = true;
        }

        /// <summary>
        /// Runs on the source cell when its drag ends. If the drop was refused, or the drag left
        /// the panel, the cell's grouping is removed, which is how dragging a group off the panel
        /// ungroups it.
        /// </summary>
        private void OnGroupCellDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragDropCompletedEventArgs e)
        {
            GridViewGroupPanelCell groupPanelCell = sender as GridViewGroupPanelCell;

            Grid dragCue = CurrentDragCue as Grid;
            DraggedElement element = DragDropHelper.GetElement(dragCue);

            if (element != null)
            {
                element.HideNoCursor();
            }

            if (e.Effects == DragDropEffects.None || !this.isDraggingOverGroupPanel)
            {
                this.CleanGroupCellDragOperation(groupPanelCell);

                this.isDraggingOverGroupPanel = false;
            }

            IsControllerSourceOfDrag = false;
        }

        private void OnGroupPanelCellDragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            this.ClearGroupPandelDropIndicators();
        }

        /// <summary>
        /// Each item has a left and a right insertion point, and both are collapsed for every
        /// index.
        /// </summary>
        private void ClearGroupPandelDropIndicators()
        {
            for (int i = 0; i < this.groupPanel.Items.Count; i++)
            {
                this.groupPanel.SetInsertionPointVisibility(i, Visibility.Collapsed);
                this.groupPanel.SetRightInsertionPointVisibility(i, Visibility.Collapsed);
            }
        }

        /// <summary>
        /// Remove needs no position, so -1 is passed as the index.
        /// </summary>
        private void CleanGroupCellDragOperation(GridViewGroupPanelCell cell)
        {
            this.HideHeaderCellDropMarks(null);
            this.dataControl.RequestGrouping(cell.GroupDescriptor, -1, GroupingEventAction.Remove);
        }
        #endregion

        #region Columns DND

        /// <summary>
        /// True only while CancelColumnReorder runs. Reordering requests that arrive during the
        /// rollback are skipped in AdjustDropIndex and OnHeaderCellDrop.
        /// </summary>
        private bool CancelColumnReorderInProgress { get; set; } 

        /// <summary>
        /// Set when a preview reorder is refused, or when a header drop or completion ends with no
        /// effect. The next QueryContinueDrag then rolls the reorder back and cancels the drag. It
        /// is reset when a header drag starts.
        /// </summary>
        private bool ShouldCancelColumnReorder { get; set; } 

        /// <summary>
        /// The header drag's start point, in root visual coordinates.
        /// </summary>
        private Point MouseClickPoint { get; set; }

        /// <summary>
        /// Display index of the dragged header cell at drag start. AdjustDropIndex uses it as the
        /// target index when the hovered cell has no column.
        /// </summary>
        private static int StartColumnDisplayIndex { get; set; }

        /// <summary>
        /// Cells whose ParentDataControl is a different grid are ignored. Deinitializing first
        /// means a cell that loads again never gets its handlers attached twice.
        /// </summary>
        private void OnHeaderCellLoaded(object sender, CellEventArgs e)
        {
            GridViewHeaderCell headerCell = e.Cell as GridViewHeaderCell;

            if (headerCell != null && headerCell.ParentDataControl == this.dataControl)
            {
                this.DeinitializeHeaderCellDragDrop(headerCell);
                this.InitializeHeaderCellDragDrop(headerCell);
            }
        }

        private void OnHeaderCellUnloaded(object sender, CellEventArgs e)
        {
            GridViewHeaderCell headerCell = e.Cell as GridViewHeaderCell;

            if (headerCell != null && headerCell.ParentDataControl == this.dataControl)
            {
                this.DeinitializeHeaderCellDragDrop(headerCell);
            }
        }

        /// <summary>
        /// The touch trigger is written only when it differs, so an existing hold-and-move setting
        /// is left as it is.
        /// </summary>
        private void InitializeHeaderCellDragDrop(GridViewHeaderCell cell)
        {
            cell.AllowDrop = true;
            DragDropManager.SetAllowDrag(cell, true);

            var mode = DragDropManager.GetTouchDragTrigger(cell);
            
            if (mode != TouchDragTrigger.HoldAndTranslation)
            {
                DragDropManager.SetTouchDragTrigger(cell, Telerik.Windows.DragDrop.TouchDragTrigger.HoldAndTranslation);
            }

            DragDropManager.AddDragInitializeHandler(cell, new DragInitializeEventHandler(this.OnHeaderCellDragInitialize));
            DragDropManager.AddDragOverHandler(cell, new DragEventHandler(this.OnHeaderCellDragOver));
            DragDropManager.AddDragDropCompletedHandler(cell, new DragDropCompletedEventHandler(this.OnHeaderCellDragDropCompleted));
            DragDropManager.AddDropHandler(cell, new DragEventHandler(this.OnHeaderCellDrop));
            DragDropManager.AddQueryContinueDragHandler(cell, new QueryContinueDragEventHandler(this.OnHeaderCellQueryContinueDrag));
            DragDropManager.AddGiveFeedbackHandler(cell, new GiveFeedbackEventHandler(this.OnHeaderCellGiveFeedback));
            DragDropManager.AddDragLeaveHandler(cell, new DragEventHandler(this.OnHeaderCellDragLeave));
        }

        /// <summary>
        /// Undoes AllowDrop, dragging and every handler. The touch trigger is left as it was.
        /// </summary>
        private void DeinitializeHeaderCellDragDrop(GridViewHeaderCell cell)
        {
            cell.AllowDrop = false;
            DragDropManager.SetAllowDrag(cell, false);

            DragDropManager.RemoveDragInitializeHandler(cell, new DragInitializeEventHandler(this.OnHeaderCellDragInitialize));
            DragDropManager.RemoveDragOverHandler(cell, new DragEventHandler(this.OnHeaderCellDragOver));
            DragDropManager.RemoveDragDropCompletedHandler(cell, new DragDropCompletedEventHandler(this.OnHeaderCellDragDropCompleted));
            DragDropManager.RemoveDropHandler(cell, new DragEventHandler(this.OnHeaderCellDrop));
            DragDropManager.RemoveQueryContinueDragHandler(cell, new QueryContinueDragEventHandler(this.OnHeaderCellQueryContinueDrag));
            DragDropManager.RemoveGiveFeedbackHandler(cell, new GiveFeedbackEventHandler(this.OnHeaderCellGiveFeedback));
            DragDropManager.RemoveDragLeaveHandler(cell, new DragEventHandler(this.OnHeaderCellDragLeave));
        }

        /// <summary>
        /// Starts a header drag. The drag is cancelled while the column is resizing, when the cell
        /// has no grid, when a Thumb lies under the start point, when the column can be neither
        /// reordered nor grouped, or when the header under the pointer is neither a valid reorder
        /// target nor a valid panel drop.
        /// </summary>
        internal void OnHeaderCellDragInitialize(object sender, DragInitializeEventArgs e)
        {
            GridViewHeaderCell cell = sender as GridViewHeaderCell;

            SourceDataControl = cell.Column.DataControl;

            Thumb thumb = cell.GetElementsInHostCoordinates<Thumb>(e.RelativeStartPoint).FirstOrDefault();

            GridViewHeaderCell parentCell = (e.OriginalSource as GridViewHeaderCell) ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewHeaderCell>(); ;

            bool canDrop = (parentCell == null || CanDropOnHeaderCell(cell, parentCell) || CanDropOnGroupPanel(cell)) && ((cell.ColumnCanBeReordered || cell.ColumnCanBeGrouped));

            if (cell.ColumnIsResizing || cell.ParentDataControl == null || !canDrop || thumb != null)
            {
                e.AllowedEffects = DragDropEffects.None;
                e.Cancel = true;
                return;
            }

            // canDrop is always true after the early return above, so this always allows every
            // effect.
            e.AllowedEffects = canDrop ? DragDropEffects.All : DragDropEffects.None;

            if (DragDropManager.GetAllowDrag(cell))
            {
                if (cell.ColumnCanBeReordered || cell.ColumnCanBeGrouped)
                {
                    if (canDrop)
                    {
                        // When the cell template holds a grid named PART_HeaderCellGrid, the cue
                        // is built from that grid. Otherwise it is built from the whole cell.
                        Grid cellGrid = cell.ChildrenOfType<Grid>().FirstOrDefault(delegate(Grid child) { return child.Name == "PART_HeaderCellGrid"; });

                        if (cellGrid != null)
                        {
                            CurrentDragCue = DragDropHelper.CreateDragCue(cellGrid);
                        }
                        else
                        {
                            CurrentDragCue = DragDropHelper.CreateDragCue(cell);
                        }

                        e.DragVisual = CurrentDragCue;

                        IDragPayload payload = DragDropPayloadManager.GeneratePayload(null);
                        // Both reorder indexes start at the cell's current display index. See
                        // GetHeaderCellReorderOptions.
                        payload.SetData("HeaderCellReorderOptions", GetHeaderCellReorderOptions(cell));
                        payload.SetData("DraggedCell", cell);
                        CurrentPayload = payload;

                        e.Data = payload;
                    }
                }
            }

            // Converts the start point from cell coordinates to root visual coordinates, for
            // OnGroupCellDragOver's cursor placement.
            this.MouseClickPoint = cell.TransformToVisualSafe(ApplicationHelper.RootVisual).Transform(e.RelativeStartPoint);

            e.Handled = true;

            IsControllerSourceOfDrag = true;
            this.ShouldCancelColumnReorder = false;

            StartColumnDisplayIndex = cell.GetColumnIndex();
        }

        /// <summary>
        /// InitialDisplayIndex stays fixed so a cancel can restore it. CurrentDisplayIndex follows
        /// the column as AdjustDropIndex previews each move.
        /// </summary>
        private static HeaderCellReorderOptions GetHeaderCellReorderOptions(GridViewHeaderCell cell)
        {
            return new HeaderCellReorderOptions() { InitialDisplayIndex = cell.GetColumnIndex(), CurrentDisplayIndex = cell.GetColumnIndex() };
        }

        /// <summary>
        /// Every header drag and group cell drag shows an arrow cursor and suppresses the default
        /// feedback.
        /// </summary>
        internal void OnHeaderCellGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);

            e.Handled = true;
        }

        internal void OnHeaderCellDragLeave(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            GridViewHeaderCell cell = sender as GridViewHeaderCell;

            if (cell != null)
            {
                HideDropMarks(cell);
            }
        }

        /// <summary>
        /// Sets the effect for a drag over a header cell. Accepting the drop requires a dragged
        /// header cell from this same grid and a reorderable target column. The pointer position
        /// sets the mark alignment, which decides whether the drop lands before or after the
        /// target. When the drop is accepted and the column can be reordered, the move is previewed
        /// at once.
        /// </summary>
        internal void OnHeaderCellDragOver(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            FrameworkElement draggedCell = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedCell") as FrameworkElement;
            GridViewHeaderCell draggedHeaderCell = draggedCell as GridViewHeaderCell;
            GridViewHeaderCell element = (e.OriginalSource as GridViewHeaderCell) ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewHeaderCell>();
            HeaderCellReorderOptions reorderOptions = DragDropPayloadManager.GetDataFromObject(e.Data, "HeaderCellReorderOptions") as HeaderCellReorderOptions;

            if (element == null || element.ColumnIsResizing || element.ParentDataControl == null)
            {
                return;
            }

            DraggedElement dragCue = null;
            Grid drag = CurrentDragCue as Grid;
            if (drag != null)
            {
                dragCue = DragDropHelper.GetElement(drag);
            }

            if (e.Effects == DragDropEffects.None)
            {
                // A refused drag clears every mark in the row before the hovered cell can show its
                // own again.
                HideDropMarks(element);
            }

            if (element != null)
            {
                bool canDrop = draggedHeaderCell != null && CanDropOnHeaderCell(draggedHeaderCell, element) && this.dataControl == SourceDataControl;

                element.DropMarkAlignment = element.CalculateAlignment(e.GetPosition(element));

                // The drop mark appears only when ReorderColumnsMode includes DropIndicator. It is
                // shown even when canDrop is false.
                if (draggedHeaderCell != null && draggedHeaderCell.Column != null && draggedHeaderCell.Column.IsReorderable && element.ParentDataControl != null && (this.dataControl.ReorderColumnsMode & ColumnReorderOptions.DropIndicator) == ColumnReorderOptions.DropIndicator)
                {
                    element.ShowDropMark(e);
                }

                e.Effects = canDrop ? DragDropEffects.All : DragDropEffects.None;
                e.Handled = true;
            }

            if (e.Effects == DragDropEffects.None && dragCue != null && GridViewHeaderCell.CellHasColumn(draggedCell))
            {
                Point p = e.GetPosition(dragCue);
                dragCue.ShowNoCursor(p);
            }

            // The effect is All only when draggedHeaderCell is non-null, so this dereference runs
            // only for header drags.
            if (e.Effects != DragDropEffects.None && draggedHeaderCell.ColumnCanBeReordered)
            {
                this.AdjustDropIndex(reorderOptions, element, draggedHeaderCell);
            }
        }

        /// <summary>
        /// Runs on the source cell when its drag ends. A refused drag in ReorderColumns mode is
        /// flagged so that QueryContinueDrag restores the previewed column order.
        /// </summary>
        internal void OnHeaderCellDragDropCompleted(object sender, Telerik.Windows.DragDrop.DragDropCompletedEventArgs e)
        {
            HeaderCellReorderOptions dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, "HeaderCellReorderOptions") as HeaderCellReorderOptions;
            GridViewHeaderCell cell = sender as GridViewHeaderCell;

            if (e.Effects == DragDropEffects.None && cell.ParentDataControl != null && (cell.ParentDataControl.ReorderColumnsMode & ColumnReorderOptions.ReorderColumns) == ColumnReorderOptions.ReorderColumns && dragOptions != null)
            {
                this.ShouldCancelColumnReorder = true;
            }

            HideDropMarks(cell);

            this.isDraggingOverGroupPanel = false;

            Grid dragCue = CurrentDragCue as Grid;
            DraggedElement element = null;

            if (dragCue != null)
            {
                element = DragDropHelper.GetElement(dragCue);
            }

            if (element != null)
            {
                element.HideNoCursor();
            }

            IsControllerSourceOfDrag = false;
        }

        /// <summary>
        /// Commits a column reorder on the target cell by raising ColumnsReordering with the final
        /// index. A dragged column that is not reorderable only marks the event handled.
        /// </summary>
        internal void OnHeaderCellDrop(object sender, Telerik.Windows.DragDrop.DragEventArgs e)
        {
            HeaderCellReorderOptions dragOptions = DragDropPayloadManager.GetDataFromObject(e.Data, "HeaderCellReorderOptions") as HeaderCellReorderOptions;
            GridViewHeaderCell cell = sender as GridViewHeaderCell;
            GridViewHeaderCell destinationCell = (e.OriginalSource as GridViewHeaderCell) ?? (e.OriginalSource as FrameworkElement).ParentOfType<GridViewHeaderCell>(); 
            GridViewHeaderCell columnToMove = DragDropPayloadManager.GetDataFromObject(e.Data, "DraggedCell") as GridViewHeaderCell;

            if (columnToMove != null && columnToMove.Column != null && !columnToMove.Column.IsReorderable)
            {
                e.Handled = true;
                return;
            }

            int columnIndex = -1;
            bool isLayoutUpdate = false;
            // CurrentDisplayIndex already reflects any preview moves, so it points at the dragged
            // column's present position rather than where it started.
            int draggedDisplayIndex = dragOptions != null ? dragOptions.CurrentDisplayIndex : -1;

            HideDropMarks(cell);

            GridViewColumn destinationColumn = null;

            if (destinationCell != null && draggedDisplayIndex >= 0 && cell.ParentDataControl != null)
            {
                // The header row stops accepting drops while the reorder is applied.
                SetCanDropHeaderCellOnParentRow(cell, false);

                columnIndex = cell.GetColumnIndex();
                destinationColumn = this.dataControl.ColumnFromDisplayIndex(draggedDisplayIndex);

                // Far means the drop lands after the target. Example: with the dragged column at 1
                // and a drop on the far side of the cell at 3, the index becomes 4. Because 1 is
                // less than 4 it drops back to 3, since removing the column shifts later ones
                // left.
                if (cell.DropMarkAlignment == DropMarkAlignment.Far)
                {
                    columnIndex++;
                }

                // Checks if the dragged cell index is the same as the position:
                // When a column is dragged up to its position, but it is not released the dragging is canceled!!
                if (destinationColumn.DisplayIndex < columnIndex)
                {
                    columnIndex--;
                }

                if (!this.CancelColumnReorderInProgress && !isLayoutUpdate && destinationColumn != null)
                {
                    cell.RaiseColumnsReordering(destinationColumn, columnIndex);
                }
            }

            // Proper cancelling for column reordering.
            if (e.Effects == DragDropEffects.None && cell.ParentDataControl != null && (cell.ParentDataControl.ReorderColumnsMode & ColumnReorderOptions.ReorderColumns) == ColumnReorderOptions.ReorderColumns && dragOptions != null)
            {
                this.ShouldCancelColumnReorder = true;
            }

            e.Handled = true;
        }

        private static bool IsEscapeKeyPressed()
        {
            return Keyboard.IsKeyDown(Key.Escape);
        }

        /// <summary>
        /// Runs repeatedly during a header drag. When a reorder was refused, the drag was cancelled
        /// or Escape is down, the previewed moves are undone with the guard flag set, and the drag
        /// is cancelled.
        /// </summary>
        internal void OnHeaderCellQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            GridViewHeaderCell cell = sender as GridViewHeaderCell;
            HeaderCellReorderOptions dragOptions = DragDropPayloadManager.GetDataFromObject(CurrentPayload, "HeaderCellReorderOptions") as HeaderCellReorderOptions;

            if (this.ShouldCancelColumnReorder || e.Action == DragAction.Cancel || IsEscapeKeyPressed())
            {
                this.CancelColumnReorderInProgress = true;
                this.CancelColumnReorder(cell, dragOptions);
                this.CancelColumnReorderInProgress = false;
                e.Action = DragAction.Cancel;
            }
        }

        /// <summary>
        /// Clears the marks of every header cell in the given cell's row. A cell with no row
        /// changes nothing.
        /// </summary>
        private static void HideDropMarks(GridViewHeaderCell cell)
        {
            // hide all drop marks in that HeaderRow 
            if (cell.ParentRow != null)
            {
                foreach (GridViewHeaderCell HeaderCell in cell.ParentRow.Cells.OfType<GridViewHeaderCell>())
                {
                    HeaderCell.HideDropMark();
                }
            }
        }

        /// <summary>
        /// Live preview of a reorder during drag over, using the same index rule as
        /// OnHeaderCellDrop. It returns true without doing anything when no column has the current
        /// display index, and false otherwise.
        /// </summary>
        private bool AdjustDropIndex(HeaderCellReorderOptions dragOptions, GridViewHeaderCell destinationCell, GridViewHeaderCell cell)
        {
            int columnIndex = -1;
            bool isLayoutUpdate = false;

            // get the column we're dragging
            // note that we have to get it from the traget size because it might have moved into the new column spot
            // if this is the case the new column order would not reflect the new order.

            // Prevents using old stale cached instance of GridViewDataColumn
            int originalIndex = dragOptions != null ? dragOptions.CurrentDisplayIndex : -1;

            if (this.dataControl != null)
            {
                var original = this.dataControl.Columns.OfType<GridViewColumn>().Where(c => c.DisplayIndex == originalIndex).FirstOrDefault();

                if (original == null)
                {
                    return true;
                }
            }

            GridViewColumn destinationColumn = null;

            if (destinationCell != null && originalIndex >= 0 && cell.ParentDataControl != null)
            {
                SetCanDropHeaderCellOnParentRow(cell, false);

                // A hovered cell with no column falls back to the index the drag started from.
                columnIndex = destinationCell.Column != null ? destinationCell.GetColumnIndex() : StartColumnDisplayIndex;
                destinationColumn = this.dataControl.ColumnFromDisplayIndex(originalIndex);

                if (destinationCell.DropMarkAlignment == DropMarkAlignment.Far)
                {
                    columnIndex++;
                }

                // Checks if the dragged cell index is the same as the position:
                // When a column is dragged up to its position, but it is not released the dragging is canceled!!
                if (destinationColumn.DisplayIndex < columnIndex)
                {
                    columnIndex--;
                }

                if ((this.dataControl.ReorderColumnsMode & ColumnReorderOptions.ReorderColumns) == ColumnReorderOptions.ReorderColumns && dragOptions != null && dragOptions.CurrentDisplayIndex != columnIndex && !this.CancelColumnReorderInProgress)
                {
                    // A false result from the preview means a handler refused the move.
                    // CurrentDisplayIndex is still updated, and the refusal sets
                    // ShouldCancelColumnReorder so that QueryContinueDrag rolls the moves back.
                    // Example: starting at 1 and hovering the far side of cell 3 gives 4, then 3,
                    // which differs from 1, so a move to 3 is requested.
                    bool shouldCancelReorder = !destinationCell.RaisePreviewColumnsReordering(this.dataControl.ColumnFromDisplayIndex(originalIndex), columnIndex);

                    dragOptions.CurrentDisplayIndex = columnIndex;
                    this.ShouldCancelColumnReorder = shouldCancelReorder;
                }
            }

            return false;
        }

        /// <summary>
        /// A target accepts a reorder only if it belongs to the dragged cell's grid, has a
        /// reorderable column, and its grid lets users reorder columns.
        /// </summary>
        private static bool CanDropOnHeaderCell(GridViewHeaderCell cell, GridViewHeaderCell destinationCell)
        {
            return destinationCell != null && destinationCell.IsOwnerGridViewItemsControl(cell.ParentDataControl) && destinationCell.Column != null && destinationCell.Column.IsReorderable && destinationCell.ParentDataControl.CanUserReorderColumns;
        }

        /// <summary>
        /// Walks from the current index back toward the initial index and raises a preview for each
        /// column the drag shifted. Example: initial 1, current 4 gives step -1 and i running over
        /// 3, 2, 1, with targets 4, 3 and 2. Each of those columns goes back one place, which
        /// restores the dragged column to 1. Equal indexes make no calls.
        /// </summary>
        private void CancelColumnReorder(GridViewHeaderCell cell, HeaderCellReorderOptions dragOptions)
        {
            int min = Math.Min(dragOptions.InitialDisplayIndex, dragOptions.CurrentDisplayIndex);
            int max = Math.Max(dragOptions.InitialDisplayIndex, dragOptions.CurrentDisplayIndex);
            int step = dragOptions.InitialDisplayIndex > dragOptions.CurrentDisplayIndex ? 1 : -1;
            int index = 0;

            int firstDropIndex = (step < 0) ? max : min;
            int lastDropIndex = (step < 0) ? min : max;

            for (int i = firstDropIndex + step; ((step > 0 && i <= lastDropIndex) || (step < 0 && i >= lastDropIndex)); i += step)
            {
                cell.RaisePreviewColumnsReordering(this.dataControl.ColumnFromDisplayIndex(i), dragOptions.CurrentDisplayIndex + index);
                index += step;
            }
        }

        /// <summary>
        /// Only header rows are affected. Any other row type is left as it is.
        /// </summary>
        private static void SetCanDropHeaderCellOnParentRow(GridViewHeaderCell cell, bool value)
        {
            GridViewHeaderRow parentRow = cell.ParentRow as GridViewHeaderRow;

            if (parentRow != null)
            {
                parentRow.AllowDrop = value;
            }
        }
        #endregion
    }
}
