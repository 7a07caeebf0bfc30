/*
 * Turns mouse drags over a panel of interval controls into a date selection on the owning
 * RadTimeBar. A left-button press records the start point, marks the children hit there as
 * drag-selected and captures the mouse. Each move re-marks the children between the start and the
 * pointer and reports their period as hovered. The release clears the marks and passes that period
 * to the time bar's SetSelection. Hit testing comes from the overridable GetHoveredChildren
 * methods. Selection, SelectionStart and SelectionEnd are kept in step through their callbacks,
 * guarded by isSelecting, and a change of Selection raises SelectionChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Telerik.Windows.Controls.TimeBar
{
    public abstract class TimeBarIntervalContainerBase : TimeIntervalContainerBase, IRangeSelector<System.DateTime>
    {
        public static readonly RoutedEvent SelectionChangedEvent =
            EventManager.RegisterRoutedEvent("SelectionChanged", RoutingStrategy.Bubble, typeof(Telerik.Windows.RadRoutedEventHandler), typeof(TimeBarIntervalContainerBase));

        public static readonly DependencyProperty SelectionProperty =
            DependencyProperty.Register(
            "Selection",
            typeof(SelectionRange<System.DateTime>),
            typeof(TimeBarIntervalContainerBase),
            new PropertyMetadata(OnSelectionPropertyChanged));

        public static readonly DependencyProperty SelectionEndProperty =
            DependencyProperty.Register(
            "SelectionEnd",
            typeof(System.DateTime),
            typeof(TimeBarIntervalContainerBase),
            new PropertyMetadata(OnSelectionEndPropertyChanged));

        public static readonly DependencyProperty SelectionStartProperty =
            DependencyProperty.Register(
            "SelectionStart",
            typeof(System.DateTime),
            typeof(TimeBarIntervalContainerBase),
            new PropertyMetadata(OnSelectionStartPropertyChanged));

        /// <summary>
        /// Set only between StartDragging and StopDragging; move and release handling return early
        /// while it is false.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// True while the Selection callback copies its ends into the two date properties, so their
        /// callbacks do not rebuild Selection from half-updated values.
        /// </summary>
        private bool isSelecting;
        /// <summary>
        /// Press point in this container's coordinates; each move and the release measure the
        /// dragged range from it.
        /// </summary>
        private Point dragStart;

        protected TimeBarIntervalContainerBase()
        {
            this.Loaded += this.TimeBarIntervalContainerLoaded;
        }

        [Description("Occurs when the Selection changes.")]
        public event Telerik.Windows.RadRoutedEventHandler SelectionChanged
        {
            add
            {
                // Handlers go to the routed-event store, so they receive the bubbling
                // SelectionChanged raised by OnSelectionChanged.
                lock (this)
                {
                    this.AddHandler(SelectionChangedEvent, value);
                }
            }
            remove
            {
                lock (this)
                {
                    this.RemoveHandler(SelectionChangedEvent, value);
                }
            }
        }

        [Description("Gets or sets the selected period.")]
        public SelectionRange<System.DateTime> Selection
        {
            get { return (SelectionRange<System.DateTime>)this.GetValue(SelectionProperty); }
            set { this.SetValue(SelectionProperty, value); }
        }

        [Description("Gets or sets the end of the selected period.")]
        public System.DateTime SelectionEnd
        {
            get { return (System.DateTime)this.GetValue(SelectionEndProperty); }
            set { this.SetValue(SelectionEndProperty, value); }
        }

        [Description("Gets or sets the start of the selected period.")]
        public System.DateTime SelectionStart
        {
            get { return (System.DateTime)this.GetValue(SelectionStartProperty); }
            set { this.SetValue(SelectionStartProperty, value); }
        }

        protected bool IsDragging
        {
            get { return this.isDragging; }
            private set { this.isDragging = value; }
        }

        private RadTimeBar TimeBar
        {
            // Null when TimeBarBase is not a RadTimeBar; dragging then still marks children but
            // reports no hovered period.
            get { return this.TimeBarBase as RadTimeBar; }
        }

        /// <summary>
        /// Called from the Loaded handler; subclasses override it to hook up touch input.
        /// </summary>
        internal virtual void RegisterTouch()
        { }

        internal void StartDragging(Point position)
        {
            this.IsDragging = true;
            this.dragStart = position;

            var panel = this.GetItemsPanel();
            // A press marks only the children under the single point, before any move.
            var hovered = this.GetHoveredChildren(this.dragStart, panel);
            foreach (var child in hovered)
            {
                child.IsDragSelected = true;
            }
        }

        internal void DoDragging(Point position)
        {
            if (!this.IsDragging)
            {
                return;
            }

            var panel = this.GetItemsPanel();

            IEnumerable<TimeBarIntervalControlBase> hovered = null;
            // A pointer that has not moved uses the single-point hit test, because a range from a
            // point to itself would be empty.
            if (this.dragStart == position)
            {
                hovered = this.GetHoveredChildren(position, panel);
            }
            else
            {
                hovered = this.GetHoveredChildren(this.dragStart, position, panel);
            }
            foreach (var child in hovered)
            {
                child.IsDragSelected = true;
            }

            // Every other panel child is unmarked, so shrinking the drag clears children it no
            // longer covers; the cast requires every panel child to be an interval control.
            var others = panel.Children.Cast<TimeBarIntervalControlBase>().Except(hovered);
            foreach (var child in others)
            {
                child.IsDragSelected = false;
            }

            if (this.TimeBar != null && hovered != null)
            {
                // Requires at least one hovered child, because GetHoveredPeriodRange reads the
                // first and the last of them.
                var period = GetHoveredPeriodRange(hovered);
                // Both ends are coerced into the time bar's PeriodStart to PeriodEnd range before
                // being reported as the hovered period.
                period.Start = period.Start.CoerceToBounds(this.TimeBar.PeriodStart, this.TimeBar.PeriodEnd);
                period.End = period.End.CoerceToBounds(this.TimeBar.PeriodStart, this.TimeBar.PeriodEnd);
                var hoverPeriod = new SelectionRange<System.DateTime>?(period);
                this.TimeBar.ChangeHoveredPeriod(hoverPeriod);
            }
        }

        internal void StopDragging(Point position)
        {
            if (!this.IsDragging)
            {
                return;
            }

            // Cleared first, so a second release without a new press returns at the check above.
            this.IsDragging = false;

            var panel = this.GetItemsPanel();
            IEnumerable<TimeBarIntervalControlBase> hovered = null;
            if (this.dragStart == position)
            {
                hovered = this.GetHoveredChildren(position, panel);
            }
            else
            {
                hovered = this.GetHoveredChildren(this.dragStart, position, panel);
            }
            // Only the children hovered at release are unmarked here; the last move already
            // unmarked the others.
            foreach (var child in hovered)
            {
                child.IsDragSelected = false;
            }

            if (hovered != null)
            {
                // The selection spans from the earliest start to the latest end of the hovered
                // children and, unlike the hovered period, is not coerced here.
                this.SetSelection(GetHoveredPeriodRange(hovered));
            }
        }

        protected virtual IEnumerable<TimeBarIntervalControlBase> GetHoveredChildren(Point dragStartPoint, Point dragEndPoint, UIElement subtree)
        {
            // The base returns null; derived containers supply the hit test for the range between
            // the two points within subtree.
            return null;
        }

        protected virtual IEnumerable<TimeBarIntervalControlBase> GetHoveredChildren(Point point, UIElement subtree)
        {
            return null;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);

            this.StartDragging(e.GetPosition(this));

            // Capture keeps move and release events coming to this container when the pointer
            // leaves it mid-drag.
            this.CaptureMouse();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);

            this.DoDragging(e.GetPosition(this));
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonUp(e);

            this.StopDragging(e.GetPosition(this));

            this.ReleaseMouseCapture();
        }

        protected virtual void OnSelectionChanged()
        {
            this.RaiseEvent(new Telerik.Windows.RadRoutedEventArgs(SelectionChangedEvent));
        }

        private static void OnSelectionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = sender as TimeBarIntervalContainerBase;
            // Reentry caused by the copy below is ignored, so SelectionChanged is raised once per
            // outer change.
            if (owner.isSelecting)
            {
                return;
            }
            owner.isSelecting = true;
            var newSelection = owner.Selection;
            owner.SelectionStart = newSelection.Start;
            owner.SelectionEnd = newSelection.End;
            owner.isSelecting = false;
            (sender as TimeBarIntervalContainerBase).OnSelectionChanged();
        }

        private static void OnSelectionEndPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = sender as TimeBarIntervalContainerBase;
            if (!owner.isSelecting)
            {
                // Builds a new range from the current start and the new end; assigning it
                // re-enters OnSelectionPropertyChanged, which raises SelectionChanged. With a
                // selection from A to B, setting SelectionEnd to C gives a selection from A to C.
                owner.Selection = new SelectionRange<System.DateTime>(owner.Selection.Start, owner.SelectionEnd);
            }
        }

        private static void OnSelectionStartPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var owner = sender as TimeBarIntervalContainerBase;
            if (!owner.isSelecting)
            {
                // Mirror of the end case: the new start is paired with the existing end, and
                // Selection's callback raises the event.
                owner.Selection = new SelectionRange<System.DateTime>(owner.SelectionStart, owner.Selection.End);
            }
        }

        private static SelectionRange<System.DateTime> GetHoveredPeriodRange(IEnumerable<TimeBarIntervalControlBase> hoveredChildren)
        {
            // Each hovered child's DataContext must be a PeriodSpan; after sorting by PeriodSpan's
            // own comparison, the first item's start and the last item's end form the range.
            var children = hoveredChildren.Select(child => child.DataContext).Cast<PeriodSpan>().ToList();
            children.Sort();

            var hoveredStart = children.First().StartDate;
            var hoveredEnd = children.Last().EndDate;

            var result = new SelectionRange<System.DateTime>(hoveredStart, hoveredEnd);
            return result;
        }

        private void SetSelection(SelectionRange<System.DateTime> selection)
        {
            // The time bar decides how the selection is applied; this container's Selection
            // property is not set here.
            this.TimeBar.SetSelection(selection);
        }

        private void TimeBarIntervalContainerLoaded(object sender, RoutedEventArgs e)
        {
            this.RegisterTouch();
        }
    }
}
