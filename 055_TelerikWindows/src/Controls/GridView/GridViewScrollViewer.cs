/*
 * Hosts the grid's scrolling area and keeps three special rows (header, new row and footer) in a
 * template panel named PART_RootPanel. Setting any row property removes the old row from that
 * panel and inserts the new one at a fixed child index and grid row. OnApplyTemplate moves all
 * three rows into the panel of each new template. Mouse wheel input is passed to the IScrollInfo
 * only while there is room to scroll. In deferred scroll mode, dragging the vertical thumb drives
 * the grid's scroll indicator with the item index at the thumb's offset. MeasureOverride records
 * constraints so callers can tell whether the available size changed.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Input.Touch;
namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a scroll viewer for a <see cref="GridViewDataControl"/>.
    /// </summary>
    public class GridViewScrollViewer : ScrollViewer
    {
        #region constants

        private const string ScrollContentPresenterTemplateName = "PART_ScrollContentPresenter";
        private const string HorizontalScrollBarTemplateName = "PART_HorizontalScrollBar";
        private const string VerticalScrollBarTemplateName = "PART_VerticalScrollBar";

        private const string ROOTPANELTEMPLATENAME = "PART_RootPanel";
        #endregion

        /// <summary>
        /// The root panel used to hold the rows.
        /// </summary>
        private Panel rootPanel;

        /// <summary>
        /// Kept so the Scroll handler can be detached from the old scroll bar when a new template
        /// is applied.
        /// </summary>
        private ScrollBar verticalScrollBar;

        private ScrollBar horizontalScrollBar;

        /// <summary>
        /// Identifies the <see cref="P:GridViewScrollViewer.NewRow"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty NewRowProperty = DependencyProperty.Register("NewRow", typeof(GridViewNewRow), typeof(GridViewScrollViewer), new FrameworkPropertyMetadata(OnRowPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="P:GridViewScrollViewer.HeaderRow"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderRowProperty = DependencyProperty.Register("HeaderRow", typeof(GridViewHeaderRow), typeof(GridViewScrollViewer), new FrameworkPropertyMetadata(OnRowPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="P:GridViewScrollViewer.FooterRow"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FooterRowProperty = DependencyProperty.Register("FooterRow", typeof(GridViewFooterRow), typeof(GridViewScrollViewer), new FrameworkPropertyMetadata(OnRowPropertyChanged));

        /// <summary>
        /// Gets or sets the current header row.
        /// </summary>
        public GridViewHeaderRow HeaderRow
        {
            get
            {
                return (GridViewHeaderRow)GetValue(GridViewScrollViewer.HeaderRowProperty);
            }
            set
            {
                this.SetValue(GridViewScrollViewer.HeaderRowProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a footer row.
        /// </summary>
        public GridViewFooterRow FooterRow
        {
            get
            {
                return (GridViewFooterRow)GetValue(GridViewScrollViewer.FooterRowProperty);
            }
            set
            {
                this.SetValue(GridViewScrollViewer.FooterRowProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the current new row.
        /// </summary>
        public GridViewNewRow NewRow
        {
            get
            {
                return (GridViewNewRow)GetValue(GridViewScrollViewer.NewRowProperty);
            }
            set
            {
                this.SetValue(GridViewScrollViewer.NewRowProperty, value);
            }
        }

        /// <summary>
        /// Gets the parent data control
        /// </summary>
        private GridViewDataControl ParentDataControl
        {
            get
            {
                // Null when the scroll viewer is not templated by a GridViewDataControl.
                return this.TemplatedParent as GridViewDataControl;
            }
        }

        /// <summary>
        /// This is the method that responds to the GotFocus event.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        protected override void OnGotFocus(RoutedEventArgs e)
        {
            // Focus is passed on to the parent grid before the base handling runs.
            this.ParentDataControl.Focus();
            base.OnGotFocus(e);
        }

        /// <summary>
        /// Invoked when an unhandled <see cref="E:System.Windows.Input.Mouse.MouseWheel"/> attached event reaches an element in its
        /// route that is derived from this class. Implement this method to add class handling for this event.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (!e.Handled)
            {
                // An open tooltip on the GridViewCell under the pointer is closed before
                // scrolling.
                UIElement source = e.OriginalSource as UIElement;
                if (source != null)
                {
                    GridViewCell cell = source.ParentOfType<GridViewCell>();
                    if (cell != null)
                    {
                        ToolTip toolTip = ToolTipService.GetToolTip(cell) as ToolTip;
                        if (toolTip != null && toolTip.IsOpen)
                        {
                            toolTip.IsOpen = false;
                        }
                    }
                }
                if (this.ParentDataControl != null)
                {
                    this.ParentDataControl.PreserveFocus();
                }
                // The event is marked handled only when a scroll actually happened. At the top or
                // bottom edge the wheel event therefore keeps bubbling to outer elements.
                var result = this.HandleMouseWheel(e.Delta);
                if (result)
                {
                    e.Handled = true;
                }
            }
        }

        internal bool HandleMouseWheel(double delta)
        {
            if (ScrollInfo != null)
            {
                // A negative delta (wheel rotated toward the user) scrolls down, but only if
                // content remains below the viewport. For example, extent 1000, offset 700 and
                // viewport 300 gives 1000 > 1000, which is false, so nothing scrolls and false is
                // returned. A delta of zero takes the upward branch, which scrolls only while the
                // offset is above 0.
                if (delta < 0)
                {
                    if (ScrollInfo.ExtentHeight > ScrollInfo.VerticalOffset + ScrollInfo.ViewportHeight)
                    {
                        ScrollInfo.MouseWheelDown();
                        return true;
                    }
                }
                else if (ScrollInfo.VerticalOffset > 0)
                {
                    ScrollInfo.MouseWheelUp();
                    return true;
                }
            }
            return false;
        }

        private static void OnRowPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            GridViewScrollViewer item = (GridViewScrollViewer)d;
            if (item != null)
            {
                // Before the template is applied there is no root panel and the change is ignored;
                // OnApplyTemplate adds the current rows later.
                Panel panel = item.rootPanel;
                if (panel != null)
                {
                    GridViewRowItem oldRow = e.OldValue as GridViewRowItem;
                    if (oldRow != null)
                    {
                        // Setting a row property to null just removes the old row, because
                        // AddRowToRootPanel ignores a null row.
                        panel.Children.Remove(oldRow);
                    }
                    item.AddRowToRootPanel(e.NewValue as GridViewRowItem, e.Property);
                }
            }
        }

        internal void AddOrRemoveNewRowIfNeeded()
        {
            // The new row is in the root panel only for position Top and is removed for any other
            // position.
            if (this.ParentDataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Top)
            {
                this.AddRowToRootPanel(this.NewRow, GridViewScrollViewer.NewRowProperty);
            }
            else
            {
                this.RemoveRow(this.NewRow);
            }
        }

        private void AddRowToRootPanel(GridViewRowItem row, DependencyProperty property)
        {
            if (row != null && this.rootPanel != null)
            {
                // Adding is idempotent: a row already in the panel keeps its place and grid row.
                if (this.rootPanel.Children.Contains(row))
                {
                    return;
                }
                if (property == GridViewScrollViewer.HeaderRowProperty)
                {
                    // The header goes first among the children; its Grid.Row is not set here.
                    if (this.rootPanel.Children.Count > 0)
                    {
                        this.rootPanel.Children.Insert(0, row);
                    }
                    else
                    {
                        this.rootPanel.Children.Add(row);
                    }
                }
                else if (property == GridViewScrollViewer.NewRowProperty)
                {
                    // A UIElement can have only one visual parent, so the new row is first removed
                    // from the Panel that ParentOfType returns.
                    Panel parent = row.ParentOfType<Panel>();
                    if (parent != null)
                    {
                        parent.Children.Remove(row);
                    }
                    Grid.SetRow(row, 1);
                    // The new row is placed at child index 1 and grid row 1. With one child or
                    // none it is appended instead, so the child index may differ while the grid
                    // row stays 1.
                    if (this.rootPanel.Children.Count > 1)
                    {
                        this.rootPanel.Children.Insert(1, row);
                    }
                    else
                    {
                        this.rootPanel.Children.Add(row);
                    }
                }
                else if (property == GridViewScrollViewer.FooterRowProperty)
                {
                    // The footer uses grid row 3. With two children present (Count 2, not greater
                    // than 3), it is appended as the third child, and Grid.Row still places it in
                    // row 3.
                    Grid.SetRow(row, 3);
                    if (this.rootPanel.Children.Count > 3)
                    {
                        this.rootPanel.Children.Insert(3, row);
                    }
                    else
                    {
                        this.rootPanel.Children.Add(row);
                    }
                }
            }
        }

        private void RemoveRow(GridViewRowItem row)
        {
            // Removing a null row or a row not in the panel does nothing.
            if (row != null && this.rootPanel != null && this.rootPanel.Children.Contains(row))
            {
                this.rootPanel.Children.Remove(row);
            }
        }
        static GridViewScrollViewer()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(GridViewScrollViewer), new FrameworkPropertyMetadata(typeof(GridViewScrollViewer)));
        }

        /// <summary>
        /// <see cref="M:System.Windows.FrameworkElement.OnInitialized(System.EventArgs)" />
        /// </summary>
        /// <param name="e"><see cref="T:System.Windows.RoutedEventArgs" /> that contains event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            Telerik.Windows.Controls.StyleManager.SetDefaultStyleKey(this, typeof(GridViewScrollViewer));
        }

        internal IScrollInfo Info
        {
            get { return this.ScrollInfo; }
        }

        /// <summary>Builds the visual tree for the GridViewScrollViewer when a new template is applied </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The rows are removed while rootPanel still refers to the old template's panel,
            // before the field is reassigned, so they are free to be added to the new panel below.
            this.RemoveRow(this.HeaderRow);
            this.RemoveRow(this.NewRow);
            this.RemoveRow(this.FooterRow);
            this.rootPanel = this.GetTemplateChild(GridViewScrollViewer.ROOTPANELTEMPLATENAME) as Panel;
            this.scrollContentPresenter = this.GetTemplateChild(ScrollContentPresenterTemplateName) as ScrollContentPresenter;
            this.AddRowToRootPanel(this.HeaderRow, GridViewScrollViewer.HeaderRowProperty);
            // The new row is added only for position Top, matching AddOrRemoveNewRowIfNeeded.
            if (this.ParentDataControl.EffectiveNewRowPosition == GridViewNewRowPosition.Top)
            {
                this.AddRowToRootPanel(this.NewRow, GridViewScrollViewer.NewRowProperty);
            }
            this.AddRowToRootPanel(this.FooterRow, GridViewScrollViewer.FooterRowProperty);
            if (this.verticalScrollBar != null)
            {
                // Detaching from the previous scroll bar means an old scroll bar no longer calls
                // this viewer and the handler is attached only once.
                this.verticalScrollBar.Scroll -= new ScrollEventHandler(OnVerticalScrollBarScroll);
            }
            this.verticalScrollBar = this.GetTemplateChild(VerticalScrollBarTemplateName) as ScrollBar;
            if (this.verticalScrollBar != null)
            {
                this.verticalScrollBar.Scroll += new ScrollEventHandler(OnVerticalScrollBarScroll);

                // Set TouchManager.IsTouchHitTestVisible to false for the ScrollBars.
                TouchManager.SetIsTouchHitTestVisible(this.verticalScrollBar, false);
            }
            this.horizontalScrollBar = this.GetTemplateChild(HorizontalScrollBarTemplateName) as ScrollBar;
            if (this.horizontalScrollBar != null)
            {
                TouchManager.SetIsTouchHitTestVisible(this.horizontalScrollBar, false);
            }
        }

        private void OnVerticalScrollBarScroll(object sender, ScrollEventArgs e)
        {
            // In Deferred mode, dragging the thumb shows the scroll indicator with the item index
            // at the new offset, and EndScroll hides it with index -1. In other modes this handler
            // does nothing.
            if (this.ParentDataControl != null && this.ParentDataControl.ScrollMode == ScrollUpdateMode.Deferred)
            {
                if (e.ScrollEventType == ScrollEventType.ThumbTrack
                    || e.ScrollEventType == ScrollEventType.ThumbPosition)
                {
                    this.ParentDataControl.UpdateScrollIndicator(true, this.GetCurrentIndex(e));
                }
            }
            switch (e.ScrollEventType)
            {
                case ScrollEventType.EndScroll:
                    if (this.ParentDataControl != null && this.ParentDataControl.ScrollMode == ScrollUpdateMode.Deferred)
                    {
                        this.ParentDataControl.UpdateScrollIndicator(false, -1);
                    }
                    break;
            }
        }

        private int GetCurrentIndex(ScrollEventArgs e)
        {
            // Returns -1 unless the scroll info is a GridViewVirtualizingPanel with an
            // IndexStorage, which maps the scroll bar's new value, an offset, to an item index.
            GridViewVirtualizingPanel virtualizingPanel = this.ScrollInfo as GridViewVirtualizingPanel;
            int currentIndex = -1;
            if (virtualizingPanel != null && virtualizingPanel.IndexStorage != null)
            {
                currentIndex = virtualizingPanel.IndexStorage.IndexFromOffset(e.NewValue);
            }
            return currentIndex;
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Windows.Controls.ScrollViewer" /> can scroll in the horizontal direction.
        /// </summary>
        /// 
        /// <returns>
        /// true if the <see cref="T:System.Windows.Controls.ScrollViewer" /> can scroll in the horizontal direction; otherwise, false.
        /// </returns>
        public bool CanHorizontallyScroll
        {
            // Only Disabled returns false; Hidden and Auto still count as able to scroll.
            get { return this.HorizontalScrollBarVisibility != ScrollBarVisibility.Disabled; }
        }

        /// <summary>
        /// Gets a value indicating whether the <see cref="T:System.Windows.Controls.ScrollViewer" /> can scroll in the vertical direction.
        /// </summary>
        /// 
        /// <returns>
        /// true if the <see cref="T:System.Windows.Controls.ScrollViewer" /> can scroll in the vertical direction; otherwise, false.
        /// </returns>        
        public bool CanVerticallyScroll
        {
            get { return this.VerticalScrollBarVisibility != ScrollBarVisibility.Disabled; }
        }

        #region ScrollContentPresenter     

        /// <summary>
        /// Set in OnApplyTemplate from PART_ScrollContentPresenter; null when the template lacks
        /// that part.
        /// </summary>
        private ScrollContentPresenter scrollContentPresenter;

        internal ScrollContentPresenter ScrollContentPresenterInternal
        {
            get
            {
                return this.scrollContentPresenter;
            }
        }

        internal Rect MakeVisible(Visual visual, Rect rectangle)
        {
            if (this.scrollContentPresenter != null)
            {
                // Without a presenter nothing is scrolled and Rect.Empty is returned.
                return this.scrollContentPresenter.MakeVisible(visual, rectangle);
            }
            return Rect.Empty;
        }
        #endregion
        /// <summary>
        /// lastConstraint and currentConstaint together show whether the measure in progress uses a
        /// different size from the last completed measure.
        /// </summary>
        private Size lastConstraint;
        internal bool ConstraintHasChanged
        {
            get { return this.lastConstraint != this.currentConstaint; }
        }

        private Size currentConstaint;

        /// <summary>
        /// Measures the scroll viewer and records the constraint it was measured with.
        /// </summary>
        /// <param name="availableSize">The available size.</param>
        /// <returns>The desired size of the scroll viewer.</returns>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            // currentConstaint is set before the base measure and lastConstraint after it.
            // ConstraintHasChanged is therefore true only during a measure whose size differs from
            // the previous pass. Measuring at 800x600 after 1000x600 makes it true inside
            // base.MeasureOverride, and false once this method returns.
            this.currentConstaint = availableSize;
            Size result = base.MeasureOverride(availableSize);
            this.lastConstraint = availableSize;
            return result;
        }
    }
}
