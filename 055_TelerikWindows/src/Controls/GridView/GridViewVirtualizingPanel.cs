/*
 * Hosts the grid's row containers, realizing only those near the viewport, and acts as the
 * ScrollViewer's IScrollInfo. Every scrolling, measuring and arranging call is handed to a layout
 * strategy created on first use from the parent grid's GroupRenderMode. The flat strategy lays
 * every row and group header out in one list from a flat generator. The nested strategy gives each
 * group row its own panel, which receives the parent's viewport through the MeasureData attached
 * property. Both strategies share a ScrollData object: offset setters store the requested offset
 * and invalidate measure, and the next measure coerces it and reports extent, viewport and offset
 * to the ScrollViewer. InvalidateLayoutStrategy keeps that ScrollData, so a replacement strategy
 * starts from the same scroll position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a virtualized object in the UI that generates items as they are needed for item presentation.
    /// </summary>
    public class GridViewVirtualizingPanel : GridViewBaseVirtualizingPanel, IScrollInfo
    {
        #region Fields
        /// <summary>
        /// Identifies the IsVirtualizing attached property.
        /// </summary>
        public static readonly DependencyProperty IsVirtualizingProperty = 
            DependencyProperty.RegisterAttached("IsVirtualizing", typeof(bool), typeof(GridViewVirtualizingPanel), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the CleanUpVirtualizedItemEvent routed event.
        /// </summary>
        public static readonly RoutedEvent CleanUpVirtualizedItemEvent = EventManager.RegisterRoutedEvent("CleanUpVirtualizedItemEvent", RoutingStrategy.Direct, typeof(CleanUpVirtualizedItemEventHandler), typeof(GridViewVirtualizingPanel));

        /// <summary>
        /// Attached to a nested items control (or a child container) to pass down the available
        /// size and the viewport rectangle in that element's own coordinates; a nested strategy
        /// that finds it treats itself as not scrolling and measures against that viewport instead
        /// of a ScrollViewer.
        /// </summary>
        private static readonly DependencyProperty MeasureDataProperty =
            DependencyProperty.RegisterAttached("MeasureData", typeof(MeasureData), typeof(GridViewVirtualizingPanel), null);

        /// <summary>
        /// Upper bound on how many times the nested strategy re-posts ProcessBringIntoViewElement
        /// before it gives up and raises ElementBroughtIntoView anyway, so an element that never
        /// reaches the viewport cannot keep the dispatcher busy forever.
        /// </summary>
        internal const int MaxNumberOfBringIntoViewAttempts = 100;

        /// <summary>
        /// Marks a container that was hidden (collapsed) instead of removed when it left the cache
        /// window; generating it again clears the flag, makes it visible and invalidates its
        /// measure.
        /// </summary>
        private static readonly DependencyProperty IsCachedProperty =
            DependencyProperty.RegisterAttached("IsCached", typeof(bool), typeof(GridViewVirtualizingPanel), new PropertyMetadata(false));

        /// <summary>
        /// Cached result of the ParentGrid lookup; filled on the first ParentGrid access and then
        /// reused.
        /// </summary>
        private GridViewDataControl parentGrid;
        /// <summary>
        /// Current layout strategy, created lazily by the LayoutStrategy property and set to null
        /// by InvalidateLayoutStrategy.
        /// </summary>
        private LayoutStrategyBase layoutStrategy;
        /// <summary>
        /// Scroll state taken from the previous strategy when it was invalidated; handed to the
        /// next strategy's constructor so offset, extent, viewport and the scroll owner survive the
        /// swap.
        /// </summary>
        private ScrollData oldScrollData;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewVirtualizingPanel" /> class.
        /// </summary>
        public GridViewVirtualizingPanel()
        {
        }

        /// <summary>
        /// Occurs when an element has been brought into view.
        /// </summary>
        internal event EventHandler<BroughtIntoViewEventArgs> ElementBroughtIntoView;

        #region IScrollProvider Members

        /// <summary>
        /// Scrolls the content area up by one logical unit.
        /// </summary>
        public virtual void LineUp()
        {
            // Every IScrollInfo member in this region forwards to the current layout strategy, so
            // the first call of any of them also creates the strategy from the parent grid's group
            // render mode.
            this.LayoutStrategy.LineUp();
        }

        /// <summary>
        /// Scrolls the content area down by one logical unit.
        /// </summary>
        public virtual void LineDown()
        {
            this.LayoutStrategy.LineDown();
        }

        /// <summary>
        /// Scrolls the content area left by one logical unit.
        /// </summary>
        public virtual void LineLeft()
        {
            this.LayoutStrategy.LineLeft();
        }

        /// <summary>
        /// Scrolls the content area right by one logical unit.
        /// </summary>
        public virtual void LineRight()
        {
            this.LayoutStrategy.LineRight();
        }

        /// <summary>
        /// Scrolls the content area up by one page.
        /// </summary>
        public virtual void PageUp()
        {
            this.LayoutStrategy.PageUp();
        }

        /// <summary>
        /// Scrolls the content area down by one page.
        /// </summary>
        public virtual void PageDown()
        {
            this.LayoutStrategy.PageDown();
        }

        /// <summary>
        /// Scrolls the content area left by one page.
        /// </summary>
        public virtual void PageLeft()
        {
            this.LayoutStrategy.PageLeft();
        }

        /// <summary>
        /// Scrolls the content area right by one page.
        /// </summary>
        public virtual void PageRight()
        {
            this.LayoutStrategy.PageRight();
        }

        /// <summary>
        /// Scrolls the content area up by three logical units.
        /// </summary>
        public virtual void MouseWheelUp()
        {
            this.LayoutStrategy.MouseWheelUp();
        }

        /// <summary>
        /// Scrolls the content area down by three logical units.
        /// </summary>
        public virtual void MouseWheelDown()
        {
            this.LayoutStrategy.MouseWheelDown();
        }

        /// <summary>
        /// Scrolls the content area left by three logical units.
        /// </summary>
        public virtual void MouseWheelLeft()
        {
            this.LayoutStrategy.MouseWheelLeft();
        }

        /// <summary>
        /// Scrolls the content area right by three logical units.
        /// </summary>
        public virtual void MouseWheelRight()
        {
            this.LayoutStrategy.MouseWheelRight();
        }

        /// <summary>
        /// Sets the amount of horizontal offset.
        /// </summary>
        /// <param name="offset">
        /// The degree to which content is horizontally offset from the containing viewport.
        /// </param>
        public void SetHorizontalOffset(double offset)
        {
            // The strategy validates the offset and invalidates measure; the value the
            // ScrollViewer reads back through HorizontalOffset is only updated by the next measure
            // pass.
            this.LayoutStrategy.SetHorizontalOffset(offset);
        }

        /// <summary>
        /// Sets the amount of vertical offset.
        /// </summary>
        /// <param name="offset">
        /// The degree to which content is vertically offset from the containing viewport.
        /// </param>
        public void SetVerticalOffset(double offset)
        {
            // The strategy rounds the value to whole pixels and clamps it to the range 0 to
            // ExtentHeight minus ViewportHeight before storing it.
            this.LayoutStrategy.SetVerticalOffset(offset);
        }

        /// <summary>
        /// Gets the horizontal offset of the scrolled content.
        /// </summary>
        public double HorizontalOffset
        {
            // Returns the offset computed by the last measure, not the value most recently
            // requested through SetHorizontalOffset.
            get { return this.LayoutStrategy.HorizontalOffset; }
        }

        /// <summary>
        /// Gets the vertical offset of the scrolled content.
        /// </summary>
        public double VerticalOffset
        {
            get { return this.LayoutStrategy.VerticalOffset; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether scrolling on the horizontal axis is possible.
        /// </summary>
        public bool CanHorizontallyScroll
        {
            get { return this.LayoutStrategy.CanHorizontallyScroll; }
            set { this.LayoutStrategy.CanHorizontallyScroll = value; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether scrolling on the vertical axis is possible.
        /// </summary>
        public bool CanVerticallyScroll
        {
            get { return this.LayoutStrategy.CanVerticallyScroll; }
            set { this.LayoutStrategy.CanVerticallyScroll = value; }
        }

        /// <summary>
        /// Gets the horizontal size of the extent.
        /// </summary>
        public double ExtentWidth
        {
            get { return this.LayoutStrategy.ExtentWidth; }
        }

        /// <summary>
        /// Gets the vertical size of the extent.
        /// </summary>
        public double ExtentHeight
        {
            get { return this.LayoutStrategy.ExtentHeight; }
        }

        /// <summary>
        /// Gets the horizontal size of the viewport for this content.
        /// </summary>
        public double ViewportWidth
        {
            get { return this.LayoutStrategy.ViewportWidth; }
        }

        /// <summary>
        /// Gets the vertical size of the viewport for this content.
        /// </summary>
        public double ViewportHeight
        {
            get { return this.LayoutStrategy.ViewportHeight; }
        }

        /// <summary>
        /// Locates the specified bounding rectangle within the viewport.
        /// </summary>
        /// <param name="visual">
        /// A System.Windows.Media.Visual that becomes visible.
        /// </param>
        /// <param name="rectangle">
        /// A rectangle that represents the coordinates of the object that should be visible.
        /// </param>
        /// <returns>
        /// A rectangle that is visible.
        /// </returns>
        public Rect MakeVisible(Visual visual, Rect rectangle)
        {
            // Returns Rect.Empty for visuals the strategy does not handle; for handled ones it may
            // also change the offset and invalidate measure.
            return this.LayoutStrategy.MakeVisible(visual, rectangle);
        }

        /// <summary>
        /// Gets or sets the <see cref="T:System.Windows.Controls.ScrollViewer" /> element that   controls scrolling behavior.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScrollViewer ScrollOwner
        {
            get { return this.LayoutStrategy.ScrollOwner; }
            // Assigning a different owner clears the strategy's scroll layout data first when the
            // strategy is currently scrolling.
            set { this.LayoutStrategy.ScrollOwner = value; }
        }
        #endregion

        internal IRenderInfo IndexStorage
        {
            // Flat strategy: per-row heights, null until the first measure or after invalidation.
            // Nested strategy: per-item heights, built on demand by this getter.
            get { return this.LayoutStrategy.IndexStorage; }
        }

        internal void InvalidateIndexStorage()
        {
            // Drops the height storage so the next measure rebuilds it from the current item or
            // row count.
            this.LayoutStrategy.InvalidateIndexStorage();
        }

        internal void UpdateIndexStorage()
        {
            // Only the flat strategy acts on this, resizing its row storage to the current row
            // count plus the new row; the nested strategy does nothing.
            this.LayoutStrategy.UpdateIndexStorage();
        }

        /// <summary>
        /// Gets a value indicating whether the panel is measuring its children.
        /// </summary>
        internal bool IsInMeasure
        {
            // True only while the strategy's MeasureOverride is running; set and cleared around
            // that call.
            get;
            private set;
        }

        #region Overrides

        /// <summary>
        /// When overridden in a derived class, measures the size in layout required for child elements and determines a size for the <see cref="T:System.Windows.FrameworkElement" />-derived class.
        /// </summary>
        /// <param name="availableSize">
        /// The available size that parent elements can give to child elements.
        /// </param>
        /// <returns>
        /// The size that this element determines it needs during layout, based on its calculations of child element sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The flag is raised before delegating so that code reached from inside the strategy's
            // measure can tell it is part of this pass.
            this.IsInMeasure = true;

            Size result = this.LayoutStrategy.MeasureOverride(availableSize);

            this.IsInMeasure = false;

            return result;
        }

        /// <summary>
        /// When overridden in a derived class, positions child elements and determines a size for a <see cref="T:System.Windows.FrameworkElement" /> derived class.
        /// </summary>
        /// <param name="finalSize">
        /// The final area within the parent that this object should use to arrange itself and its children.
        /// </param>
        /// <returns>
        /// The actual size that is used after the element is arranged in layout.
        /// </returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            return this.LayoutStrategy.ArrangeOverride(finalSize);
        }

        /// <summary>
        /// Unlike ReuseContainers, this asks the generator to refresh, so existing containers are
        /// discarded and regenerated on the following measure.
        /// </summary>
        internal void DestroyContainers()
        {
            // Clearing the height storage first makes the next measure re-estimate row heights
            // instead of using values from the discarded containers.
            this.InvalidateIndexStorage();

            var generator = this.ItemContainerGenerator as IContainerGeneratorInternal;
            if (generator != null)
            {
                generator.Refresh();
            }

            this.InvalidateMeasure();
        }

        /// <summary>
        /// Keeps the existing containers: the strategy releases them back to its generator (flat)
        /// or reinitializes the generator and marks remaining children as cached (nested), and the
        /// next measure re-binds them.
        /// </summary>
        internal void ReuseContainers()
        {
            this.InvalidateIndexStorage();

            this.LayoutStrategy.ReuseContainers();

            this.InvalidateMeasure();
        }

        internal void UpdateGroupExpectedHeight(IGroup group)
        {
            this.LayoutStrategy.UpdateGroupExpectedHeight(group);
        }

        protected internal override void BringIndexIntoView(int index)
        {
            // The flat strategy's storage is null until its first measure, so a request made
            // before that is ignored instead of scrolling against unknown row heights.
            if (this.IndexStorage != null)
            {
                this.LayoutStrategy.BringIndexIntoView(index);
            }
        }

        internal void ClearBringIntoViewContainer()
        {
            this.LayoutStrategy.ClearBringIntoViewContainer();
        }

        internal void ClearGroupRows()
        {
            this.LayoutStrategy.ClearGroupRows();
        }

        internal override void SubscribeToGeneratorEvents()
        {
            // The flat strategy leaves these empty; the nested strategy hooks the generator's
            // ItemsChanged to keep its children and height storage in step with collection
            // changes.
            this.LayoutStrategy.SubscribeToGeneratorEvents();
        }

        internal override void UnsubscribeFromGeneratorEvents()
        {
            this.LayoutStrategy.UnsubscribeFromGeneratorEvents();
        }

        internal void OnGroupExpandStateChanged(IGroup group, bool isExpanded)
        {
            this.LayoutStrategy.OnGroupExpandStateChanged(group, isExpanded);
        }

        protected override UIElementCollection CreateUIElementCollection(FrameworkElement logicalParent)
        {
            // Passing null as the logical parent makes the row containers visual children only, so
            // they are not added as logical children of this panel.
            return base.CreateUIElementCollection(null);
        }
        #endregion

        internal GridViewDataControl ParentGrid
        {
            // Walks up the visual tree once and caches the first GridViewDataControl ancestor; if
            // none is found the lookup is repeated on the next access.
            get
            {
                if (this.parentGrid == null)
                {
                    this.parentGrid = this.ParentOfType<GridViewDataControl>();
                }

                return this.parentGrid;
            }
        }

        private double ScrollLineDelta
        {
            // One logical scroll line, also used as the default height estimate for rows whose
            // size is not yet known.
            get
            {
                // Reads the cached field rather than ParentGrid, so it stays 25 until ParentGrid
                // has been resolved at least once; afterwards it equals the grid's RowHeight.
                var delta = 25d;
                if (this.parentGrid != null)
                {
                    delta = parentGrid.RowHeight;
                }

                return delta;
            }
        }

        protected override bool HasLogicalOrientation
        {
            get
            {
                // Together with LogicalOrientation this reports the panel as a vertical stack to
                // keyboard navigation and similar callers.
                return true;
            }
        }

        protected override Orientation LogicalOrientation
        {
            get
            {
                return Orientation.Vertical;
            }
        }

        public static void AddCleanUpVirtualizedItemHandler(DependencyObject element, CleanUpVirtualizedItemEventHandler handler)
        {
            // Elements that are not UIElements cannot hold routed handlers, so the call does
            // nothing for them.
            UIElement target = element as UIElement;
            if (target != null)
            {
                target.AddHandler(GridViewVirtualizingPanel.CleanUpVirtualizedItemEvent, handler);
            }
        }

        public static void RemoveCleanUpVirtualizedItemHandler(DependencyObject element, CleanUpVirtualizedItemEventHandler handler)
        {
            UIElement target = element as UIElement;
            if (target != null)
            {
                target.RemoveHandler(GridViewVirtualizingPanel.CleanUpVirtualizedItemEvent, handler);
            }
        }

        public static bool GetIsVirtualizing(DependencyObject element)
        {
            if (element == null)
            {
                // The attached value defaults to true, so virtualization is on unless explicitly
                // turned off on the items control.
                throw new ArgumentNullException("element");
            }

            return (bool)element.GetValue(GridViewVirtualizingPanel.IsVirtualizingProperty);
        }

        public static void SetIsVirtualizing(DependencyObject element, bool value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            element.SetValue(GridViewVirtualizingPanel.IsVirtualizingProperty, value);
        }

        /// <summary>
        /// Clamps an offset to the range 0 to extent minus viewport, with the lower bound applied
        /// last. Example: offset 500, extent 800, viewport 400 gives 400; when the extent is
        /// smaller than the viewport, for example 300 and 400, the upper bound is negative and the
        /// result is 0.
        /// </summary>
        internal static double CoerceOffset(double offset, double extent, double viewport)
        {
            if (offset > extent - viewport)
            {
                offset = extent - viewport;
            }
            if (offset < 0.0)
            {
                offset = 0.0;
            }

            return offset;
        }

        /// <summary>
        /// Returns the new top offset that reveals a child with the least scrolling. With view 100
        /// to 300: a child at 50 to 80 (above, smaller than the view) gives 50; a child at 320 to
        /// 360 (below) gives 360 minus 200, that is 160; a child at 150 to 200 (inside) keeps 100.
        /// </summary>
        internal static double ComputeScrollOffsetWithMinimalScroll(double topView, double bottomView, double topChild, double bottomChild)
        {
            bool AboveVisible = DoubleUtil.LessThan(topChild, topView) && DoubleUtil.LessThan(bottomChild, bottomView);
            bool BelowVisible = DoubleUtil.GreaterThan(bottomChild, bottomView) && DoubleUtil.GreaterThan(topChild, topView);
            bool largerThanViewport = (bottomChild - topChild) > (bottomView - topView);

            //# Cases                                             Desired Result
            //1 ["Above" case described above]                    if largerThanViewport "Below" case       Else topChild
            //3 ["Below" case described above]                    if largerThanViewport "Above" case       Else bottomChild
            //4 ["Within" case described above]                   topView (no change)
            //2/5 [topChild above/within and bottomChild below]   bottomChild - (bottomView - topView)
            if (AboveVisible && !largerThanViewport)
            {
                // Above the view and fits: align the child's top with the view's top.
                return topChild;
            }
            if (BelowVisible)
            {
                if (largerThanViewport)
                {
                    // Below the view but taller than it: show the child's top rather than its
                    // bottom.
                    return topChild;
                }
            }

            if (!AboveVisible && !BelowVisible)
            {
                // Neither flag set, which includes a child fully inside the view and one spanning
                // both edges: the offset stays where it is.
                return topView;
            }

            // Remaining cases (below and fitting, or above and taller than the view) align the
            // child's bottom with the view's bottom.
            return (bottomChild - (bottomView - topView)); // Covers cases 2,5
        }

        internal static bool IsValidOrientation(object orientationValue)
        {
            // Throws if the value is not an Orientation, because of the unboxing cast.
            Orientation orientation = (Orientation)orientationValue;

            return orientation == Orientation.Horizontal || orientation == Orientation.Vertical;
        }
      
        protected virtual void OnCleanUpVirtualizedItem(CleanUpVirtualizedItemEventArgs e)
        {
            // The event is raised on the owning items control, so handlers added with
            // AddCleanUpVirtualizedItemHandler on that control can set Cancel to keep a container
            // from being recycled.
            if (this.ItemsControl != null)
            {
                this.ItemsControl.RaiseEvent(e);
            }
        }

        internal static MeasureData GetMeasureData(DependencyObject obj)
        {
            // Returns null when no measure data has been attached to the element.
            return (MeasureData)obj.GetValue(MeasureDataProperty);
        }

        internal static void SetMeasureData(DependencyObject obj, MeasureData value)
        {
            obj.SetValue(MeasureDataProperty, value);
        }

        internal static bool GetIsCached(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsCachedProperty);
        }

        static void SetIsCached(DependencyObject obj, bool value)
        {
            obj.SetValue(IsCachedProperty, value);
        }

        /// <summary>
        /// When overridden in a derived class, returns an <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> implementation for the <see cref="T:System.Windows.Controls.VirtualizingPanel" /> derived type. Because <see cref="T:System.Windows.Controls.VirtualizingPanel" /> is abstract, it does not define <see cref="M:System.Windows.Controls.VirtualizingPanel.OnCreateAutomationPeer" />.
        /// </summary>
        /// <returns>
        /// A class implementing <see cref="T:System.Windows.Automation.Peers.AutomationPeer" />.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new GridViewVirtualizingPanelAutomationPeer(this);
        }

        /// <summary>
        /// Returns string containing some information about GridViewVirtualizingPanel. This string representation should be used only for debugging purposes.
        /// </summary>
        /// <returns>A string that represents the GridViewVirtualizingPanel.</returns>
        public override string ToString()
        {
            // The nearest group row is preferred so that panels nested inside groups can be told
            // apart from the grid's root panel.
            var groupRow = this.ParentOfType<GridViewGroupRow>();
            if (groupRow != null)
            {
                return string.Format("[GVVP: Parent={0};]", groupRow.ToString());
            }

            var grid = this.ParentOfType<GridViewDataControl>();
            if (grid != null)
            {
                return string.Format("[GVVP: Parent={0};]", grid.ToString());
            }

            return base.ToString();
        }

        internal virtual bool ShouldVirtualizeExpandedRows
        {
            get { return false; }
        }

        internal bool IsInViewport(DependencyObject obj)
        {
            // The check always goes through the grid's own root panel, even when called on a panel
            // nested inside a group row.
            var grid = this.ParentOfType<GridViewDataControl>();
            var element = obj as UIElement;

            if (grid != null && element != null)
            {
                // An element that is not in the root panel's visual subtree cannot be visible in
                // it.
                if (!grid.VirtualizingPanel.IsAncestorOf(element))
                {
                    return false;
                }

                var scrollContentElement = obj as IScrollContentElement;
                if (scrollContentElement != null)
                {
                    // Only elements implementing IScrollContentElement can answer the question;
                    // every other element is reported as not in the viewport.
                    return scrollContentElement.IsInViewport(grid.VirtualizingPanel, element);
                }
            }

            return false;
        }

        #region Layout based on GridViewDataControl.Items.IsGrouped

        private LayoutStrategyBase LayoutStrategy
        {
            [DebuggerStepThrough]
            get
            {
                // Without a parent grid (for example before the panel is in the tree) the nested
                // strategy is used; otherwise the grid's group render mode chooses between nested
                // and flat.
                if (this.layoutStrategy == null)
                {
                    if (this.ParentGrid == null)
                    {
                        this.layoutStrategy = new NestedLayoutStrategy(this, this.oldScrollData);
                    }
                    else
                    {
                        switch (this.ParentGrid.GroupRenderMode)
                        {
                            case GroupRenderMode.Nested:
                                this.layoutStrategy = new NestedLayoutStrategy(this, this.oldScrollData);
                                break;
                            case GroupRenderMode.Flat:
                                this.layoutStrategy = new FlatLayoutStrategy(this, this.oldScrollData);
                                break;
                        }
                    }
                }

                return this.layoutStrategy;
            }
        }

        internal void InvalidateLayoutStrategy()
        {
            // Saves the current scroll state before dropping the strategy, so the next access of
            // LayoutStrategy builds a strategy that continues from the same offset and scroll
            // owner.
            this.oldScrollData = this.layoutStrategy.ScrollData;
            this.layoutStrategy = null;
        }

        /// <summary>
        /// Common scrolling logic shared by both strategies: it stores requested offsets in
        /// ScrollData, coerces them during measure, tells the ScrollViewer when anything changes,
        /// and implements line, page, wheel and make-visible scrolling.
        /// </summary>
        abstract class LayoutStrategyBase : IScrollInfo
        {
            /// <summary>
            /// Number of scroll lines per mouse wheel notch; with the default line of 25 one notch
            /// moves 75 pixels.
            /// </summary>
            private const int WheelScrollLines = 3;

            protected abstract bool IsScrolling { get; }
            public abstract IRenderInfo IndexStorage { get; }
            public abstract void InvalidateIndexStorage();
            public abstract void UpdateIndexStorage();
            public abstract Size MeasureOverride(Size constraint);
            public abstract Size ArrangeOverride(Size finalSize);
            public abstract void SubscribeToGeneratorEvents();
            public abstract void UnsubscribeFromGeneratorEvents();
            public abstract void ReuseContainers();
            public abstract void UpdateGroupExpectedHeight(IGroup group);
            public abstract void BringIndexIntoView(int index);
            public abstract void ClearBringIntoViewContainer();
            public abstract void ClearGroupRows();
            public abstract void OnGroupExpandStateChanged(IGroup group, bool isExpanded);

            public LayoutStrategyBase(GridViewVirtualizingPanel owner, ScrollData scrollData)
            {
                this.Owner = owner;
                // A new ScrollData is only created when no previous strategy supplied one.
                this.ScrollData = scrollData ?? new ScrollData();
            }

            public ScrollData ScrollData { get; private set; }

            protected GridViewVirtualizingPanel Owner { get; private set; }
            protected BaseItemsControl ItemsControl { [DebuggerStepThrough] get { return this.Owner.ItemsControl; } }
            protected UIElementCollection InternalChildren { [DebuggerStepThrough] get { return this.Owner.InternalChildren; } }
            protected GridViewDataControl ParentGrid { [DebuggerStepThrough] get { return this.Owner.ParentGrid; } }
            protected UIElementCollection Children { [DebuggerStepThrough] get { return this.Owner.Children; } }
            protected double ScrollLineDelta { [DebuggerStepThrough] get { return this.Owner.ScrollLineDelta; } }

            [DebuggerStepThrough]
            protected bool IsAncestorOf(DependencyObject descendant)
            {
                return this.Owner.IsAncestorOf(descendant);
            }

            [DebuggerStepThrough]
            protected void InvalidateMeasure()
            {
                this.Owner.InvalidateMeasure();
            }

            protected IContainerGeneratorInternal ContainerGeneratorInternal
            {
                [DebuggerStepThrough]
                get { return (IContainerGeneratorInternal)this.Owner.ItemContainerGenerator; }
            }

            /// <summary>
            /// NaN is rejected with an exception; negative offsets are clamped to 0, so scrolling
            /// above the top simply stops at the top.
            /// </summary>
            protected static double ValidateOffset(double offset)
            {
                if (double.IsNaN(offset))
                {
                    throw new ArgumentOutOfRangeException("offset");
                }

                return Math.Max(0.0, offset);
            }

            /// <summary>
            /// Computes the new offset and the visible part of the rectangle for one axis. The
            /// rectangle comes in panel coordinates, is moved into extent coordinates by adding the
            /// current offset, and the result is moved back. Example: offset 100, viewport 200,
            /// rectangle at 250 with size 40 becomes 350 to 390, so the new offset is 190 and the
            /// returned rectangle stays at 250 with size 40.
            /// </summary>
            protected void MakeVisiblePhysicalHelper(Rect rectangle, ref Vector newOffset, ref Rect newRect, bool isHorizontal)
            {
                double offsetValue, viewportValue, rectValue, rectSize;

                if (isHorizontal)
                {
                    offsetValue = this.ScrollData.ComputedOffset.X;
                    viewportValue = this.ViewportWidth;
                    rectValue = rectangle.X;
                    rectSize = rectangle.Width;
                }
                else
                {
                    offsetValue = this.ScrollData.ComputedOffset.Y;
                    viewportValue = this.ViewportHeight;
                    rectValue = rectangle.Y;
                    rectSize = rectangle.Height;
                }

                // Converts the position from panel coordinates to extent coordinates so it can be
                // compared with the view range offset to offset plus viewport.
                rectValue += offsetValue;

                var scrollOffset = GridViewVirtualizingPanel.ComputeScrollOffsetWithMinimalScroll(offsetValue, offsetValue + viewportValue, rectValue, rectValue + rectSize);
                // The visible start is the later of the rectangle's start and the new view's
                // start.
                var newValue = Math.Max(rectValue, scrollOffset);
                // Visible length is the overlap between the rectangle and the new view, never
                // negative.
                rectSize = Math.Max(Math.Min(rectSize + rectValue, scrollOffset + viewportValue) - newValue, 0);
                rectValue = newValue;
                // Back to coordinates relative to the offset that was current before this call.
                rectValue -= offsetValue;

                if (isHorizontal)
                {
                    newOffset.X = scrollOffset;
                    newRect.X = rectValue;
                    newRect.Width = rectSize;
                }
                else
                {
                    newOffset.Y = scrollOffset;
                    newRect.Y = rectValue;
                    newRect.Height = rectSize;
                }
            }

            /// <summary>
            /// Width of the widest header, new and footer row; these rows are measured outside this
            /// panel, so the horizontal extent must include them. Returns 0 when not scrolling or
            /// without a parent grid.
            /// </summary>
            protected double GetSpecialRowsMaxWidth()
            {
                var rowsMaxWidth = 0d;

                if (this.IsScrolling && this.ParentGrid != null)
                {
                    if (this.ParentGrid.HeaderRow != null)
                    {
                        rowsMaxWidth = Math.Max(rowsMaxWidth, this.ParentGrid.HeaderRow.DesiredSizeInternal.Width);
                    }

                    if (this.ParentGrid.NewRow != null)
                    {
                        rowsMaxWidth = Math.Max(rowsMaxWidth, this.ParentGrid.NewRow.DesiredSizeInternal.Width);
                    }

                    if (this.ParentGrid.FooterRow != null)
                    {
                        rowsMaxWidth = Math.Max(rowsMaxWidth, this.ParentGrid.FooterRow.DesiredSizeInternal.Width);
                    }
                }

                return rowsMaxWidth;
            }

            /// <summary>
            /// Coerces the requested offset, stores it, and copies viewport, extent and the coerced
            /// offset into ScrollData only when one of them changed, then notifies the grid of
            /// viewport changes and the ScrollViewer of scroll changes.
            /// </summary>
            protected void SetAndVerifyScrollingData(Size viewport, Size extent, Vector offset)
            {
                offset.X = GridViewVirtualizingPanel.CoerceOffset(offset.X, extent.Width, viewport.Width);
                // The vertical offset is left uncoerced only when the constraint and the extent
                // are unchanged and both scroll bars are collapsed.
                if (ShouldCoerceVerticalOffset(extent))
                {
                    offset.Y = GridViewVirtualizingPanel.CoerceOffset(offset.Y, extent.Height, viewport.Height);
                }

                // Now that user and vscroll coercion is done, it's valid to compare 
                // against current values to see if things have changed.  
                bool viewportChanged = !DoubleUtil.AreClose(viewport, this.ScrollData.Viewport);
                bool extentChanged = !DoubleUtil.AreClose(extent, this.ScrollData.Extent);
                bool offsetChanged = !DoubleUtil.AreClose(offset, this.ScrollData.ComputedOffset);

                this.ScrollOwner.InvalidateScrollInfo();
                // The requested offset is overwritten with the coerced one, so a later measure
                // does not try to reach an out-of-range position again.
                this.ScrollData.Offset = offset;

                if (viewportChanged || extentChanged || offsetChanged)
                {
                    var oldViewportSize = this.ScrollData.Viewport;

                    this.ScrollData.Viewport = viewport;
                    this.ScrollData.Extent = extent;
                    this.ScrollData.ComputedOffset = offset;

                    if (viewportChanged)
                    {
                        // Raised before the scroll-changed notification, so the grid sees the new
                        // viewport size first.
                        this.OnViewportSizeChanged(oldViewportSize, viewport);
                    }

                    OnScrollChanged();
                }
            }

            /// <summary>
            /// Returns true when the scroll viewer reports a changed constraint, when the extent
            /// differs from the stored one, or when at least one scroll bar is visible.
            /// </summary>
            bool ShouldCoerceVerticalOffset(Size extent)
            {
                var scrollViewer = this.ScrollOwner as GridViewScrollViewer;
                // Only GridViewScrollViewer exposes ConstraintHasChanged; any other scroll owner
                // counts as unchanged.
                var constraintChanged = scrollViewer != null ? scrollViewer.ConstraintHasChanged : false;
                var noVisibleScrollBars = this.ScrollOwner.ComputedHorizontalScrollBarVisibility == Visibility.Collapsed && this.ScrollOwner.ComputedVerticalScrollBarVisibility == Visibility.Collapsed;
                var extendHasChanged = !DoubleUtil.AreClose(extent, this.ScrollData.Extent);                

                return constraintChanged || extendHasChanged || !noVisibleScrollBars;
            }

            void OnViewportSizeChanged(Size oldViewportSize, Size newViewportSize)
            {
                var dataControl = this.ParentGrid;
                if (dataControl != null)
                {
                    var scrollPresenter = dataControl.InternalScrollContentPresenter;
                    // When the grid's scroll content presenter exists and scrolls physically
                    // (CanContentScroll false), the viewport change is not forwarded.
                    if (scrollPresenter == null || scrollPresenter.CanContentScroll)
                    {
                        dataControl.OnViewportSizeChanged(oldViewportSize, newViewportSize);
                    }
                }
            }

            protected void OnScrollChanged()
            {
                if (this.ScrollOwner != null)
                {
                    this.ScrollOwner.InvalidateScrollInfo();
                }
            }

            #region IScrollProvider

            public void LineUp()
            {
                // Each line step is ScrollLineDelta pixels, the grid's RowHeight once the grid is
                // known; SetVerticalOffset clamps the result.
                this.SetVerticalOffset(this.VerticalOffset - this.ScrollLineDelta);
            }

            public void LineDown()
            {
                this.SetVerticalOffset(this.VerticalOffset + this.ScrollLineDelta);
            }

            public void LineLeft()
            {
                this.SetHorizontalOffset(this.HorizontalOffset - this.ScrollLineDelta);
            }

            public void LineRight()
            {
                this.SetHorizontalOffset(this.HorizontalOffset + this.ScrollLineDelta);
            }

            public void PageUp()
            {
                // A page is the current viewport size, so PageDown from offset 300 with a
                // 400-pixel viewport requests 700 before clamping.
                this.SetVerticalOffset(this.VerticalOffset - this.ViewportHeight);
            }

            public void PageDown()
            {
                this.SetVerticalOffset(this.VerticalOffset + this.ViewportHeight);
            }

            public void PageLeft()
            {
                this.SetHorizontalOffset(this.HorizontalOffset - this.ViewportWidth);
            }

            public void PageRight()
            {
                this.SetHorizontalOffset(this.HorizontalOffset + this.ViewportWidth);
            }

            public void MouseWheelUp()
            {
                this.SetVerticalOffset(this.VerticalOffset - WheelScrollLines * this.ScrollLineDelta);
            }

            public void MouseWheelDown()
            {
                this.SetVerticalOffset(this.VerticalOffset + WheelScrollLines * this.ScrollLineDelta);
            }

            public void MouseWheelLeft()
            {
                this.SetHorizontalOffset(this.HorizontalOffset - WheelScrollLines * this.ScrollLineDelta);
            }

            public void MouseWheelRight()
            {
                this.SetHorizontalOffset(this.HorizontalOffset + WheelScrollLines * this.ScrollLineDelta);
            }

            public void SetHorizontalOffset(double offset)
            {
                // Only invalidates measure when the value actually changes; the new position is
                // applied and coerced by the next measure.
                var validatedOffset = ValidateOffset(offset);
                if (!DoubleUtil.AreClose(validatedOffset, this.ScrollData.Offset.X))
                {
                    this.ScrollData.Offset = new Vector(validatedOffset, this.ScrollData.Offset.Y);
                    InvalidateMeasure();
                }
            }

            public void SetVerticalOffset(double offset)
            {
                // Rounded first so row positions stay on whole pixels; 12.6 becomes 13.
                offset = Math.Round(offset, 0);

                var validatedOffset = ValidateOffset(offset);
                if (!DoubleUtil.AreClose(validatedOffset, this.ScrollData.Offset.Y))
                {
                    // The upper clamp only runs when the value changed. Example: extent 1000,
                    // viewport 400 and a request of 900 store 600; an extent smaller than the
                    // viewport gives a maximum of 0.
                    double maxHeight = Math.Max(0.0, this.ExtentHeight - this.ViewportHeight);
                    validatedOffset = Math.Min(validatedOffset, maxHeight);
                    this.ScrollData.Offset = new Vector(this.ScrollData.Offset.X, validatedOffset);
                    InvalidateMeasure();
                }
            }
            public double HorizontalOffset
            {
                // These report the coerced offset from the last measure, which can lag behind a
                // value just passed to SetHorizontalOffset or SetVerticalOffset.
                get { return this.ScrollData.ComputedOffset.X; }
            }

            public double VerticalOffset
            {
                get { return this.ScrollData.ComputedOffset.Y; }
            }

            public bool CanHorizontallyScroll
            {
                get { return this.ScrollData.AllowHorizontal; }
                set
                {
                    // Measure is invalidated only on an actual change, because allowing scrolling
                    // changes whether children are measured with infinite width.
                    if (this.ScrollData.AllowHorizontal != value)
                    {
                        this.ScrollData.AllowHorizontal = value;
                        InvalidateMeasure();
                    }
                }
            }

            public bool CanVerticallyScroll
            {
                get { return this.ScrollData.AllowVertical; }
                set
                {
                    if (this.ScrollData.AllowVertical != value)
                    {
                        this.ScrollData.AllowVertical = value;
                        InvalidateMeasure();
                    }
                }
            }

            public double ExtentWidth
            {
                get { return this.ScrollData.Extent.Width; }
            }

            public double ExtentHeight
            {
                get { return this.ScrollData.Extent.Height; }
            }

            public double ViewportWidth
            {
                get { return this.ScrollData.Viewport.Width; }
            }

            public double ViewportHeight
            {
                get { return this.ScrollData.Viewport.Height; }
            }

            /// <summary>
            /// Scrolls so that a rectangle of a cell, a row item or a group row becomes visible and
            /// returns the part that is visible after the scroll, in panel coordinates. Other
            /// visual types, empty or zero-size rectangles and visuals outside this panel give
            /// Rect.Empty.
            /// </summary>
            public Rect MakeVisible(Visual visual, Rect rectangle)
            {
                var visualType = visual.GetType();
                // Group rows are matched only by exact type, row items by type or any derived
                // type, cells by exact type.
                if (visualType != typeof(GridViewCell) && !typeof(GridViewRowItem).IsAssignableFrom(visualType) && visualType != typeof(GridViewGroupRow))
                {
                    return Rect.Empty;
                }

                var newOffset = new Vector();
                var newRect = new Rect();

                if (rectangle.IsEmpty || (rectangle.Width == 0.0 && rectangle.Height == 0.0) || visual == null || visual == this.Owner || !this.IsAncestorOf(visual))
                {
                    return Rect.Empty;
                }

                var transform = visual.TransformToAncestor(this.Owner);
                // From here on the rectangle is in the owner panel's coordinates.
                rectangle = transform.TransformBounds(rectangle);
                
                var cell = visual as GridViewCell;
                if (cell != null
                    && this.ParentGrid != null
                    && rectangle.X <= 0)
                {
                    // For a cell at or left of the panel's left edge, the cells panel offset is
                    // subtracted so that the cell also clears the area in front of the cells.
                    rectangle.X -= this.ParentGrid.CellsPanelHorizontalOffset;
                }

                // HACK: for GridViewRow the Width is infinity and if we proceed it'll scroll to HorizontalOffset.
                if (rectangle.Width > this.ViewportWidth)
                {
                    // Limits the width to the viewport minus the cells panel offset, and to 0 at
                    // least, so a very wide rectangle does not decide the horizontal position by
                    // its right edge. Example: viewport 600 and offset 40 give 560.
                    var newWidth = Math.Min(this.ViewportWidth - this.ParentGrid.CellsPanelHorizontalOffset, this.ViewportWidth);
                    rectangle.Width = newWidth >= 0 ? newWidth : 0;
                }

                if (!this.IsScrolling)
                {
                    // Without a scroll owner there is nothing to move; the transformed rectangle
                    // is returned as is.
                    return rectangle;
                }
                
                this.MakeVisiblePhysicalHelper(rectangle, ref newOffset, ref newRect, true);
                this.MakeVisiblePhysicalHelper(rectangle, ref newOffset, ref newRect, false);

                // With frozen columns the frozen area covers part of the viewport, so a cell that
                // does not fit in the remaining width moves the offset further.
                if (this.ParentGrid.FrozenColumnCount > 0)
                {
                    if (cell != null || visual.ParentOfType<GridViewCell>() != null)
                    {
                        var viewPort = this.ScrollData.Viewport;
                        // Remaining space for the rectangle after the frozen area and cells
                        // offset; for example viewport 600, frozen offset 200, cells offset 40 and
                        // a 400-wide cell give -40, moving the offset 40 to the left.
                        var delta = viewPort.Width - this.ParentGrid.NonFrozenColumnsViewportHorizontalOffset - this.ParentGrid.CellsPanelHorizontalOffset 
                            - rectangle.Width;

                        if (delta < 0)
                        {
                            newOffset.X += delta;
                            if (newOffset.X < rectangle.Width)
                            {
                                newOffset.X -= rectangle.Width;
                            }
                        }
                    }
                }

                newOffset.X = GridViewVirtualizingPanel.CoerceOffset(newOffset.X, this.ScrollData.Extent.Width, this.ScrollData.Viewport.Width);
                // Rounded up so the vertical offset stays on a whole pixel after coercion.
                newOffset.Y = Math.Ceiling(GridViewVirtualizingPanel.CoerceOffset(
                    newOffset.Y, this.ScrollData.Extent.Height, 
                    this.ScrollData.Viewport.Height));

                // Offset is only stored, and measure and scroll info invalidated, when the new
                // offset differs from the requested one.
                if (!DoubleUtil.AreClose(newOffset, this.ScrollData.Offset))
                {
                    this.ScrollData.Offset = newOffset;
                    this.InvalidateMeasure();
                    this.OnScrollChanged();
                }

                return newRect;
            }

            public ScrollViewer ScrollOwner
            {
                get { return this.ScrollData.ScrollOwner; }
                set
                {
                    if (value != this.ScrollData.ScrollOwner)
                    {
                        // The old owner's layout data is discarded only while the strategy was
                        // scrolling.
                        if (this.IsScrolling)
                        {
                            this.ScrollData.ClearLayout();
                        }

                        this.ScrollData.ScrollOwner = value;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Lays out all rows and group headers from a FlatContainerGenerator as one vertical list.
        /// Row heights are kept in a RenderInfo; each measure releases containers that left the
        /// viewport range, realizes the visible rows, places the new row at the bottom when
        /// reached, and records where each container is arranged.
        /// </summary>
        class FlatLayoutStrategy : LayoutStrategyBase
        {
            /// <summary>
            /// Row height storage and visible range; null until the first measure or after
            /// InvalidateIndexStorage.
            /// </summary>
            private RenderInfo renderInfo;
            /// <summary>
            /// Containers realized in the current measure, in top-to-bottom order, with their
            /// arrange positions; ArrangeOverride arranges exactly this list and stacks them by
            /// this order.
            /// </summary>
            private readonly IList<IVirtualizedContainer> containersToArrangeCache = new List<IVirtualizedContainer>();

            public FlatLayoutStrategy(GridViewVirtualizingPanel owner, ScrollData scrollData)
                : base(owner, scrollData)
            {
            }

            private FlatContainerGenerator FlatGenerator
            {
                [DebuggerStepThrough]
                get { return (FlatContainerGenerator)this.Owner.ItemContainerGenerator; }
            }

            public override IRenderInfo IndexStorage
            {
                get { return this.renderInfo; }
            }

            protected override bool IsScrolling
            {
                // Unlike the nested strategy, a flat panel is always the root panel, so any scroll
                // owner makes it scroll.
                get { return this.ScrollData != null && this.ScrollData.ScrollOwner != null; }
            }

            private void EnsureIndexStorage()
            {
                if (this.renderInfo == null)
                {
                    var count = CalculateAllRowsCount();
                    // Every row starts with ScrollLineDelta as its estimated height; RealizeRows
                    // replaces estimates with measured heights.
                    this.renderInfo = new RenderInfo(this.Owner, count, this.ScrollLineDelta);
                }
            }

            private int CalculateAllRowsCount()
            {
                var rows = FlatGenerator.Rows;
                int count = rows.CalculateRowCount();
                // The new row at the bottom takes one more slot after the data rows and group
                // headers.
                var allRowsCount = count + this.NewRowCount;
                return allRowsCount;
            }

            public override void InvalidateIndexStorage()
            {
                this.renderInfo = null;
            }

            public override void UpdateIndexStorage()
            {
                if (this.renderInfo != null)
                {
                    int allRowsCount = this.CalculateAllRowsCount();
                    this.renderInfo.UpdateIndexStorage(allRowsCount);
                }
            }

            /// <summary>
            /// Measures rows for the current offset. Order matters: the extent is published from
            /// estimated heights before realization, so the offset is coerced against it; after
            /// realizing rows with their real heights, the extent is published again if it changed.
            /// </summary>
            public override Size MeasureOverride(Size availableSize)
            {
                this.EnsureIndexStorage();

                var rows = FlatGenerator.Rows;

                // The row count is capped at the storage size, so a row count that grew since the
                // storage was built does not index past it.
                var count = Math.Min(rows.CalculateRowCount(), this.IndexStorage.Count);
                var allRowsCount = count + this.NewRowCount;

                if (this.IsScrolling)
                {
                    // OffsetFromIndex returns the total height through the given row, so the
                    // height through the last slot is the whole estimated extent height.
                    var startExtendHeight = allRowsCount > 0 ? renderInfo.OffsetFromIndex(allRowsCount - 1) : 0d;
                    var extend = renderInfo.DesiredWidth;
                    var extentSize = new Size(extend, startExtendHeight);
                    var specialRowsMaxWidth = this.GetSpecialRowsMaxWidth();
                    extentSize.Width = Math.Max(extentSize.Width, specialRowsMaxWidth);
                    this.SetAndVerifyScrollingData(availableSize, extentSize, this.ScrollData.Offset);
                }

                this.renderInfo.UpdateFrom(this);
                // Containers between the previous start and end range and the current one are
                // released before anything is realized.
                this.ReleaseContainersOutsideViewport(rows, count);

                // Rows realized in this pass; any realized container whose item is not in this set
                // is released after the loop.
                var realizedRows = new HashSet<object>(new RowItemComparer<object>());

                rows.InvalidateRowToIndexCache();
                this.containersToArrangeCache.Clear();

                // Reset to the special rows' width; RealizeRows widens it to the widest measured
                // row.
                this.renderInfo.DesiredWidth = this.GetSpecialRowsMaxWidth();

                var currentFirstRowIndex = Math.Max(0, renderInfo.CurrentStartIndex);
                var currentLastRowIndex = Math.Min(renderInfo.CurrentEndIndex, count - 1);

                // Running top position of the next row relative to the viewport top; it starts at
                // minus the offset and moves down by each realized height.
                var verticalOffset = -this.VerticalOffset;

                // Realize the rows that fit by the estimated element height
                if (currentLastRowIndex >= currentFirstRowIndex)
                {
                    if (currentFirstRowIndex > 0)
                    {
                        // Adds the height of all rows before the first one, giving its position
                        // relative to the viewport. Example: offset 120 and rows 0 to 3 totalling
                        // 100 place row 4 at -20.
                        verticalOffset += this.renderInfo.OffsetFromIndex(currentFirstRowIndex - 1);
                    }

                    this.RealizeRows(currentFirstRowIndex, currentLastRowIndex, ref verticalOffset, ref realizedRows);

                    // Runs after the first batch so that the first container copies the second
                    // container's horizontal position.
                    this.SetArrangeLocationForTheFirstContainer();

                    // The estimated range can leave empty space at the bottom when realized rows
                    // are shorter than estimated, so more rows are realized until the viewport is
                    // full, the last row is reached or no progress is made.
                    while (true)
                    {
                        var remainingHeight = this.ViewportHeight - verticalOffset;
                        if (remainingHeight <= 0 || currentFirstRowIndex > currentLastRowIndex || currentLastRowIndex >= count - 1)
                        {
                            break;
                        }

                        // Example: viewport 500 with the next row at 300 after ten realized rows
                        // gives an average of 30 and 200 pixels left, so seven more rows are
                        // requested.
                        var averageElementHeight = verticalOffset / realizedRows.Count;
                        if (double.IsNaN(averageElementHeight) || averageElementHeight <= 0)
                        {
                            break;
                        }

                        // the average element height is not exact - there can be elements with different heights (for example small GridViewDataColumn and ShowGroupFootersMode = "Visible")
                        // use the average height to estimate how many new row we can realize and fill coming empty space with new rows
                        var additionalNumberOfElementsThatFit = (int)Math.Ceiling(remainingHeight / averageElementHeight);
                        if (double.IsNaN(additionalNumberOfElementsThatFit) || additionalNumberOfElementsThatFit <= 0)
                        {
                            break;
                        }

                        currentFirstRowIndex = currentLastRowIndex + 1;
                        // The new range starts right after the last realized row and is clamped to
                        // the last row index.
                        currentFirstRowIndex = Math.Min(currentFirstRowIndex, count - 1);
                        currentLastRowIndex = currentFirstRowIndex + additionalNumberOfElementsThatFit - 1;
                        currentLastRowIndex = Math.Min(currentLastRowIndex, count - 1);

                        var oldValue = verticalOffset;
                        this.RealizeRows(currentFirstRowIndex, currentLastRowIndex, ref verticalOffset, ref realizedRows);
                        // the vertical offset does not change after realize rows - means that there are no rows anymore
                        if (oldValue == verticalOffset)
                        {
                            break;
                        }
                    }
                }

                // The new row is only shown when the realized range ends at the last data row.
                bool reachedBottom = currentLastRowIndex == count - 1;
                this.HandleNewRow(reachedBottom, verticalOffset);

                // The keys are copied to an array because releasing containers changes the
                // dictionary being enumerated.
                foreach (var row in this.FlatGenerator.RealizedContainers.Keys.ToArray())
                {
                    if (!realizedRows.Contains(row))
                    {
                        this.FlatGenerator.ReleaseRealizedContainer(row);
                    }
                }

                // MemoryCleanup
                this.FlatGenerator.RecycleAllReleasedContainers();

                if (renderInfo != null)
                {
                    // Desired height is the total height through the last slot, including the new
                    // row, using measured heights where known.
                    renderInfo.DesiredHeight = count > 0 ? renderInfo.OffsetFromIndex(allRowsCount - 1) : 0d;
                    if (this.IsScrolling)
                    {
                        if (!DoubleUtil.AreClose(renderInfo.DesiredHeight, this.ScrollData.Extent.Height) ||
                            !DoubleUtil.AreClose(renderInfo.DesiredWidth, this.ScrollData.Extent.Width))
                        {
                            var newExtent = new Size(renderInfo.DesiredWidth, renderInfo.DesiredHeight);
                            // Heights measured in this pass can differ from the estimates used
                            // earlier, so the extent is published again and the offset coerced
                            // against it.
                            this.SetAndVerifyScrollingData(availableSize, newExtent, this.ScrollData.Offset);
                        }
                    }

                    // The horizontal offset may have been coerced by SetAndVerifyScrollingData
                    // after the positions were recorded, so every cached container gets the final
                    // value.
                    foreach (var container in this.containersToArrangeCache)
                    {
                        container.ArrangeLocation = new Point(-this.HorizontalOffset, container.ArrangeLocation.Y);
                    }

                    return new Size(renderInfo.DesiredWidth, renderInfo.DesiredHeight);
                }

                return new Size();
            }

            private void SetArrangeLocationForTheFirstContainer()
            {
                // Requires more than two cached containers; with fewer the first container keeps
                // its own position.
                if (this.containersToArrangeCache != null && this.containersToArrangeCache.Count > 2)
                {
                    // sets proper ArrangeLocation for the first element, so it could be the first row when Arranged.
                    var firstContainer = this.containersToArrangeCache[0];
                    var secondContainer = this.containersToArrangeCache[1];
                    firstContainer.ArrangeLocation = new Point(secondContainer.ArrangeLocation.X, firstContainer.ArrangeLocation.Y);
                }
            }

            /// <summary>
            /// Shows, hides or keeps the grid's new row in this panel. It is added at the bottom
            /// when the last row was reached and the new row sits at the bottom; while editing it
            /// stays in the panel but behind everything; otherwise it is removed from the panel and
            /// the tracking root.
            /// </summary>
            private void HandleNewRow(bool reachedBottom, double verticalOffset)
            {
                var newRow = this.ParentGrid.NewRow;
                var trackingRoot = this.ParentGrid.GetRowTrackingRoot();

                // Add the NewRow container if there are rows left and the new row is visible
                if (reachedBottom && this.NewRowCount > 0)
                {
                    var parentPanel = newRow.ParentOfType<Panel>();
                    if (parentPanel != null && parentPanel != this.renderInfo.Panel)
                    {
                        // An element can have only one visual parent, so the new row is removed
                        // from any other panel before being added here.
                        parentPanel.Children.Remove(newRow);
                    }

                    if (!this.renderInfo.Panel.Children.Contains(newRow))
                    {
                        this.renderInfo.Panel.InternalChildren.Add(newRow);
                        if (!trackingRoot.Contains(newRow))
                        {
                            trackingRoot.Add(newRow);
                        }
                    }

                    // Measured with infinite size like the data rows, then placed right below the
                    // last realized row.
                    newRow.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                    this.containersToArrangeCache.Add(newRow);
                    ((IVirtualizedContainer)newRow).ArrangeLocation = new Point(-this.HorizontalOffset, verticalOffset);
                }
                else if (newRow.IsInEditMode)
                {
                    // Keeps the edited new row in the panel, behind the rows that ArrangeOverride
                    // stacks from 0 upward.
                    Panel.SetZIndex(((IVirtualizedContainer)newRow).Container, -30000);
                }
                else if (this.renderInfo.Panel.Children.Contains(newRow))
                {
                    this.renderInfo.Panel.InternalChildren.Remove(newRow);
                    if (trackingRoot.Contains(newRow))
                    {
                        trackingRoot.Remove(newRow);
                    }
                }
            }

            /// <summary>
            /// Releases containers for rows that were in the previous visible range but are outside
            /// the current one. Example: range bounds from 0 to 45, current rows 10 to 30 and 40
            /// rows release rows 0 to 9 and 31 to 39.
            /// </summary>
            private void ReleaseContainersOutsideViewport(Rows rows, int rowCount)
            {
                if (this.ParentGrid.EnableRowVirtualization && this.renderInfo.ShouldRecycleWholeViewPort())
                {
                    // When row virtualization is on and RenderInfo reports that the whole viewport
                    // should be recycled, all containers are released at once and are realized
                    // again from scratch.
                    this.FlatGenerator.ReleaseAllRealizedContainers();
                    return;
                }

                int startRecyclingRowsIndex = Math.Max(0, this.renderInfo.MinStartIndex);
                IList<object> items = null;

                if (startRecyclingRowsIndex <= renderInfo.CurrentStartIndex - 1)
                {
                    items = rows.GetRowItemsAtRange(startRecyclingRowsIndex, renderInfo.CurrentStartIndex - 1);
                    foreach (var item in items)
                    {
                        this.FlatGenerator.ReleaseRealizedContainer(item);
                    }
                }

                {
                    // The end is capped at the current row count, so rows removed since the last
                    // pass are not requested.
                    var finalEndIndex = Math.Min(renderInfo.MaxEndIndex, rowCount - 1);
                    if (renderInfo.CurrentEndIndex + 1 <= finalEndIndex)
                    {
                        items = rows.GetRowItemsAtRange(renderInfo.CurrentEndIndex + 1, finalEndIndex);
                        foreach (var item in items)
                        {
                            this.FlatGenerator.ReleaseRealizedContainer(item);
                        }
                    }
                }
            }

            /// <summary>
            /// Realizes the rows by a starting and ending index.
            /// </summary>
            /// <param name="startIndex">The start index.</param>
            /// <param name="endIndex">The end index.</param>
            /// <param name="verticalOffset">A value indicating the position the UIElements will be arranged during final Arrange.</param>
            /// <param name="realizedRows">The set of items whose containers have been realized.</param>
            private void RealizeRows(int startIndex, int endIndex, ref double verticalOffset, ref HashSet<object> realizedRows)
            {
                var rows = FlatGenerator.Rows;
                var i = 0;

                int rowIndex;
                // While a new item is being edited in an ungrouped grid, its position in the
                // collection view before the range shifts the range by one. Example: editing item
                // at index 3 with rows 10 to 20 requests 11 to 21.
                if (this.ParentGrid.NewRow.IsInEditMode && !this.ParentGrid.Items.IsGrouped)
                {
                    rowIndex = this.ParentGrid.Items.CollectionView.IndexOf(this.ParentGrid.NewRow.Item);
                    if (rowIndex >= 0 && rowIndex < startIndex)
                    {
                        startIndex++;
                        endIndex++;
                    }
                }

                var items = rows.GetRowItemsAtRange(startIndex, endIndex);
                for (rowIndex = startIndex; rowIndex <= endIndex; rowIndex++)
                {
                    var item = items[i];
                    if (item == null)
                    {
                        // A null data item is replaced by a NullItem keyed by its position in this
                        // batch, so it can still be a key in the container map and the realized
                        // set.
                        item = new NullItem(i);
                    }

                    i++;

                    var container = FlatGenerator.GetContainerForItem(item);
                    if (container == null)
                    {
                        // Reuses a container already assigned to this item, otherwise creates or
                        // takes one from the generator.
                        container = FlatGenerator.CreateContainerForItem(item);
                    }

                    // Records the item's row index so later lookups in this pass resolve the row
                    // without searching.
                    rows.AddToRowItemToIndexCache(item, rowIndex);

                    realizedRows.Add(item);

                    // Called again because a container being added or prepared can cause the
                    // storage to be dropped.
                    this.EnsureIndexStorage();
                    if (!this.renderInfo.Panel.Children.Contains(container.Container))
                    {
                        this.renderInfo.Panel.InternalChildren.Add(container.Container);
                    }

                    var dataItem = item is NullItem ? null : item;
                    // A fresh or recycled container is prepared once; a container that stays bound
                    // to the same item only has its alternation refreshed, since its row index may
                    // have changed.
                    if (container.ShouldPrepare)
                    {
                        container.Prepare(dataItem, this.ParentGrid);
                        container.ShouldPrepare = false;
                    }
                    else if (this.ParentGrid.AlternationCount > 0 && container is GridViewRow)
                    {
                        RefreshAlternation(this.ParentGrid, (GridViewRow)container, dataItem);
                    }

                    var rowInstance = container.Container as GridViewRow;
                    if (rowInstance != null)
                    {
                        bool shouldMeasure = true;

                        // Details count as visible if set on the row, shown for all rows, or shown
                        // for selected rows and this row is selected.
                        var shouldMeasureRowDetails = (rowInstance.DetailsVisibility ?? Visibility.Collapsed) == Visibility.Visible ||
                                     rowInstance.GridViewDataControl.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.Visible ||
                                     (rowInstance.GridViewDataControl.RowDetailsVisibilityMode == GridViewRowDetailsVisibilityMode.VisibleWhenSelected && rowInstance.IsSelected);

                        shouldMeasure = shouldMeasureRowDetails || rowInstance.IsExpanded;

                        if (shouldMeasure)
                        {
                            // Rows with visible details or expanded hierarchy get a first measure
                            // with width 1 and the row height before the real measure.
                            container.Container.Measure(new Size(1, rowInstance.GridViewDataControl.RowHeight));
                        }
                    }

                    // Measured with infinite size so DesiredSize gives the row's natural height
                    // and width.
                    container.Container.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));

                    this.ParentGrid.RaiseRowLoaded(container.Container as GridViewRowItem);
                    
                    this.containersToArrangeCache.Add(container);
                    // The position is the running top relative to the viewport, shifted left by
                    // the horizontal offset.
                    container.ArrangeLocation = new Point(-this.HorizontalOffset, verticalOffset);

                    // store the value for the arrange
                    verticalOffset += container.Container.DesiredSize.Height;

                    this.EnsureIndexStorage();
                    // Replaces the estimate for this row with its measured height, which changes
                    // the offsets of all following rows.
                    this.renderInfo.Update(rowIndex, container.Container.DesiredSize.Height);
                    this.renderInfo.DesiredWidth = Math.Max(container.Container.DesiredSize.Width, this.renderInfo.DesiredWidth);
                }
            }

            private int NewRowCount
            {
                get { return this.ParentGrid.EffectiveNewRowPosition == GridViewNewRowPosition.Bottom ? 1 : 0; }
            }

            /// <summary>
            /// Refreshes Alternation to new UIElement.
            /// </summary>
            private static void RefreshAlternation(GridViewDataControl parentGrid, GridViewRow gridViewRow, object dataItem)
            {
                // Recomputes the alternation state from the item's group-relative index and
                // restyles the row only if the state changed.
                bool wasAlternate = gridViewRow.IsAlternating;
                var rawDataItemIndex = parentGrid.Items.GroupIndexOf(dataItem);
                // The last position in each cycle counts as alternating. Example: with
                // AlternationCount 2, index 5 gives 1, which is alternating, and index 4 gives 0,
                // which is not.
                var alternationIndex = rawDataItemIndex % parentGrid.AlternationCount;

                bool isAlternate = alternationIndex == parentGrid.AlternationCount - 1;
                if (isAlternate != wasAlternate)
                {
                    gridViewRow.ClearRowStyle(parentGrid);
                    gridViewRow.IsAlternating = isAlternate;
                    parentGrid.ApplyRowStyle(gridViewRow);
                }
            }

            public override Size ArrangeOverride(Size finalSize)
            {
                // lowest rows in front
                var z = 0;
                foreach (var element in this.containersToArrangeCache)
                {
                    UIElement uiElement = element.Container;
                    Panel.SetZIndex(uiElement, z++);

                    var pos = element.ArrangeLocation;
                    var rect = new Rect(
                        pos.X,
                        element.ArrangeLocation.Y,
                        Math.Ceiling(Math.Max(finalSize.Width, uiElement.DesiredSize.Width)),
                        uiElement.DesiredSize.Height);

                    uiElement.Arrange(rect);
                }

                // Returns the larger of the content size and the final size, so the panel never
                // reports less than it was given.
                return new Size(Math.Max(this.renderInfo.DesiredWidth, finalSize.Width), Math.Max(this.renderInfo.DesiredHeight, finalSize.Height));
            }

            /// <summary>
            /// Scrolls vertically so the row at the index becomes visible with the least movement.
            /// Rows above the viewport, and rows taller than it, are aligned at their top; rows
            /// below are aligned at their bottom; a fully visible row leaves the offset unchanged.
            /// </summary>
            public override void BringIndexIntoView(int index)
            {
                if (this.renderInfo == null || index >= this.renderInfo.Count)
                {
                    return;
                }

                var offset = renderInfo.OffsetFromIndex(index);
                var targetValue = renderInfo.ValueForIndex(index);

                // OffsetFromIndex returns the bottom of the row, so subtracting its height gives
                // the row's top.
                offset -= targetValue;

                if (this.VerticalOffset <= offset && targetValue <= this.ViewportHeight)
                {
                    if (this.VerticalOffset + this.ViewportHeight > offset)
                    {
                        if (this.VerticalOffset + this.ViewportHeight > offset + targetValue)
                        {
                            return;
                        }

                        // Row starts inside the viewport but ends below it: align its bottom.
                        // Example: offset 100, viewport 200, row top 280 and height 30 give 310
                        // minus 200, that is 110.
                        offset = offset + targetValue - this.ViewportHeight;
                    }
                    else if (this.VerticalOffset <= offset)
                    {
                        offset = offset + targetValue - this.ViewportHeight;
                    }
                }

                this.SetVerticalOffset(offset);
            }

            public override void ClearBringIntoViewContainer()
            {
                // NOOP
            }

            public override void SubscribeToGeneratorEvents()
            {
            }

            public override void UnsubscribeFromGeneratorEvents()
            {
            }

            public override void ReuseContainers()
            {
                // Remove realized items from container storage since we will reuse them.
                ContainerGeneratorInternal.Release();
            }

            public override void UpdateGroupExpectedHeight(IGroup group)
            {
            }

            public override void ClearGroupRows()
            {
            }

            public override void OnGroupExpandStateChanged(IGroup group, bool isExpanded)
            {
                this.FlatGenerator.Rows.UpdateGroupToRowCountCache(group);

                // A flat panel holds group header rows directly, so the matching header is
                // synchronized here; handlers are suspended so setting IsExpanded does not raise a
                // second expand or collapse.
                var groupHeaderRow = this.Children.OfType<GroupHeaderRow>().SingleOrDefault(ghr => ghr.Group == group);
                if (groupHeaderRow != null && groupHeaderRow.IsExpanded != isExpanded)
                {
                    groupHeaderRow.SuspendHandlers();
                    groupHeaderRow.IsExpanded = isExpanded;
                    groupHeaderRow.ResumeHandlers();
                    groupHeaderRow.ChangeVisualState(false);
                }
            }
        }

        /// <summary>
        /// Stacks containers produced by the generator of its items control, which is the grid or a
        /// group row. The root panel scrolls with the ScrollViewer; a panel inside a group row gets
        /// the viewport from its parent through MeasureData and passes a shifted viewport to each
        /// child, so nested groups virtualize against the same visible area.
        /// </summary>
        class NestedLayoutStrategy : LayoutStrategyBase
        {
            /// <summary>
            /// Number of containers generated in the last measure; with cacheStart it defines the
            /// cache window used by CleanupContainers.
            /// </summary>
            private int visibleCount;
            /// <summary>
            /// Index of the first item inside the cache window; items outside the window are
            /// recycled by CleanupContainers.
            /// </summary>
            private int cacheStart;
            /// <summary>
            /// Position in the realized children of the first visible item; ArrangeOverride starts
            /// there for leaf-level group panels.
            /// </summary>
            private int firstVisibleChildIndex;
            private int beforeTrail;
            private bool isVirtualizing;
            private List<UIElement> realizedChildren;
            /// <summary>
            /// Element waiting to be scrolled into view; ProcessBringIntoViewElement retries until
            /// it is visible or the attempt limit is exceeded.
            /// </summary>
            private FrameworkElement bringIntoViewElement;
            private int bringIntoViewAttempts = 0;
            /// <summary>
            /// Per-item height storage; items start at ScrollLineDelta or, for groups, at an
            /// expected height built from item counts.
            /// </summary>
            private IRenderInfo indexStorage;

            public NestedLayoutStrategy(GridViewVirtualizingPanel owner, ScrollData scrollData)
                : base(owner, scrollData)
            {
            }

            public override IRenderInfo IndexStorage
            {
                get
                {
                    // The getter builds the storage on demand, so callers of IndexStorage get
                    // storage whenever an items control or item count is available.
                    if (this.indexStorage == null)
                    {
                        this.EnsureIndexStorage();
                    }

                    return this.indexStorage;
                }
            }

            public override void InvalidateIndexStorage()
            {
                this.indexStorage = null;
            }

            public override void UpdateIndexStorage()
            {
            }

            /// <summary>
            /// Measures containers for the visible part of the item list: it finds the first
            /// visible item from stored heights, generates and measures forward until the viewport
            /// plus one line is filled, generates backward if the viewport is still not full, then
            /// reports the full estimated extent.
            /// </summary>
            public override Size MeasureOverride(Size constraint)
            {
                this.EnsureItems();

                // While the collection view is still loading, nothing is generated; the panel
                // reports an empty size under infinite constraints and takes the whole constraint
                // otherwise.
                if (this.ParentGrid != null && this.ParentGrid.Items.CollectionView != null && this.ParentGrid.Items.CollectionView.IsLoading)
                {
                    if (double.IsInfinity(constraint.Height) || double.IsInfinity(constraint.Width))
                    {
                        return new Size();
                    }
                    return constraint;
                }

                this.AvailableSize = constraint;

                this.EnsureIndexStorage();

                Size orientedStackDesiredSize = new Size();
                Size layoutSlotSize = constraint;

                int firstVisible;
                double firstVisibleItemOffset;
                double stripVisibleSize = 0.0;
                int realizedBoundaryIndex = -1;

                Rect cacheRect = Rect.Empty;
                var itemsControl = this.ItemsControl;

                // Non-null only for a panel inside a group row whose parent panel attached measure
                // data to the group row.
                MeasureData givenMeasureData = GridViewVirtualizingPanel.GetMeasureData(itemsControl);
                int itemCount = BaseItemsControl.GetEffectiveItems(itemsControl).Count;

                // Virtualizing requires the attached IsVirtualizing to be true and either a scroll
                // owner or measure data from a parent.
                SetVirtualizationState(itemsControl, givenMeasureData != null && givenMeasureData.HasViewport);

                var childrenList = this.RealizedChildren;

                IItemContainerGenerator generator = this.GridViewItemContainerGenerator;
                if (this.IsScrolling)
                {
                    // determine the available size
                    if (givenMeasureData != null && givenMeasureData.HasViewport)
                    {
                        if (double.IsInfinity(constraint.Width) || double.IsInfinity(constraint.Height))
                        {
                            var viewport = givenMeasureData.Viewport;
                            var availableSize = new Size(viewport.Width, givenMeasureData.Viewport.Height);
                            var currentOffset = this.ScrollData.Offset;
                            var point = new Point(currentOffset.X, this.ScrollData.Offset.Y);
                            cacheRect = new Rect(point, availableSize);
                            givenMeasureData = new MeasureData(availableSize, cacheRect);
                        }
                        else
                        {
                            cacheRect = new Rect(this.ScrollData.Offset.X, this.ScrollData.Offset.Y, constraint.Width, constraint.Height);
                            givenMeasureData = new MeasureData(constraint, cacheRect);
                        }
                    }
                    else
                    {
                        var currentOffset = this.ScrollData.Offset;
                        // The root panel's viewport is its constraint placed at the current scroll
                        // offset.
                        cacheRect = new Rect(currentOffset.X, this.ScrollData.Offset.Y, constraint.Width, constraint.Height);
                        givenMeasureData = new MeasureData(constraint, cacheRect);
                    }

                    givenMeasureData = this.AddFocusTrail(givenMeasureData);
                }
                else
                {
                    if (givenMeasureData == null)
                    {
                        givenMeasureData = new MeasureData(this.AvailableSize, new Rect(new Point(), this.AvailableSize));
                    }

                    // Nested panels shift the parent's viewport up by the group header size, so
                    // the viewport is expressed relative to this panel's first item.
                    givenMeasureData = this.AdjustViewportOffset(givenMeasureData, itemsControl as IProvideStackingSize);
                }
               
                // force virtualization to kick in
                layoutSlotSize.Height = double.PositiveInfinity;

                if (this.IsScrolling)
                {
                    if (this.CanHorizontallyScroll)
                    {
                        layoutSlotSize.Width = double.PositiveInfinity;
                    }
                }

                var visibleSize = givenMeasureData.AvailableSize.Height;
                // firstVisibleItemOffset receives the stored height of all items before the first
                // visible one.
                firstVisible = this.ComputeIndexOfFirstVisibleItem(givenMeasureData, itemsControl, out firstVisibleItemOffset);

                // Starts the stack height at the estimated height of the items before the first
                // visible one, so children get viewports in the right place.
                orientedStackDesiredSize = this.ExtendDesiredSize(itemCount, orientedStackDesiredSize, firstVisible, true);
                // Remembers that estimated height so the fill check below measures only what was
                // realized from the first visible item on.
                stripVisibleSize = orientedStackDesiredSize.Height;

                // Update any strip which is now outside the cache
                if (this.IsVirtualizing)
                {
                    // Runs before new containers are generated so recycled containers are
                    // available to the generator.
                    this.CleanupContainers(firstVisible, itemsControl);
                }

                var itemsControlAsGroup = itemsControl as GridViewGroupRow;
                if (itemsControlAsGroup != null && !itemsControlAsGroup.IsExpanded)
                {
                    // A collapsed group row shows no items, so after recycling its containers the
                    // panel has zero size.
                    return new Size();
                }

                int childIndex;
                // Without virtualization every item is generated from index 0.
                GeneratorPosition startPos = IndexToGeneratorPositionForStart(this.IsVirtualizing ? firstVisible : 0, out childIndex);
                firstVisibleChildIndex = childIndex;

                visibleCount = 0;
                if (itemCount > 0)
                {
                    using (generator.StartAt(startPos, GeneratorDirection.Forward, true))
                    {
                        for (int itemIndex = this.IsVirtualizing ? firstVisible : 0, itemsCount = itemCount; itemIndex < itemsCount; ++itemIndex)
                        {
                            var child = this.GenerateNextChild(generator, childIndex);
                            if (child == null)
                            {
                                break;
                            }

                            childIndex++;
                            visibleCount++;

                            // Each child gets the viewport moved up by the height stacked above
                            // it. Example: viewport top 500 with 450 pixels above gives the child
                            // a viewport top of 50.
                            var childMeasureData = CreateChildMeasureData(givenMeasureData, layoutSlotSize, orientedStackDesiredSize);
                            GridViewVirtualizingPanel.SetMeasureData(child, childMeasureData);
                            Size childDesiredSize = MeasureChild(child, layoutSlotSize, itemIndex);

                            orientedStackDesiredSize.Width = Math.Max(orientedStackDesiredSize.Width, childDesiredSize.Width); // keep track of the largest element
                            orientedStackDesiredSize.Height += childDesiredSize.Height;

                            double stripSize;

                            stripSize = childDesiredSize.Height;

                            if (this.IsScrolling)
                            {
                                // Only the root panel records the first item whose measured height
                                // exhausts the visible height; that index is passed to
                                // ElementsFillTheViewPort.
                                if (realizedBoundaryIndex == -1)
                                {
                                    if (itemIndex >= firstVisible)
                                    {
                                        visibleSize -= stripSize;
                                        if (DoubleUtil.LessThanOrClose(visibleSize, 0.0))
                                        {
                                            realizedBoundaryIndex = itemIndex;
                                        }
                                    }
                                }
                            }

                            // Break out if we're filled the viewport.  No need to continue generating containers or updating scrolling data. We do not break if we are not virtualising, i.e. if we have to fill the extent.
                            if (this.IsVirtualizing && itemIndex >= firstVisible)
                            {
                                var viewportValue = givenMeasureData.Viewport.Height;
                                var remainingSize = orientedStackDesiredSize.Height - stripVisibleSize + firstVisibleItemOffset - givenMeasureData.Viewport.Y;
                                if (remainingSize > viewportValue + this.ScrollLineDelta)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                int firstIndexForUpwards = firstVisible;
                double maxConstraintHeight = 0d;
                // With an infinite height the fill check compares against the visible height
                // instead: for a group row, its height below the grid's top; otherwise, the grid's
                // root panel viewport height.
                if (double.IsInfinity(constraint.Height))
                {
                    if (itemsControlAsGroup != null)
                    {
                        var relativeTransform = this.ParentGrid.TransformToVisualSafe(itemsControlAsGroup);
                        maxConstraintHeight = itemsControlAsGroup.DesiredSize.Height - relativeTransform.Transform(new Point(0, 0)).Y;
                    }
                    else
                    {
                        maxConstraintHeight = this.ParentGrid.VirtualizingPanel.ViewportHeight;
                    }
                }

                // When items from the first visible one to the end do not fill the viewport, for
                // example near the bottom of the list, items above it are generated too.
                if (!this.ElementsFillTheViewPort(firstVisible, realizedBoundaryIndex, itemCount, maxConstraintHeight))
                {
                    if (this.IsVirtualizing)
                    {
                        // Only generate upwards if all the items between the first realized index and the first visible in the viewport have been generated.
                        GeneratorPosition endPos = this.IndexToGeneratorPositionForStart(firstVisible - 1, out this.firstVisibleChildIndex);

                        childIndex++;

                        using (generator.StartAt(endPos, GeneratorDirection.Backward, false))
                        {
                            for (int itemIndex = firstVisible - 1; itemIndex >= 0; itemIndex--)
                            {
                                // Each upward container is inserted at child position 0, above the
                                // ones already realized.
                                var child = this.GenerateNextChild(generator, 0);

                                if (child == null)
                                {
                                    break;
                                }

                                firstIndexForUpwards = itemIndex;

                                childIndex++;
                                visibleCount++;

                                var childMeasureData = CreateChildMeasureData(givenMeasureData, layoutSlotSize, orientedStackDesiredSize);
                                GridViewVirtualizingPanel.SetMeasureData(child, childMeasureData);
                                var childDesiredSize = MeasureChild(child, layoutSlotSize, itemIndex);

                                orientedStackDesiredSize.Width = Math.Max(orientedStackDesiredSize.Width, childDesiredSize.Width);
                                orientedStackDesiredSize.Height += childDesiredSize.Height;

                                double stripSize = childDesiredSize.Height;

                                if (this.IsScrolling)
                                {
                                    if (realizedBoundaryIndex == -1)
                                    {
                                        if (itemIndex >= firstVisible)
                                        {
                                            visibleSize -= stripSize;
                                            if (DoubleUtil.LessThanOrClose(visibleSize, 0.0))
                                            {
                                                realizedBoundaryIndex = itemIndex;
                                            }
                                        }
                                    }
                                }

                                // Break out if we're filled the viewport.  No need to continue generating containers or updating scrolling data. No Break if we are not virtualising, i.e. if we have to fill the extent.

                                if (this.IsVirtualizing && itemIndex >= firstVisible)
                                {
                                    var viewportValue = givenMeasureData.Viewport.Height;
                                    var remainingSize = orientedStackDesiredSize.Height - stripVisibleSize + firstVisibleItemOffset - givenMeasureData.Viewport.Y;
                                    if (remainingSize > viewportValue + this.ScrollLineDelta)
                                    {
                                        break;
                                    }
                                }

                                // Stops as soon as the items from the current one onward fill the
                                // viewport.
                                if (this.ElementsFillTheViewPort(itemIndex + 1, realizedBoundaryIndex, itemCount, maxConstraintHeight))
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Index just past the last generated item, capped at the item count.
                var actualLast = Math.Min(itemCount, firstIndexForUpwards + visibleCount);

                // The reported height is replaced by the total stored height of all items, so the
                // scroll bar reflects the whole list, not just the realized part.
                orientedStackDesiredSize = this.ExtendDesiredSize(itemCount, orientedStackDesiredSize, actualLast, false);

                if (this.IsScrolling)
                {
                    var specialRowsMaxWidth = this.GetSpecialRowsMaxWidth();
                    orientedStackDesiredSize.Width = Math.Max(orientedStackDesiredSize.Width, specialRowsMaxWidth);

                    var newOffset = new Vector(cacheRect.X, cacheRect.Y);

                    // The viewport reported to the ScrollViewer is the cache rectangle's size,
                    // which is the constraint or the viewport from measure data.
                    this.SetAndVerifyScrollingData(new Size(cacheRect.Width, cacheRect.Height), orientedStackDesiredSize, newOffset);
                }

                if (this.IsVirtualizing)
                {
                    // Rows hidden during recycling stay in the visual children until here, where
                    // every GridViewRow missing from the realized list is removed.
                    this.DisconnectRecycledContainers();
                }

                // Asks the command manager to re-evaluate commands, whose state can depend on
                // which rows are realized.
                CommandManager.InvalidateRequerySuggested();
                return orientedStackDesiredSize;
            }

            /// <summary>
            /// Places realized children at their stored offsets. Without virtualization all
            /// children are stacked one after another; with it each child follows the previous one
            /// when their item indices are consecutive and otherwise jumps to the stored offset of
            /// its index.
            /// </summary>
            public override Size ArrangeOverride(Size finalSize)
            {
                var childRect = new Rect(new Point(), finalSize);
                IList children;
                double previousChildSize = 0d;
                BaseItemsControl itemsControl = null;
                bool arrangeAllChildren = true;

                if (this.IsScrolling)
                {
                    var verticalOffset = this.ScrollData.ComputedOffset.Y;
                    childRect.X = -1d * this.ScrollData.ComputedOffset.X;
                    // A scrolling panel shifts all children by the computed offset on both axes.
                    childRect.Y = -verticalOffset;
                }

                if (this.IsVirtualizing)
                {
                    itemsControl = this.ItemsControl;
                    children = BaseItemsControl.GetEffectiveItems(itemsControl);
                    arrangeAllChildren = false;
                }
                else
                {
                    children = this.RealizedChildren;
                }

                int childrenCount = children.Count;
                int previousItemIndex = -1;
                double nextChildOffset = 0d;
                int realizedCount = this.RealizedChildren.Count;
                double childOffset = 0d;

                if (arrangeAllChildren)
                {
                    for (int i = 0; i < childrenCount; i++)
                    {
                        var child = (UIElement)children[i];
                        var childSize = child.DesiredSize;

                        childRect.Y += previousChildSize;
                        previousChildSize = childSize.Height;
                        childRect.Height = previousChildSize;
                        childRect.Width = Math.Max(finalSize.Width, childSize.Width);

                        if (child != null)
                        {
                            child.Arrange(childRect);
                        }
                    }
                }
                else
                {
                    nextChildOffset = -this.ScrollData.ComputedOffset.Y;

                    int startIndex = 0;
                    // In a grouped grid, a panel whose generator level equals the number of group
                    // descriptors holds rows rather than groups and starts arranging at the first
                    // visible child.
                    if (this.ParentGrid != null && this.ParentGrid.IsGrouping && this.GridViewItemContainerGenerator.Level == itemsControl.Items.GroupDescriptors.Count)
                    {
                        startIndex = this.firstVisibleChildIndex;
                    }

                    for (int i = startIndex; i < realizedCount; i++)
                    {
                        var child = this.RealizedChildren[i] as UIElement;
                        var childSize = child.DesiredSize;
                        int itemIndex = this.GridViewItemContainerGenerator.IndexFromContainer(child);

                        if (previousItemIndex == itemIndex - 1)
                        {
                            childOffset = nextChildOffset;
                        }
                        else
                        {
                            // After a gap in indices the position comes from stored heights,
                            // rounded down. Example: stored height through item 39 of 975 and
                            // offset 900 place item 40 at 75.
                            childOffset = Math.Floor(this.IndexStorage.OffsetFromIndex(itemIndex - 1) - this.ScrollData.ComputedOffset.Y);
                        }

                        childRect.Width = Math.Ceiling(Math.Max(finalSize.Width, childSize.Width));
                        childRect.Y = childOffset;
                        childRect.Height = Math.Ceiling(childSize.Height);
                        child.Arrange(childRect);

                        previousItemIndex = itemIndex;

                        if (childRect.Height > 0)
                        {
                            nextChildOffset = childOffset + childRect.Height;
                        }
                        else if (itemIndex > 0)
                        {
                            // A zero-height child still advances by its stored height, so the
                            // following item lands where the storage expects it.
                            nextChildOffset += this.IndexStorage.OffsetFromIndex(itemIndex) - this.IndexStorage.OffsetFromIndex(itemIndex - 1);
                        }
                        else if (itemIndex == 0)
                        {
                            nextChildOffset += this.IndexStorage.OffsetFromIndex(itemIndex);
                        }
                    }
                }

                // Arrange is where a pending element gets its final position, so the
                // bring-into-view check runs after every arrange.
                this.ProcessBringIntoViewElement();
                return finalSize;
            }

            public override void SubscribeToGeneratorEvents()
            {
                var generator = this.GridViewItemContainerGenerator;
                if (generator != null)
                {
                    generator.ItemsChanged += this.OnGeneratorItemsChangedDispatch;
                }
            }

            public override void UnsubscribeFromGeneratorEvents()
            {
                var generator = this.GridViewItemContainerGenerator;
                if (generator != null)
                {
                    generator.ItemsChanged -= this.OnGeneratorItemsChangedDispatch;
                }
            }

            public override void ReuseContainers()
            {
                // Reinitializes the generator, empties the realized list, marks the remaining
                // visual children as cached and rebuilds the height storage before the next
                // measure re-binds containers.
                this.GridViewItemContainerGenerator.ReInitializeContainers();
                this.ClearChildren();
                this.MaskChildrenAsCached();
                this.ClearIndexStorage();
                this.InvalidateMeasure();
            }

            /// <summary>
            /// Re-estimates a group's height from its expanded state and item counts, skipping
            /// groups not in the effective items and the last index.
            /// </summary>
            public override void UpdateGroupExpectedHeight(IGroup group)
            {
                var itemsControl = this.ItemsControl;
                if (itemsControl != null)
                {
                    double groupHeight = this.GetGroupExpectedHeight(group);
                    var items = BaseItemsControl.GetEffectiveItems(itemsControl);
                    if (items != null)
                    {
                        int groupIndex = items.IndexOf(group);
                        if (groupIndex > -1 && groupIndex < this.IndexStorage.Count - 1)
                        {
                            this.IndexStorage.Update(groupIndex, groupHeight);
                        }
                    }
                }
            }

            /// <summary>
            /// Generates the container for the index and either scrolls it into view (when outside
            /// the viewport) or reports it as already visible. Out-of-range indices throw.
            /// </summary>
            public override void BringIndexIntoView(int index)
            {
                if (index < 0 || index >= this.ItemCount)
                {
                    throw new ArgumentOutOfRangeException("index");
                }

                IItemContainerGenerator generator = this.GridViewItemContainerGenerator;
                int childIndex;
                GeneratorPosition position = this.IndexToGeneratorPositionForStart(index, out childIndex);

                using (generator.StartAt(position, GeneratorDirection.Forward, true))
                {
                    bool isNewlyRealized;
                    var child = generator.GenerateNext(out isNewlyRealized) as UIElement;
                    if (child is GridViewGroupRow)
                    {
                        // Marked group rows are skipped by CleanupContainers, so the group being
                        // revealed keeps its container.
                        MarkDecorator.SetMarked(child, true);
                    }

                    var childMeasureData = GridViewVirtualizingPanel.GetMeasureData(child);
                    if (childMeasureData == null)
                    {
                        var ownerMeasureData = GridViewVirtualizingPanel.GetMeasureData(this.Owner);
                        var viewport = new Rect(this.HorizontalOffset, this.VerticalOffset, this.ViewportWidth, this.ViewportHeight);
                        // Child measure data is needed for a group row to measure its own items;
                        // the owner's data is used if present, otherwise the current viewport.
                        childMeasureData = ownerMeasureData ?? new MeasureData(this.AvailableSize, viewport);
                        GridViewVirtualizingPanel.SetMeasureData(child, childMeasureData);
                    }

                    if (child != null)
                    {
                        var element = child as FrameworkElement;
                        if (!this.IsInViewport(child))
                        {
                            if (GridViewVirtualizingPanel.GetIsCached(child))
                            {
                                child.Visibility = Visibility.Visible;
                                child.InvalidateMeasure();
                                GridViewVirtualizingPanel.SetIsCached(child, false);
                            }

                            this.AddContainerFromGenerator(childIndex, child, isNewlyRealized);

                            if (element != null)
                            {
                                if (DoubleUtil.AreClose(element.DesiredSize.Height, 0d))
                                {
                                    // A container with no height yet is measured against the
                                    // viewport so BringIntoView has a real size.
                                    element.Measure(new Size(this.ViewportWidth, this.ViewportHeight));
                                }

                                // The rectangle starts at the current horizontal offset, so only
                                // vertical scrolling is requested.
                                element.BringIntoView(new Rect(this.HorizontalOffset, 0, element.DesiredSize.Width, element.DesiredSize.Height));
                                this.bringIntoViewElement = element;
                                // The element is kept so later arranges can retry until it is
                                // visible; the attempt count starts over for each request.
                                this.bringIntoViewAttempts = 0;
                            }
                        }
                        else
                        {
                            this.bringIntoViewElement = element;
                            this.bringIntoViewAttempts = 0;
                            this.ProcessBringIntoViewElement();
                        }
                    }
                }
            }

            public override void ClearBringIntoViewContainer()
            {
                this.bringIntoViewElement = null;
            }

            public override void ClearGroupRows()
            {
                // Only direct child group rows are visited; each clears its own storage and its
                // panel's pending bring-into-view element.
                foreach (var groupRow in this.Children.OfType<GridViewGroupRow>())
                {
                    groupRow.InvalidateIndexStorage();

                    var groupPanel = groupRow.VirtualizingPanel;
                    if (groupPanel != null)
                    {
                        groupPanel.ClearBringIntoViewContainer();
                    }
                }
            }

            public override void OnGroupExpandStateChanged(IGroup group, bool isExpanded)
            {
            }

            private bool ShouldVirtualizeExpandedRows
            {
                get { return this.Owner.ShouldVirtualizeExpandedRows; }
            }

            private Dispatcher Dispatcher
            {
                get { return this.Owner.Dispatcher; }
            }

            private Size DesiredSize
            {
                get { return this.Owner.DesiredSize; }
            }

            private bool IsInViewport(DependencyObject element)
            {
                return this.Owner.IsInViewport(element);
            }

            private void OnCleanUpVirtualizedItem(CleanUpVirtualizedItemEventArgs e)
            {
                this.Owner.OnCleanUpVirtualizedItem(e);
            }

            /// <summary>
            /// Removes children from the end of the range toward its start so earlier indices stay
            /// valid. Example: index 3 and range 2 remove child 4, then child 3.
            /// </summary>
            private void RemoveInternalChildRange(int index, int range)
            {
                int current = index + range;
                while (current > index && current > 0)
                {
                    current--;
                    this.InternalChildren.RemoveAt(current);
                }
            }

            private void ClearIndexStorage()
            {
                this.indexStorage = null;
                // Unlike InvalidateIndexStorage, this rebuilds the storage immediately.
                this.EnsureIndexStorage();
            }

            private bool IsVirtualizing
            {
                get
                {
                    return this.isVirtualizing;
                }

                set
                {
                    this.isVirtualizing = value;
                    if (!this.isVirtualizing)
                    {
                        // Dropping the snapshot makes RealizedChildren fall back to
                        // InternalChildren, and a later switch back rebuilds it from the visual
                        // children.
                        this.realizedChildren = null;
                    }
                }
            }

            private GridViewItemContainerGenerator GridViewItemContainerGenerator
            {
                [DebuggerStepThrough]
                get
                {
                    return (GridViewItemContainerGenerator)this.Owner.ItemContainerGenerator;
                }
            }

            /// <summary>
            /// While virtualizing, a separate list of realized containers is kept because hidden,
            /// recycled containers can still be visual children.
            /// </summary>
            private IList RealizedChildren
            {
                get
                {
                    if (this.IsVirtualizing)
                    {
                        this.EnsureRealizedChildren();
                        return this.realizedChildren;
                    }

                    return this.InternalChildren;
                }
            }

            private void EnsureRealizedChildren()
            {
                if (this.realizedChildren == null)
                {
                    UIElementCollection internalChildren = this.InternalChildren;
                    // Snapshot of the visual children in their current order, taken once and then
                    // kept in step by insertions and removals.
                    this.realizedChildren = new List<UIElement>(internalChildren.Count);
                    for (int i = 0; i < internalChildren.Count; i++)
                    {
                        this.realizedChildren.Add(internalChildren[i]);
                    }
                }
            }

            [Conditional("DEBUG")]
            private void DebugAssertRealizedChildrenEqualVisualChildren()
            {
                if (this.IsVirtualizing)
                {
                    UIElementCollection visualChildren = this.InternalChildren;
                    for (int i = 0; i < visualChildren.Count; i++)
                    {
                        Debug.Assert(visualChildren[i] == this.realizedChildren[i]);
                    }
                }
            }

            /// <summary>
            /// Generator notifications can arrive on another thread; they are handled directly on
            /// the dispatcher thread and queued to it otherwise.
            /// </summary>
            private void OnGeneratorItemsChangedDispatch(object sender, ItemsChangedEventArgs args)
            {
                if (this.Dispatcher.CheckAccess())
                {
                    this.OnGeneratorItemsChanged(sender, args);
                }
                else
                {
                    this.Dispatcher.BeginInvoke(new Action(() => this.OnGeneratorItemsChanged(sender, args)));
                }
            }

            private void OnGeneratorItemsChanged(object sender, ItemsChangedEventArgs args)
            {
                // On a reset with existing children, containers are released to the generator and
                // all children and the realized list are dropped, even if the grid does not handle
                // this change.
                if (args.Action == NotifyCollectionChangedAction.Reset)
                {
                    if (this.Owner.InternalChildren.Count > 0)
                    {
                        if (this.GridViewItemContainerGenerator != null)
                        {
                            ((IContainerGeneratorInternal)this.GridViewItemContainerGenerator).Release();
                        }
                        this.InternalChildren.Clear();
                        this.OnClearChildren();
                    }
                }

                // When the grid reports it does not handle this action, measure is not invalidated
                // either.
                if (!this.ParentGrid.ShouldHandleCollectionChanged(args.Action))
                {
                    return;
                }

                switch (args.Action)
                {
                    case NotifyCollectionChangedAction.Add:
                        if (args.ItemCount == 1)
                        {
                            var rawIndex = ((IItemContainerGenerator)this.GridViewItemContainerGenerator).IndexFromGeneratorPosition(args.Position);
                            if (rawIndex >= 0 && rawIndex <= this.IndexStorage.Count)
                            {
                                // One added item gets an estimated height of ScrollLineDelta at
                                // its position; a multi-item add drops the storage so it is
                                // rebuilt with the new count.
                                this.IndexStorage.Insert(rawIndex, this.ScrollLineDelta);
                            }
                        }
                        else if (args.ItemCount > 1)
                        {
                            this.indexStorage = null;
                        }
                        break;

                    case NotifyCollectionChangedAction.Remove:
                        if (args.ItemCount == 1)
                        {
                            this.OnItemsRemove(args);

                            // The removed item's index is the generator position's index plus
                            // offset.
                            int newIndex = args.Position.Offset + args.Position.Index;
                            if (newIndex >= 0 && newIndex < this.IndexStorage.Count)
                            {
                                this.IndexStorage.RemoveAt(newIndex);
                            }
                            if (this.ScrollOwner != null)
                            {
                                // The scroll owner is remeasured so the shorter extent is
                                // reported.
                                this.ScrollOwner.InvalidateMeasure();
                            }
                        }
                        else if (args.ItemCount > 1)
                        {
                            this.indexStorage = null;

                            // For multi-item removal, the container count is recomputed as every
                            // realized child after the position. Example: 20 realized children and
                            // position index 5 give 14.
                            var modifiedArgs = new ItemsChangedEventArgs(args.Action, args.Position, args.ItemCount, Math.Max(this.RealizedChildren.Count - args.Position.Index - 1, 0));
                            this.OnItemsRemove(modifiedArgs);
                        }
                        break;

                    case NotifyCollectionChangedAction.Replace:
                        // Replaced and moved items lose their containers; the next measure
                        // generates new ones.
                        this.OnItemsReplace(args);
                        break;

                    case NotifyCollectionChangedAction.Move:
                        this.OnItemsMove(args);
                        break;

                    case NotifyCollectionChangedAction.Reset:
                        this.indexStorage = null;
                        break;
                }

                this.InvalidateMeasure();
            }

            private void OnClearChildren()
            {
                this.realizedChildren = null;
            }

            private void OnItemsRemove(ItemsChangedEventArgs args)
            {
                this.RemoveChildRange(args.Position, args.ItemUICount);
            }

            private void OnItemsReplace(ItemsChangedEventArgs args)
            {
                this.RemoveChildRange(args.Position, args.ItemUICount);
            }

            private void OnItemsMove(ItemsChangedEventArgs args)
            {
                this.RemoveChildRange(args.OldPosition, args.ItemUICount);
            }

            private void RemoveChildRange(GeneratorPosition position, int itemUICount)
            {
                var children = this.InternalChildren;
                // A position with a non-zero offset lies after the realized child at its index, so
                // the first child to remove is the next one.
                int childIndex = position.Index;
                if (position.Offset > 0)
                    ++childIndex;

                if (childIndex < children.Count && itemUICount > 0)
                {
                    RemoveInternalChildRangeOverride(childIndex, itemUICount);
                }
            }
      
            /// <summary>
            /// Moves the cache window so it covers the viewport range from firstViewport. Example:
            /// cacheStart 10 and 20 visible give CacheEnd 29; a new first item of 15 ends the
            /// window at 34, so cacheStart moves to 15.
            /// </summary>
            private void AdjustCacheWindow(int firstViewport, int itemCount)
            {
                int cacheWindowStart = (firstViewport > 0) ? (firstViewport - this.beforeTrail) : firstViewport;
                int cacheWindowEnd = firstViewport + this.visibleCount - 1;
                if (cacheWindowEnd >= itemCount)
                {
                    cacheWindowEnd = itemCount - 1;
                }

                int cacheEnd = this.CacheEnd;
                // The window only grows downward when the viewport starts before it; otherwise it
                // slides forward by the overrun.
                if (cacheWindowStart < this.cacheStart)
                {
                    this.cacheStart = cacheWindowStart;
                }
                else if (cacheWindowEnd > cacheEnd)
                {
                    this.cacheStart += cacheWindowEnd - cacheEnd;
                }
            }

            private bool IsOutsideCacheWindow(int itemIndex)
            {
                // One item after the window end still counts as inside, so the container right
                // below the window is kept.
                return (itemIndex < this.cacheStart || itemIndex > this.CacheEnd + 1);
            }

            /// <summary>
            /// Recycles realized containers whose items are outside the cache window, in contiguous
            /// runs. A run ends at a gap in item indices or at a container that must be kept, and
            /// each finished run is recycled together.
            /// </summary>
            private void CleanupContainers(int firstViewport, BaseItemsControl itemsControl)
            {
                var startIndex = -1;
                var containerCount = 0;
                var lastIndex = -1;
                var stripsHaveBeenUnlinked = false;

                var childrenList = this.RealizedChildren;
                if (childrenList.Count == 0)
                {
                    return;
                }

                var effectiveItems = BaseItemsControl.GetEffectiveItems(itemsControl);
                var itemCount = effectiveItems.Count;

                this.AdjustCacheWindow(firstViewport, itemCount);

                for (var childIndex = 0; childIndex < childrenList.Count; childIndex++)
                {
                    var accessingChild = (UIElement)childrenList[childIndex];

                    var lastIteratedIndex = lastIndex;
                    lastIndex = this.GetGeneratedIndex(childIndex);
                    // A jump in item indices means the previous run cannot be extended with this
                    // child.
                    if (lastIndex - lastIteratedIndex != 1)
                    {
                        stripsHaveBeenUnlinked = true;
                    }

                    if (stripsHaveBeenUnlinked)
                    {
                        if (startIndex >= 0 && containerCount > 0)
                        {
                            // Maintain indices
                            this.CleanupRange(this.GridViewItemContainerGenerator, startIndex, containerCount);
                            // Recycling removes the run from the realized list, so the loop index
                            // steps back by the run length to stay on the same child.
                            childIndex -= containerCount;
                            containerCount = 0;
                            startIndex = -1;
                        }

                        stripsHaveBeenUnlinked = false;
                    }

                    var row = accessingChild as GridViewRow;
                    var isExpanded = row != null && row.IsExpanded;
                    var isInEditMode = row != null && row.IsInEditMode;
                    // Rows in edit mode, marked group rows and frozen containers are never
                    // recycled here.
                    var isFrozen = IsContainerFrozen(accessingChild);

                    // At this point we are interested in GridViewRows with cells which are outside the cahce window and not expanded.
                    if (this.IsOutsideCacheWindow(lastIndex) && !MarkDecorator.GetMarked(accessingChild) && !isFrozen && !isInEditMode)
                    {
                        // Expanded rows are kept unless the owner virtualizes expanded rows.
                        if (ShouldVirtualizeExpandedRows || !isExpanded)
                        {
                            if (accessingChild != this.bringIntoViewElement
                                && NotifyCleanupItem(accessingChild, itemsControl))
                            {
                                if (startIndex == -1)
                                {
                                    startIndex = childIndex;
                                }

                                containerCount++;
                                continue;
                            }
                        }
                    }

                    // Any kept child ends the current run.
                    stripsHaveBeenUnlinked = true;
                }

                if (startIndex >= 0 && containerCount > 0)
                {
                    this.CleanupRange(this.GridViewItemContainerGenerator, startIndex, containerCount);
                }
            }

            /// <summary>
            /// Treats a child as frozen when its selective scrolling orientation is None or
            /// Horizontal; a null child is not frozen.
            /// </summary>
            static bool IsContainerFrozen(UIElement child)
            {
                if (child == null)
                {
                    return false;
                }

                bool result = false;
                var frozenType = SelectiveScrollingGrid.GetSelectiveScrollingOrientation(child);

                if (frozenType == SelectiveScrollingOrientation.None)
                {
                    result = true;
                }
                else
                {
                    result = frozenType == SelectiveScrollingOrientation.Horizontal;
                }
                return result;
            }

            private void EnsureItems()
            {
                if (this.ParentGrid != null && this.ParentGrid.Items != null)
                {
                    var items = this.ParentGrid.Items.GetEnumerator();
                }
            }

            private void EnsureIndexStorage()
            {
                if (this.indexStorage != null)
                {
                    return;
                }

                var itemsControl = this.ItemsControl;
                if (itemsControl != null)
                {
                    var items = BaseItemsControl.GetEffectiveItems(itemsControl);
                    var itemsCount = items.Count;

                    // Each item starts with ScrollLineDelta as its estimated height.
                    this.indexStorage = new Telerik.Windows.Controls.IndexStorage(itemsCount, this.ScrollLineDelta);

                    if (itemsControl.IsGrouping)
                    {
                        for (int i = 0; i < itemsCount; i++)
                        {
                            var group = items[i] as IGroup;
                            double groupHeight = this.GetGroupExpectedHeight(group);
                            
                            // Groups get an expected height from their expanded state and item
                            // counts instead of a single line.
                            this.IndexStorage.Update(i, groupHeight);
                        }
                    }
                }
                else
                {
                    // Without an items control the storage is sized from ItemCount with the same
                    // default height.
                    this.indexStorage = new Telerik.Windows.Controls.IndexStorage(this.ItemCount, this.ScrollLineDelta);
                }
            }

            private void SetVirtualizationState(BaseItemsControl itemsControl, bool hasMeasureData)
            {
                this.IsVirtualizing = itemsControl != null && GridViewVirtualizingPanel.GetIsVirtualizing(itemsControl) && (this.IsScrolling || hasMeasureData);
            }

            private Size AvailableSize { get; set; }

            protected override bool IsScrolling
            {
                // Only the root panel scrolls: a panel given measure data by a parent is not
                // treated as scrolling even if a scroll owner is set.
                get { return this.ScrollData != null && this.ScrollData.ScrollOwner != null && GridViewVirtualizingPanel.GetMeasureData(this.ItemsControl) == null; }
            }

            private MeasureData AddFocusTrail(MeasureData measureData)
            {
                double viewportValue = this.ViewportHeight;
                Rect viewport = measureData.Viewport;
                if (DoubleUtil.AreClose(0.0, viewportValue) && measureData.HasViewport)
                {
                    viewportValue = measureData.Viewport.Height;
                }

                measureData.Viewport = viewport;
                return measureData;
            }

            /// <summary>
            /// Returns a copy of the measure data whose viewport top is moved up by the header size
            /// of the stacking control, falling back to its container estimate and then to
            /// ScrollLineDelta. Example: viewport top 50 and header 25 give 25.
            /// </summary>
            private MeasureData AdjustViewportOffset(MeasureData givenMeasureData, IProvideStackingSize stackingSize)
            {
                Rect viewport;

                MeasureData measureData = null;
                double margin = this.ScrollLineDelta;
                if (givenMeasureData != null)
                {
                    viewport = givenMeasureData.Viewport;
                    if (stackingSize != null)
                    {
                        margin = stackingSize.HeaderSize();
                        if (margin <= 0 || double.IsNaN(margin))
                        {
                            margin = this.ContainerStackingSizeEstimate(stackingSize);
                        }
                    }

                    viewport.Y -= margin;
                    measureData = new MeasureData(givenMeasureData.AvailableSize, viewport);
                }

                return measureData;
            }

            /// <summary>
            /// Maps the viewport top to an item index through the stored heights and returns the
            /// height before that item in firstItemOffset; negative indices become 0, and without
            /// an items control the result is 0.
            /// </summary>
            private int ComputeIndexOfFirstVisibleItem(MeasureData measureData, BaseItemsControl itemsControl, out double firstItemOffset)
            {
                firstItemOffset = 0.0;
                if (itemsControl != null)
                {
                    var scrollViewportOffsetValue = measureData.Viewport.Y;

                    var lastFirstIndex = this.IndexStorage.IndexFromOffset(scrollViewportOffsetValue);

                    if (lastFirstIndex > 0)
                    {
                        firstItemOffset = this.IndexStorage.OffsetFromIndex(lastFirstIndex - 1);
                    }

                    if (lastFirstIndex < 0)
                    {
                        lastFirstIndex = 0;
                    }

                    return lastFirstIndex;
                }

                return 0;
            }

            /// <summary>
            /// Moves the viewport up by the height already stacked so each child sees it in its own
            /// coordinates.
            /// </summary>
            private static MeasureData CreateChildMeasureData(MeasureData measureData, Size layoutSlotSize, Size stackDesiredSize)
            {
                Rect viewport = measureData.Viewport;
                viewport.Y -= stackDesiredSize.Height;

                var childMeasureData = new MeasureData(layoutSlotSize, viewport);
                return childMeasureData;
            }

            private void InsertNewContainer(int childIndex, UIElement container)
            {
                this.InsertContainer(childIndex, container, false);
            }

            private bool InsertRecycledContainer(int childIndex, UIElement container)
            {
                return this.InsertContainer(childIndex, container, true);
            }

            /// <summary>
            /// Places a container in the visual children right after the previous realized child
            /// and in the realized list at childIndex, then prepares it through the generator.
            /// </summary>
            private bool InsertContainer(int childIndex, UIElement container, bool isRecycled)
            {
                bool result = false;
                var internalChildren = this.InternalChildren; 
                int wpfChildIndex = 0;
                if (childIndex > 0)
                {
                    // Realized and visual indices can differ because hidden containers stay in the
                    // visual children.
                    wpfChildIndex = this.ChildIndexFromRealizedIndex(childIndex - 1);
                    wpfChildIndex++;
                }

                // A recycled container already at the target visual slot is not moved.
                if (!isRecycled || wpfChildIndex >= internalChildren.Count || internalChildren[wpfChildIndex] != container)
                {
                    if (wpfChildIndex < internalChildren.Count)
                    {
                        var newIndex = wpfChildIndex;
                        // A recycled container that still has a visual parent is not inserted
                        // again, because an element can have only one visual parent.
                        if (!isRecycled || VisualTreeHelper.GetParent(container) == null)
                        {
                            this.InternalChildren.Insert(newIndex, container);
                        }
                    }
                    else if (!isRecycled || VisualTreeHelper.GetParent(container) == null)
                    {
                        this.InternalChildren.Add(container);
                    }
                }

                if (this.IsVirtualizing)
                {
                    if (childIndex <= this.RealizedChildren.Count)
                    {
                        this.RealizedChildren.Insert(childIndex, container);
                    }
                    else
                    {
                        this.RealizedChildren.Add(container);
                    }
                }

                ((IItemContainerGenerator)this.GridViewItemContainerGenerator).PrepareItemContainer(container);

                return result;
            }

            /// <summary>
            /// Falls back to ScrollLineDelta when there is no estimate or it is not positive.
            /// </summary>
            private double ContainerStackingSizeEstimate(IProvideStackingSize estimate)
            {
                double result = 0.0;
                if (estimate != null)
                {
                    result = estimate.EstimatedContainerSize();
                }

                if (result <= 0 || double.IsNaN(result))
                {
                    result = this.ScrollLineDelta;
                }

                return result;
            }

            /// <summary>
            /// With before set, returns the stored height of the items before pivotIndex; otherwise
            /// the stored height of all items. The width is kept, and zero items give an empty
            /// size.
            /// </summary>
            private Size ExtendDesiredSize(int itemsCount, Size stackDesiredSize, int pivotIndex, bool before)
            {
                if (itemsCount == 0)
                {
                    return new Size();
                }

                double beforeExtent = 0;
                if (pivotIndex >= 1 && this.IndexStorage != null)
                {
                    beforeExtent = this.IndexStorage.OffsetFromIndex(pivotIndex - 1);
                }

                double extendedDesiredSize = 0;
                if (before)
                {
                    extendedDesiredSize = beforeExtent;
                }
                else if (this.IndexStorage != null)
                {
                    var offsetFromIndex = this.IndexStorage.OffsetFromIndex(itemsCount - 1);
                    extendedDesiredSize = offsetFromIndex;
                }

                return new Size(stackDesiredSize.Width, extendedDesiredSize);
            }

            private bool AddContainerFromGenerator(int childIndex, UIElement child, bool newlyRealized)
            {
                bool stripsUpdated = false;
                if (!newlyRealized)
                {
                    IList realizedChildren = this.RealizedChildren;
                    // A recycled container already at this realized position is left as is.
                    if (childIndex >= realizedChildren.Count || realizedChildren[childIndex] != child)
                    {
                        stripsUpdated = this.InsertRecycledContainer(childIndex, child);
                    }
                }
                else
                {
                    this.InsertNewContainer(childIndex, child);
                }

                return stripsUpdated;
            }

            /// <summary>
            /// Converts a realized-list index to the visual-child index by searching forward from
            /// the same index, since hidden containers can only push a child later in the visual
            /// list; if not found, falls back to a full search.
            /// </summary>
            private int ChildIndexFromRealizedIndex(int realizedChildIndex)
            {
                if (this.IsVirtualizing && realizedChildIndex < this.RealizedChildren.Count)
                {
                    UIElement o = (UIElement)this.RealizedChildren[realizedChildIndex];
                    UIElementCollection wpfChildren = this.InternalChildren;
                    for (int iWpfChild = realizedChildIndex; iWpfChild < wpfChildren.Count; iWpfChild++)
                    {
                        if (wpfChildren[iWpfChild] == o)
                        {
                            return iWpfChild;
                        }
                    }
                    return this.Children.IndexOf(o);
                }

                return realizedChildIndex;
            }

            private void DisconnectRecycledContainers()
            {
                // The list is copied first because removals change the collection being
                // enumerated.
                var gridViewRows = this.InternalChildren.OfType<GridViewRow>().ToList();

                foreach (var gridViewRow in gridViewRows)
                {
                    if (!this.realizedChildren.Contains(gridViewRow))
                    {
                        this.InternalChildren.Remove(gridViewRow);
                    }
                }
            }

            private GeneratorPosition IndexToGeneratorPositionForStart(int index, out int childIndex)
            {
                IItemContainerGenerator itemContainerGenerator = this.GridViewItemContainerGenerator;
                var startPos = (itemContainerGenerator != null) ? itemContainerGenerator.GeneratorPositionFromIndex(index) : new GeneratorPosition(-1, index + 1);
                // An offset of 0 means the index already has a realized container at that
                // position; otherwise the new container goes right after the realized one.
                // Example: position (-1, 1) gives child index 0.
                childIndex = (startPos.Offset == 0) ? startPos.Index : startPos.Index + 1;

                return startPos;
            }

            private bool NotifyCleanupItem(UIElement child, BaseItemsControl itemsControl)
            {
                // The event carries the item and its container; a handler setting Cancel keeps the
                // container.
                var e = new CleanUpVirtualizedItemEventArgs(itemsControl.ItemContainerGenerator.ItemFromContainer(child), child);
                
                e.Source = this;
                OnCleanUpVirtualizedItem(e);

                return !e.Cancel;
            }

            private void CleanupRange(IItemContainerGenerator generator, int startIndex, int count)
            {
                var rangeToGenerate = new GeneratorPosition(startIndex, 0);
                ((IRecyclingItemContainerGenerator)generator).Recycle(rangeToGenerate, count);

                RemoveInternalChildRangeOverride(startIndex, count);
                AdjustFirstVisibleChildIndex(startIndex, count);
            }

            /// <summary>
            /// Invalidates what the child needs re-measured, measures it with the slot size, and
            /// records its height in the storage under the item index.
            /// </summary>
            private Size MeasureChild(UIElement child, Size layoutSlotSize, int i)
            {
                var groupRow = child as GridViewGroupRow;
                if (groupRow != null && groupRow.IsExpanded)
                {
                    if (groupRow.HasItems)
                    {
                        child.InvalidateMeasure();
                    }
                }

                var gridViewRow = child as GridViewRow;
                if (this.ParentGrid != null && this.ParentGrid.IsGrouping && gridViewRow != null)
                {
                    if (gridViewRow.CellsPresenter != null && gridViewRow.CellsPresenter.ItemsHost != null)
                    {
                        // In a grouped grid, everything from the row's cells host up to the row is
                        // invalidated so the cells are measured again.
                        for (var barrier = gridViewRow.CellsPresenter.ItemsHost; barrier != gridViewRow && barrier != null; barrier = VisualTreeHelper.GetParent(barrier) as UIElement)
                        {
                            barrier.InvalidateMeasure();
                        }
                    }
                }

                if (gridViewRow != null && gridViewRow.IsExpanded)
                {
                    if (gridViewRow.GridViewDataControl != null)
                    {
                        // Expanded rows with details or hierarchy content also invalidate every
                        // nested panel and grid so their content is measured again.
                        if (gridViewRow.EffectiveDetailsTemplate != null || (gridViewRow.HierarchyChildPresenter != null && gridViewRow.HierarchyChildPresenter.Content != null))
                        {
                            var childVirtualizePanels = child.ChildrenOfType<GridViewVirtualizingPanel>();
                            foreach (var childVirtualizingPanel in childVirtualizePanels)
                            {
                                childVirtualizingPanel.InvalidateMeasure();
                            }

                            var childDataControls = child.ChildrenOfType<GridViewDataControl>();
                            foreach (var childDataControl in childDataControls)
                            {
                                childDataControl.InvalidateMeasure();
                            }
                        }
                    }

                    child.InvalidateMeasure();
                }

                var oldDS = child.DesiredSize;
                
                child.Measure(layoutSlotSize);
                
                var newDS = new Size(child.DesiredSize.Width, Math.Ceiling(child.DesiredSize.Height));
                // When the size changed, the height is rounded up, and for an expanded group row
                // its items are added at the row height. Example: a 30-pixel group row with 10
                // items at RowHeight 25 records 280.
                if (oldDS != child.DesiredSize)
                {
                    oldDS = newDS;
                    if (groupRow != null && groupRow.IsExpanded && this.ParentGrid != null)
                    {
                        oldDS.Height += groupRow.Group.ItemCount * this.ParentGrid.RowHeight;
                    }
                }

                var height = oldDS.Height;
                // A zero height is not stored, so an item keeps its estimate while it has no size.
                if (height != 0.0 && this.IndexStorage != null)
                {
                    this.IndexStorage.Update(i, height);
                }

                return oldDS;
            }

            private UIElement GenerateNextChild(IItemContainerGenerator generator, int childIndex)
            {
                bool isNewlyRealized;

                var child = generator.GenerateNext(out isNewlyRealized) as UIElement;
                if (child == null)
                {
                    return child;
                }

                var isCached = GetIsCached(child);
                // Cached containers were collapsed when recycled; they are shown and remeasured
                // before reuse.
                if (isCached)
                {
                    child.Visibility = Visibility.Visible;
                    child.InvalidateMeasure();
                    SetIsCached(child, false);
                }

                this.AddContainerFromGenerator(childIndex, child, isNewlyRealized);
                return child;
            }

            /// <summary>
            /// True when the stored height from firstViewPort to lastViewport plus the count of
            /// items between them reaches the larger of viewport height and constraint height, or
            /// when the whole extent fits in the viewport. A lastViewport of -1 means the last
            /// item.
            /// </summary>
            private bool ElementsFillTheViewPort(int firstViewPort, int lastViewport, int itemCount, double constraintHeight)
            {
                var elementsFillTheViewport = false;
                
                var trailingElements = lastViewport - firstViewPort;
                if (trailingElements < 0)
                {
                    trailingElements = 0;
                }

                var firstVisibleElementPosition = firstViewPort - 1 >= 0 ? this.IndexStorage.OffsetFromIndex(firstViewPort - 1) : 0d;
                var lastVisibleElementPosition = this.IndexStorage.OffsetFromIndex(lastViewport >= 0 ? lastViewport : itemCount - 1 >= 0 ? itemCount - 1 : 0); 
                var elementsHeight = lastVisibleElementPosition - firstVisibleElementPosition;
                var maxHeight = Math.Max(this.ViewportHeight, constraintHeight);

                if (elementsHeight + trailingElements >= maxHeight || this.ExtentHeight <= this.ViewportHeight)
                {
                    elementsFillTheViewport = true;
                }

                return elementsFillTheViewport;
            }
            private int GetGeneratedIndex(int childIndex)
            {
                // Uses the generator to map a realized child position to its item index.
                return ((IItemContainerGenerator)this.GridViewItemContainerGenerator).IndexFromGeneratorPosition(new GeneratorPosition(childIndex, 0));
            }

            private void ClearChildren()
            {
                this.RealizedChildren.Clear();

                if (this.ParentGrid != null && this.ParentGrid.IsGrouping)
                {
                    this.ClearRowChildren();
                }
                else
                {
                    this.ClearGroupChildren();
                }
            }

            private void ClearRowChildren()
            {
                var gridViewRowsCount = this.Children.OfType<GridViewRow>().Count();
                if (gridViewRowsCount > 0)
                {
                    this.RealizedChildren.Clear();
                    this.Children.Clear();
                }
            }

            private void ClearGroupChildren()
            {
                var groupRowsCount = this.Children.OfType<GridViewGroupRow>().Count();
                if (groupRowsCount > 0)
                {
                    this.RealizedChildren.Clear();
                    this.Children.Clear();
                }
            }

            private void MaskChildrenAsCached()
            {
                // Each remaining child is flagged so the next generation makes it visible and
                // remeasures it before reuse.
                foreach (UIElement item in this.InternalChildren)
                {
                    GridViewVirtualizingPanel.SetIsCached(item, true);
                }
            }

            /// <summary>
            /// Re-requests BringIntoView at render priority after each pass until the element is in
            /// the viewport or the attempt limit is exceeded, then raises ElementBroughtIntoView
            /// once and forgets the element.
            /// </summary>
            private void ProcessBringIntoViewElement()
            {
                if (this.bringIntoViewElement != null)
                {
                    if (this.IsInViewport(this.bringIntoViewElement) || this.bringIntoViewAttempts > GridViewVirtualizingPanel.MaxNumberOfBringIntoViewAttempts)
                    {
                        this.OnBroughtIntoView(this.bringIntoViewElement);
                        this.ClearBringIntoViewContainer();
                        return;
                    }

                    this.bringIntoViewAttempts++;
                    if (DoubleUtil.AreClose(0, this.bringIntoViewElement.DesiredSize.Height))
                    {
                        // A zero-size element is measured against the viewport, or against the
                        // panel's desired size when the viewport is not known yet.
                        var constraint = this.ViewportWidth == 0 || this.ViewportHeight == 0 ? this.DesiredSize : new Size(this.ViewportWidth, this.ViewportHeight);
                        this.bringIntoViewElement.Measure(constraint);
                    }

                    this.bringIntoViewElement.BringIntoView(new Rect(this.HorizontalOffset, 0, this.bringIntoViewElement.DesiredSize.Width, this.bringIntoViewElement.DesiredSize.Height));
                    // The retry waits for the render pass so the scroll triggered by BringIntoView
                    // has been laid out.
                    this.Dispatcher.BeginInvoke(DispatcherPriority.Render, new Action(() => this.ProcessBringIntoViewElement()));
                }
            }

            private void OnBroughtIntoView(FrameworkElement element)
            {
                var hander = this.Owner.ElementBroughtIntoView;
                if (hander != null)
                {
                    hander(this, new BroughtIntoViewEventArgs(element));
                }
            }

            private void RemoveInternalChildRangeOverride(int startIndex, int count)
            {
                // While virtualizing, recycled containers stay in the visual tree, collapsed and
                // flagged as cached, for cheap reuse.
                if (this.IsVirtualizing)
                {
                    int endIndex = startIndex + count;

                    for (int i = startIndex; i < endIndex; ++i)
                    {
                        UIElement element = null;
                        if (i >= 0 && i < this.RealizedChildren.Count)
                        {
                            element = this.RealizedChildren[i] as UIElement;
                        }

                        if (element != null)
                        {
                            SetIsCached(element, true);
                            element.Visibility = Visibility.Collapsed;
                        }
                    }
                }
                else
                {
                    this.RemoveInternalChildRange(startIndex, count);
                }

                // The realized list is trimmed in both modes, with the count capped so the range
                // stays inside the list.
                if (realizedChildren != null && startIndex < realizedChildren.Count)
                {
                    count = Math.Min(count, realizedChildren.Count - startIndex);

                    if (startIndex >= 0)
                    {
                        realizedChildren.RemoveRange(startIndex, count);
                    }
                }
            }

            /// <summary>
            /// Keeps firstVisibleChildIndex pointing at the same child after a removal. Example:
            /// with 10, removing 2 to 4 moves it to 7; removing 8 to 12 moves it to 8.
            /// </summary>
            private void AdjustFirstVisibleChildIndex(int startIndex, int count)
            {
                // First remap firstVisibleChildIndex. It may need to be moved up/back, 
                // or put at the end of the list.
                if (startIndex < this.firstVisibleChildIndex)
                {
                    // The removed containers were all before the viewport. We need to move the viewport up (back) too.
                    int removedEndIndex = startIndex + count - 1;
                    if (removedEndIndex < this.firstVisibleChildIndex)
                    {
                        this.firstVisibleChildIndex -= count;
                    }
                    else
                    {
                        // The removed range contains the index of the first visible item.  
                        // We need to put firstVisibleIndex to the end of the list.
                        this.firstVisibleChildIndex = startIndex;
                    }
                }
            }

            /// <summary>
            /// Expected height of a group from item counts: one line for the header, plus one line
            /// per item or, with subgroups, the expected height of each subgroup. A collapsed or
            /// null group is one line. Example: with 25, an expanded group of 4 items gives 125.
            /// </summary>
            private double GetGroupExpectedHeight(IGroup group)
            {
                var parentGrid = this.ParentGrid;
                if (parentGrid != null && group != null)
                {
                    bool isGroupExpanded = parentGrid.IsGroupExpanded(group);
                    if (isGroupExpanded)
                    {
                        // Each group's children will be at least one row high (or the elements will be groups, but for this we can ignore as the indexstorage will be updated accordingly).
                        if (group.HasSubgroups)
                        {
                            var subGroups = group.Subgroups;
                            return this.ScrollLineDelta + subGroups.Sum(g => this.GetGroupExpectedHeight(g));
                        }
                        else
                        {
                            return this.ScrollLineDelta + group.ItemCount * this.ScrollLineDelta;
                        }
                    }
                }

                return this.ScrollLineDelta;
            }

            private int ItemCount
            {
                get { return BaseItemsControl.GetEffectiveItems(this.ItemsControl).Count; }
            }

            /// <summary>
            /// Last item index of the cache window, cacheStart plus visibleCount minus 1, or 0 when
            /// the window is empty.
            /// </summary>
            private int CacheEnd
            {
                get
                {
                    int cacheEnd = this.beforeTrail + this.visibleCount;
                    if (cacheEnd > 0)
                    {
                        return this.cacheStart + cacheEnd - 1;
                    }

                    return 0;
                }
            }
        }

        /// <summary>
        /// Lets a nested items control give the group header size and a per-container size
        /// estimate, used to shift the viewport it receives into its panel's coordinates.
        /// </summary>
        internal interface IProvideStackingSize
        {
            double HeaderSize();

            double EstimatedContainerSize();
        }
        #endregion
    }
}
