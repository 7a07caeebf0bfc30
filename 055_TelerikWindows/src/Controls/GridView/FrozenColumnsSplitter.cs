/*
 * A draggable splitter that sets how many grid columns are frozen. Dragging follows a fixed order.
 * Drag-initialize shows a preview line on the parent grid and records this splitter in a static
 * field. A drag-over handler on the grid, which is static, reads that field and moves the preview
 * to snap between columns. Drag-drop-completed writes the chosen count to the grid's
 * FrozenColumnCount and clears the field. A double click or a single tap sets the count back to
 * zero. Whether it is enabled and visible follows the parent grid's settings, and its mouse and
 * drag handlers are attached or removed whenever IsEnabled changes.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;

    using Telerik.Windows.Controls;
    using Telerik.Windows.DragDrop;

    using DragEventArgs = Telerik.Windows.DragDrop.DragEventArgs;
    using GiveFeedbackEventArgs = Telerik.Windows.DragDrop.GiveFeedbackEventArgs;
    using GridViewColumn = Telerik.Windows.Controls.GridViewColumn;

    /// <summary>
    /// A splitter that can be dragged to position the frozen columns
    /// </summary>
    public class FrozenColumnsSplitter : Control
    {
        /// <summary>
        /// Set as a side effect of GetTargetPositionFromMousePosition while dragging, and applied
        /// to the grid when the drop completes.
        /// </summary>
        int desiredFrozenColumnsCount;

        /// <summary>
        /// The last left-margin target given to the preview animation; drag-over compares with it
        /// to avoid starting the same animation again.
        /// </summary>
        double desiredPosition;

        /// <summary>
        /// Static because the drag-over handler is static and shared by grids; it holds the one
        /// splitter being dragged, and is null between drags.
        /// </summary>
        private static FrozenColumnsSplitter CurrentDraggedSplitter { get; set; }

        /// <summary>
        /// Identifies the <see cref="HorizontalOffset"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HorizontalOffsetProperty =
            DependencyProperty.Register(
            "HorizontalOffset",
            typeof(double),
            typeof(FrozenColumnsSplitter),
            new PropertyMetadata(HorizontalOffsetChanged));

        /// <summary>
        /// Sets where the splitter sits horizontally; each change becomes the left margin.
        /// </summary>
        public double HorizontalOffset
        {
            get { return (double)this.GetValue(HorizontalOffsetProperty); }
            set { this.SetValue(HorizontalOffsetProperty, value); }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new Telerik.Windows.Automation.Peers.FrozenColumnsSplitterAutomationPeer(this);
        }

        private static void HorizontalOffsetChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((FrozenColumnsSplitter)sender).Margin = new Thickness((double)args.NewValue, 0, 0, 0);
        }

        /// <summary>
        /// Identifies the <see cref="ParentGrid"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ParentGridProperty =
            DependencyProperty.Register(
            "ParentGrid",
            typeof(GridViewDataControl),
            typeof(FrozenColumnsSplitter),
            new PropertyMetadata(ParentGridChanged));

        /// <summary>
        /// Identifies the <see cref="ParentRow"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ParentRowProperty =
            DependencyProperty.Register(
            "ParentRow",
            typeof(FrameworkElement),
            typeof(FrozenColumnsSplitter));

        /// <summary>
        /// Initializes static members of the <see cref="FrozenColumnsSplitter"/> class.
        /// </summary>
        static FrozenColumnsSplitter()
        {
            // Tells WPF to look up this control's default template by its own type.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(FrozenColumnsSplitter), new FrameworkPropertyMetadata(typeof(FrozenColumnsSplitter)));
        }

        /// <summary>
        /// Raises the latest logical event before the visual tree is built.
        /// </summary>
        /// <param name="e">A <see cref="T:System.EventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            // Also registers the default style key with the Telerik style manager, after base
            // initialization has run.
            StyleManager.SetDefaultStyleKey(this, typeof(FrozenColumnsSplitter));
        }

        public FrozenColumnsSplitter()
        {
            // Handlers are attached here, before any parent grid is set, so the grid's drag-over
            // handler is attached later, when ParentGrid changes.
            this.DefaultStyleKey = typeof(FrozenColumnsSplitter);
            this.IsTabStop = false;
            this.SetCursor();
            this.SubscribeToMouseEvents();
            this.IsTabStop = false;

            this.IsEnabledChanged += this.FrozenColumnsSplitter_IsEnabledChanged;
        }

        /// <summary>
        /// Shows a resize cursor only while the splitter can be dragged.
        /// </summary>
        private void SetCursor()
        {
            if(this.IsEnabled)
            {
                this.Cursor = System.Windows.Input.Cursors.SizeWE;
            }
            else
            {
                this.Cursor = System.Windows.Input.Cursors.Arrow;
            }
        }

        /// <summary>
        /// IsEnabled is bound to the grid's CanUserFreezeColumns, so turning that off removes the
        /// drag and mouse handlers, and turning it on attaches them again.
        /// </summary>
        private void FrozenColumnsSplitter_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.SetCursor();

            if(this.IsEnabled)
            {
                this.SubscribeToMouseEvents();
            }
            else
            {
                this.UnSubscribeFromMouseEvents();
            }
        }

        /// <summary>
        /// Gets or sets the hosting <see cref="GridViewDataControl"/>.
        /// </summary>
        /// <value>The parent parent.</value>
        public GridViewDataControl ParentGrid
        {
            get
            {
                return (GridViewDataControl)this.GetValue(ParentGridProperty);
            }
            set
            {
                this.SetValue(ParentGridProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the parent row.
        /// </summary>
        /// <value>The parent row.</value>
        public FrameworkElement ParentRow
        {
            get
            {
                return (FrameworkElement)this.GetValue(ParentRowProperty);
            }
            set
            {
                this.SetValue(ParentRowProperty, value);
            }
        }

        private void SubscribeToMouseEvents()
        {
            DragDropManager.SetAllowDrag(this, true);
            DragDropManager.SetAllowCapturedDrag(this, true);
            DragDropManager.SetTouchDragTrigger(this, TouchDragTrigger.TapDown);
            DragDropManager.AddDragInitializeHandler(this, this.OnDragInitialize);
            DragDropManager.AddDragDropCompletedHandler(this, this.OnDragDropCompleted);
            DragDropManager.AddGiveFeedbackHandler(this, this.OnGiveFeedback);
            this.MouseLeftButtonDown += this.FrozenColumnsSplitter_MouseLeftButtonDown;

            // Removing the handler before adding it stops a second attach from making OnDragOver
            // run twice. The true argument means it also receives drag-over events that were
            // already handled.
            if (this.ParentGrid != null)
            {
                DragDropManager.RemoveDragOverHandler(this.ParentGrid, OnDragOver);
                DragDropManager.AddDragOverHandler(this.ParentGrid, OnDragOver, true);
            }

            this.MouseDoubleClick += this.FrozenColumnsSplitter_MouseDoubleClick;
        }

        private void FrozenColumnsSplitter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marks the press as handled so it does not bubble on to the grid and its ancestors.
            e.Handled = true;
        }

        /// <summary>
        /// Only a single tap acts; it unfreezes all columns and moves the preview back to the start
        /// of the cells panel.
        /// </summary>
        internal void TapDown(Point position, int tapCount)
        {
            if (tapCount == 1)
            {
                this.desiredFrozenColumnsCount = 0;
                if (this.ParentGrid.FrozenColumnsPreview != null)
                {
                    this.ParentGrid.FrozenColumnsPreview.Visibility = Visibility.Collapsed;
                }
                ParentGrid.FrozenColumnCount = this.desiredFrozenColumnsCount;
                this.AnimatePreviewToDesiredPosition(this.ParentGrid.CellsPanelHorizontalOffset);
            }
        }

        /// <summary>
        /// Keeps the arrow cursor while dragging instead of the default drag-drop cursors.
        /// </summary>
        private void OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            e.SetCursor(Cursors.Arrow);
            ((RoutedEventArgs)e).Handled = true;
        }

        /// <summary>
        /// Commits the count worked out during the drag and releases the static splitter reference
        /// so later drag-over events are ignored.
        /// </summary>
        private void OnDragDropCompleted(object sender, DragDropCompletedEventArgs e)
        {
            e.Handled = true;
            if (this.ParentGrid.FrozenColumnsPreview != null)
            {
                this.ParentGrid.FrozenColumnsPreview.Visibility = Visibility.Collapsed;
            }

            ParentGrid.FrozenColumnCount = this.desiredFrozenColumnsCount;

            CurrentDraggedSplitter = null;
        }

        /// <summary>
        /// Runs for every drag over the grid, so it does nothing unless a splitter drag is in
        /// progress. The mouse position is taken relative to that splitter's grid.
        /// </summary>
        private static void OnDragOver(object sender, DragEventArgs e)
        {
            if (CurrentDraggedSplitter != null)
            {
                double targetPosition =
                    CurrentDraggedSplitter.GetTargetPositionFromMousePosition(
                        e.GetPosition(CurrentDraggedSplitter.ParentGrid));

                if (CurrentDraggedSplitter.desiredPosition != targetPosition)
                {
                    CurrentDraggedSplitter.AnimatePreviewToDesiredPosition(targetPosition);
                }
            }
        }

        /// <summary>
        /// Converts the drag start point from splitter coordinates to grid coordinates by adding
        /// the transform's translation. A splitter at offset (200, 30) with a relative start point
        /// of (2, 5) gives (202, 35).
        /// </summary>
        private void OnDragInitialize(object sender, DragInitializeEventArgs e)
        {
            e.AllowedEffects = System.Windows.DragDropEffects.All;
            e.Handled = true;

            MatrixTransform transform = (MatrixTransform)this.TransformToVisual(this.ParentGrid);

            Point startPoint = new Point(transform.Matrix.OffsetX + e.RelativeStartPoint.X, transform.Matrix.OffsetY + e.RelativeStartPoint.Y);

            this.InitializePreviewLine(startPoint);

            CurrentDraggedSplitter = this;
        }

        /// <summary>
        /// Reverses the subscriptions so that a disabled splitter ignores drags, presses and double
        /// clicks.
        /// </summary>
        private void UnSubscribeFromMouseEvents()
        {
            DragDropManager.SetAllowDrag(this, false);
            DragDropManager.SetAllowCapturedDrag(this, false);

            DragDropManager.RemoveDragInitializeHandler(this, this.OnDragInitialize);

            if (this.ParentGrid != null)
            {
                DragDropManager.RemoveDragOverHandler(this.ParentGrid, OnDragOver);
            }

            DragDropManager.RemoveDragDropCompletedHandler(this, this.OnDragDropCompleted);
            DragDropManager.RemoveGiveFeedbackHandler(this, this.OnGiveFeedback);
            this.MouseLeftButtonDown -= this.FrozenColumnsSplitter_MouseLeftButtonDown;
            this.MouseDoubleClick -= this.FrozenColumnsSplitter_MouseDoubleClick;
        }

        /// <summary>
        /// Has the same effect as a single tap: every column is unfrozen and the preview returns to
        /// the start of the cells panel.
        /// </summary>
        private void FrozenColumnsSplitter_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            desiredFrozenColumnsCount = 0;
            if (this.ParentGrid.FrozenColumnsPreview != null)
            {
                this.ParentGrid.FrozenColumnsPreview.Visibility = Visibility.Collapsed;
            }
            ParentGrid.FrozenColumnCount = this.desiredFrozenColumnsCount;
            this.AnimatePreviewToDesiredPosition(this.ParentGrid.CellsPanelHorizontalOffset);
        }

        #region Helper functions
        /// <summary>
        /// Sorts the columns again on every access, so each indexer call inside a loop builds a new
        /// list.
        /// </summary>
        private List<GridViewColumn> ColumnsSortedByDisplayIndex
        {
            get
            {
                return ParentGrid.Columns.OfType<GridViewColumn>().OrderBy(c => c.DisplayIndex).ToList();
            }
        }

        /// <summary>
        /// Places the preview immediately at the snapped column boundary, with no animation, before
        /// dragging starts.
        /// </summary>
        private void InitializePreviewLine(Point startPoint)
        {
            if (this.ParentGrid.FrozenColumnsPreview != null)
            {
                double targetPosition = this.GetTargetPositionFromMousePosition(startPoint);

                this.ParentGrid.FrozenColumnsPreview.Margin = new Thickness(targetPosition, 0, 0, 0);
                this.ParentGrid.FrozenColumnsPreview.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Snaps the mouse x to a column boundary. It stores the column count left of that boundary
        /// in desiredFrozenColumnsCount, then returns that boundary's pixel position in grid
        /// coordinates. The parent row's horizontal scroll offset is used so that unfrozen,
        /// scrolled columns line up.
        /// </summary>
        private double GetTargetPositionFromMousePosition(Point startPoint)
        {
            double mouseX = startPoint.X;
            var scrollCompensation = ((IHorizontallyScrollable)ParentRow).HorizontalOffset;
            this.desiredFrozenColumnsCount = this.GetColumnIndex(mouseX, scrollCompensation);

            var previewPixelPosition = this.GetPreviewPixelPosition(scrollCompensation);
            return previewPixelPosition + this.ParentGrid.CellsPanelHorizontalOffset;
        }

        /// <summary>
        /// Walks the columns in display order and returns the first index whose midpoint lies to
        /// the right of the mouse. Columns at or past the current frozen count are shifted left by
        /// the scroll offset. Take a panel offset of 20, two columns 100 wide and no scrolling: x =
        /// 60 gives 0 because 60 &lt;= 20 + 50, and x = 130 gives 1 because 130 &lt;= 20 + 100 +
        /// 50. It also stops once the summed widths exceed the viewport, and returns the full count
        /// if no column matches.
        /// </summary>
        private int GetColumnIndex(double mouseX, double scrollCompensation)
        {
            double xPosition = 0;
            double offset = 0;
            int count = ParentGrid.Columns.Count;
            for (int i = 0; i < count; i++)
            {
                if (ColumnsSortedByDisplayIndex[i].IsVisible)
                {
                    var columnWidth = ColumnsSortedByDisplayIndex[i].ActualWidth;
                    if (i >= ParentGrid.FrozenColumnCount)
                    {
                        offset = scrollCompensation;
                    }

                    if (mouseX <= ParentGrid.CellsPanelHorizontalOffset + xPosition - offset + (columnWidth / 2))
                    {
                        return i;
                    }

                    xPosition += columnWidth;
                    double viewportWidth = ParentGrid.GetViewportWidthForColumns();
                    if (viewportWidth < xPosition)
                    {
                        return i;
                    }
                }
            }

            // The count includes hidden columns, matching the loop index above.
            return count;
        }

        /// <summary>
        /// Adds up the widths of the visible columns before the desired count, then subtracts the
        /// scroll offset once if any of them are past the frozen count. Widths 100 and 100, a
        /// desired count of 2, a frozen count of 1 and a scroll of 30 give 200 - 30 = 170.
        /// </summary>
        private double GetPreviewPixelPosition(double scrollCompensation)
        {
            double offset = 0d;
            double pixelPosition = 0;
            for (int i = 0; i < this.desiredFrozenColumnsCount; i++)
            {
                if (i >= ParentGrid.FrozenColumnCount)
                {
                    offset = scrollCompensation;
                }

                var column = ParentGrid.Columns.OfType<GridViewColumn>().OrderBy(c => c.DisplayIndex).ElementAtOrDefault(i);
                if (column != null && column.IsVisible)
                {
                    pixelPosition += column.ActualWidth;
                }
            }
            return pixelPosition - offset;
        }

        /// <summary>
        /// Slides the preview's left margin to the target over 150 ms; without a preview it returns
        /// before desiredPosition is updated.
        /// </summary>
        private void AnimatePreviewToDesiredPosition(double targetPosition)
        {
            if (this.ParentGrid.FrozenColumnsPreview == null)
            {
                return;
            }

            this.desiredPosition = targetPosition;

            var ta = new ThicknessAnimation();
            ta.To = new Thickness(this.desiredPosition, 0, 0, 0);
            ta.Duration = new Duration(new System.TimeSpan(0, 0, 0, 0, 150));

            var storyboard = new Storyboard();
            storyboard.Children.Add(ta);

            Storyboard.SetTarget(storyboard, this.ParentGrid.FrozenColumnsPreview);
            Storyboard.SetTargetProperty(storyboard, new PropertyPath(FrameworkElement.MarginProperty));

            storyboard.Begin();
        }

        /// <summary>
        /// On a new grid it binds visibility and enabled state, then moves the static drag-over
        /// handler onto that grid, removing it first so it is attached only once.
        /// </summary>
        private static void ParentGridChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrozenColumnsSplitter splitter = sender as FrozenColumnsSplitter;
            GridViewDataControl dataControl = args.NewValue as GridViewDataControl;
            if (splitter != null && dataControl != null)
            {
                BindVisibility(splitter, dataControl);
                BindIsEnabled(splitter, dataControl);
            }

            DragDropManager.RemoveDragOverHandler(dataControl, OnDragOver);
            DragDropManager.AddDragOverHandler(dataControl, OnDragOver, true);
        }

        /// <summary>
        /// A one-way binding, so the splitter follows CanUserFreezeColumns but never writes back to
        /// it.
        /// </summary>
        private static void BindIsEnabled(FrozenColumnsSplitter splitter, GridViewDataControl dataControl)
        {
            splitter.SetBinding(
                   FrozenColumnsSplitter.IsEnabledProperty,
                   new Binding("CanUserFreezeColumns")
                  {
                      Source = dataControl,
                      Mode = BindingMode.OneWay
                  });
        }

        /// <summary>
        /// The choice is made once, when the grid is assigned. If the grid then had no frozen
        /// columns and freezing was not allowed, the splitter is set to collapsed and does not
        /// follow FrozenColumnsSplitterVisibility.
        /// </summary>
        private static void BindVisibility(FrozenColumnsSplitter splitter, GridViewDataControl dataControl)
        {
            if (dataControl.FrozenColumnCount > 0 || dataControl.CanUserFreezeColumns)
            {
                splitter.SetBinding(
                    FrozenColumnsSplitter.VisibilityProperty,
                    new Binding("FrozenColumnsSplitterVisibility")
                    {
                        Source = dataControl,
                        Mode = BindingMode.OneWay
                    });
            }
            else
            {
                splitter.Visibility = Visibility.Collapsed;
            }
        }
    }
    #endregion
}
