/*
 * Adapts a grid data control to the touch manager: taps are hit-tested against the grid and routed
 * either to child elements that carry a touch behavior or to the grid's frozen-column splitter,
 * cells, rows and group rows. Swipes and inertia scroll the grid's items scroll viewer. The owner
 * is held only through a weak reference, and the members that use the grid reach it through that
 * reference. A tap down marks group rows as tapped and sets the grid's IsTapInside flag; the
 * matching tap up reads those marks to toggle expansion and clears the flag later on the
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;
using Telerik.Windows.Input.Touch.Arguments;
using Telerik.Windows.Input.Touch.TouchableElements;
using Telerik.Windows.Touch.Behaviors;

namespace Telerik.Windows.Controls.GridView
{
    internal class GridViewTouchableElement : ITapTouchableElement, ISwipeWithInertiaTouchableElement, ISwipeTouchableElement
    {
        /// <summary>
        /// Held weakly, so this element's own reference does not keep the grid alive; Owner reads
        /// back null once the grid has been collected.
        /// </summary>
        private WeakReference ownerRef;

        /// <summary>
        /// Null when the owner is gone or is not a GridViewDataControl; apart from the Can...
        /// properties and the inertia handlers, the members below require it to be non-null.
        /// </summary>
        private GridViewDataControl DataControl
        {
            get
            {
                return this.Owner as GridViewDataControl;
            }
        }

        /// <summary>
        /// Gets or sets the owner.
        /// </summary>
        public UIElement Owner
        {
            get
            {
                return this.ownerRef.Target as UIElement;
            }
            set
            {
                // The first assignment, made by the constructor, creates the weak reference; later
                // assignments retarget it instead of allocating a new one.
                if (this.ownerRef == null)
                {
                    this.ownerRef = new WeakReference(value);
                }
                else
                {
                    this.ownerRef.Target = value;
                }
            }
        }

        public GridViewTouchableElement(GridViewDataControl owner)
        {
            this.Owner = owner;
        }

        /// <summary>
        /// Creates an adapter for the grid and registers it with TouchManager; the new adapter is
        /// not returned to the caller.
        /// </summary>
        public static void RegisterTouch(GridViewDataControl gridView)
        {
            GridViewTouchableElement touchableElement = new GridViewTouchableElement(gridView);
            TouchManager.RegisterTouchableElement(touchableElement);
        }

        /// <summary>
        /// Gets a value indicating whether the element can swipe horizontally.
        /// </summary>
        public bool CanSwipeHorizontally
        {
            get
            {
                // Requires the grid, its items scroll viewer, and horizontal scrolling on that
                // viewer; a missing grid or viewer yields false instead of throwing.
                return this.DataControl != null && this.DataControl.ItemsScrollViewer != null && this.DataControl.ItemsScrollViewer.CanHorizontallyScroll;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the element can swipe vertically.
        /// </summary>
        public bool CanSwipeVertically
        {
            get
            {
                // Same checks as the horizontal case, against vertical scrolling.
                return this.DataControl != null && this.DataControl.ItemsScrollViewer != null && this.DataControl.ItemsScrollViewer.CanVerticallyScroll;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the element can be tapped.
        /// </summary>
        public bool CanTap
        {
            // Taps are accepted unconditionally, and IsTouchInside also returns true for any
            // position, so the only filtering is the hit testing done inside the tap handlers.
            get { return true; }
        }

        public bool CanTapAndMove
        {
            get { return true; } 
        }

        /// <summary>
        /// Performs vertical scroll.
        /// </summary>
        public void ScrollToVerticalOffset(double offset)
        {
            // Offsets are absolute; the swipe and inertia handlers compute them by adding their
            // delta to the viewer's current offset.
            this.DataControl.ItemsScrollViewer.ScrollToVerticalOffset(offset);
        }

        /// <summary>
        /// Performs horizontal scroll.
        /// </summary>
        public void ScrollToHorizontalOffset(double offset)
        {
            this.DataControl.ItemsScrollViewer.ScrollToHorizontalOffset(offset);
        }

        /// <summary>
        /// Gets the total vertical length of the content scrolled in the GridViewDataControl.
        /// </summary>
        public double ExtentHeight
        {
            get
            {
                // Read straight from the items scroll viewer, so the grid and viewer must exist.
                return this.DataControl.ItemsScrollViewer.ExtentHeight;
            }
        }

        /// <summary>
        /// Gets the total horizontal length of the content scrolled in the GridViewDataControl.
        /// </summary>
        public double ExtentWidth
        {
            get
            {
                return this.DataControl.ItemsScrollViewer.ExtentWidth;
            }
        }

        public void TapDown(Point position, int taps)
        {
            ApplicationHelper.GetRootVisual(this.Owner);
            Point point = position;

            // Set before any routing; TapUp clears it only through a queued Background-priority
            // call.
            this.DataControl.IsTapInside = true;

            // Handle the taps for all visual children that have a behavior.
            var behavioralElements = this.DataControl.GetElementsInHostCoordinates<UIElement>(point).Where(x => TouchInteraction.GetBehavior(x) != null);
            // Behavior-carrying elements under the point take priority: if any exist, the
            // splitter, cells, rows and the grid's own OnTapDown are all skipped for this tap.
            if (behavioralElements.Count() > 0)
            {
                this.HandleBehavioralElementsTapDown(behavioralElements, point, taps);
            }
            else
            {
                // Splitter and row handling both run, in that order, before the grid's own
                // tap-down handler.
                this.HandleFrozenColumnSplitterTapDown(point, taps);
                this.HandleRowTapDown(point, taps);
                this.DataControl.OnTapDown();
            }
        }

        public void TapUp(Point position)
        {
            ApplicationHelper.GetRootVisual(this.Owner);
            Point point = position;

            // Queued on the current thread's dispatcher at Background priority, so the flag stays
            // true while the rest of this tap up runs, including HandleRowTapUp and OnTapUp, and
            // until queued work of higher priority has been processed.
            Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
            {
                this.DataControl.IsTapInside = false;
            }), DispatcherPriority.Background);

            // Handle the taps for all visual children that have a behavior.
            var behavioralElements = this.DataControl.GetElementsInHostCoordinates<UIElement>(point).Where(x => TouchInteraction.GetBehavior(x) != null);
            // Same precedence as in TapDown: when behaviors are present, they replace row handling
            // and the grid's OnTapUp.
            if (behavioralElements.Count() > 0)
            {
                this.HandleBehavioralElementsTapUp(behavioralElements, point);
            }
            else
            {
                this.HandleRowTapUp(point);
                this.DataControl.OnTapUp(position);
            }
        }

        public void TapMove(Point position)
        {
            ApplicationHelper.GetRootVisual(this.Owner);
            Point point = position;

            // Handle the taps for all visual children that have a behavior.
            var behavioralElements = this.DataControl.GetElementsInHostCoordinates<UIElement>(point).Where(x => TouchInteraction.GetBehavior(x) != null);
            if (behavioralElements.Count() > 0)
            {
                this.HandleBehavioralElementsTapMove(behavioralElements, point);
            }
            else
            {
                // A move with no behavior element under it goes straight to the grid; cells and
                // rows receive no move calls.
                this.DataControl.OnTapMove(position);
            }
        }

        /// <summary>
        /// Only the first cell hit is used. An enabled cell consumes the tap, and no row or group
        /// row is touched. Otherwise an enabled row item receives it, and group rows and group
        /// headers under the point are marked IsTapped so the matching tap up can toggle them.
        /// </summary>
        private void HandleRowTapDown(Point position, int taps)
        {
            // First search for a row cell.
            var cell = this.DataControl.GetElementsInHostCoordinates<GridViewCellBase>(position).FirstOrDefault();
            // A disabled cell counts as no cell, so the tap falls through to the row search.
            if (cell != null && cell.IsEnabled)
            {
                cell.OnTapDown(position, taps);
            }
            else
            {
                // Then search for a row.
                var rowItem = this.DataControl.GetElementsInHostCoordinates<GridViewRowItem>(position).FirstOrDefault();
                if (rowItem != null && rowItem.IsEnabled)
                {
                    rowItem.OnTapDown(position, taps);
                }

                // Checked independently of the row item, so one point can hit both a row item and
                // a group row, and both are handled.
                var groupRow = this.DataControl.GetElementsInHostCoordinates<GridViewGroupRow>(position).FirstOrDefault();
                if (groupRow != null)
                {
                    groupRow.IsTapped = true;
                }

                var groupHeader = this.DataControl.GetElementsInHostCoordinates<GroupHeaderRow>(position).FirstOrDefault();
                if (groupHeader != null)
                {
                    groupHeader.IsTapped = true;
                }
            }
        }

        /// <summary>
        /// Runs for every tap down without behaviors, whether or not a cell is also under the
        /// point.
        /// </summary>
        private void HandleFrozenColumnSplitterTapDown(Point position, int taps)
        {
            FrozenColumnsSplitter splitter = this.DataControl.GetElementsInHostCoordinates<FrozenColumnsSplitter>(position).FirstOrDefault();
            if (splitter != null)
            {
                splitter.TapDown(position, taps);
            }
        }

        /// <summary>
        /// Behaviors are tried in hit-test order until one sets Handled. That flag is reset to
        /// false before stopping, so the same behavior starts its next tap unhandled. A behavior
        /// that leaves Handled false lets the tap continue to the next element.
        /// </summary>
        private void HandleBehavioralElementsTapDown(IEnumerable<UIElement> behavioralElements, Point position, int taps)
        {
            foreach (UIElement element in behavioralElements)
            {
                TouchInputBehavior behavior = TouchInteraction.GetBehavior(element);
                behavior.TapDown(position, taps);
                if (behavior.Handled)
                {
                    behavior.Handled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors HandleRowTapDown: an enabled cell consumes the tap up; otherwise the row item
        /// gets it, and group rows or headers flip IsExpanded only if an earlier tap down marked
        /// them IsTapped.
        /// </summary>
        private void HandleRowTapUp(Point position)
        {
            // First search for a row cell.
            var cell = this.DataControl.GetElementsInHostCoordinates<GridViewCellBase>(position).FirstOrDefault();
            if (cell != null && cell.IsEnabled)
            {
                cell.OnTapUp(position);
            }
            else
            {
                // Then search for a row.
                var rowItem = this.DataControl.GetElementsInHostCoordinates<GridViewRowItem>(position).FirstOrDefault();
                if (rowItem != null && rowItem.IsEnabled)
                {
                    rowItem.OnTapUp(position);
                }

                var groupRow = this.DataControl.GetElementsInHostCoordinates<GridViewGroupRow>(position).FirstOrDefault();
                if (groupRow != null && groupRow.IsTapped)
                {
                    // Example: a collapsed group row tapped down and then up at the same point
                    // becomes expanded and has its mark cleared; a group row under a tap up that
                    // was never marked keeps its state.
                    groupRow.IsExpanded = !groupRow.IsExpanded;
                    groupRow.IsTapped = false;
                }

                var groupHeader = this.DataControl.GetElementsInHostCoordinates<GroupHeaderRow>(position).FirstOrDefault();
                if (groupHeader != null && groupHeader.IsTapped)
                {
                    groupHeader.IsExpanded = !groupHeader.IsExpanded;
                    groupHeader.IsTapped = false;
                }

            }
        }

        /// <summary>
        /// Same first-handled-wins loop as for tap down, with Handled reset before stopping.
        /// </summary>
        private void HandleBehavioralElementsTapUp(IEnumerable<UIElement> behavioralElements, Point position)
        {
            foreach (UIElement element in behavioralElements)
            {
                TouchInputBehavior behavior = TouchInteraction.GetBehavior(element);
                behavior.TapUp(position);
                if (behavior.Handled)
                {
                    behavior.Handled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Same loop again for moves.
        /// </summary>
        private void HandleBehavioralElementsTapMove(IEnumerable<UIElement> behavioralElements, Point position)
        {
            foreach (UIElement element in behavioralElements)
            {
                TouchInputBehavior behavior = TouchInteraction.GetBehavior(element);
                behavior.TapMove(position);
                if (behavior.Handled)
                {
                    behavior.Handled = false;
                    break;
                }
            }
        }

        /// <summary>
        /// Overload for the touch manager's argument form; it unpacks position and tap count and
        /// delegates to the Point overload.
        /// </summary>
        public void TapDown(TapDownArguments args)
        {
            this.TapDown(args.Position, args.Taps);
        }

        public void TapMove(TapMoveArguments args)
        {
            this.TapMove(args.Position);
        }

        public void TapUp(TapUpArguments args)
        {
            this.TapUp(args.Position);
        }

        /// <summary>
        /// Checks a given position to see whether it is inside the touchable element.
        /// </summary>
        /// <param name="position">The position to be checked.</param>
        /// <returns>Boolean value indicating whether the position is inside the touchable element.</returns>
        public bool IsTouchInside(Point position)
        {
            // Every position counts as inside; hit testing is left to the tap handlers.
            return true;
        }

        public string Name
        {
            // Reports the owning grid's Name, which requires the owner to still be alive and to be
            // a FrameworkElement.
            get { return (this.Owner as FrameworkElement).Name; }
        }

        #region ISwipeWithInertiaTouchableElement Members

        public void HorizontalInertia(InertiaArguments args)
        {
            // Unlike the swipe handlers, inertia checks for the grid and viewer and does nothing
            // when either is missing. Example: a horizontal offset of 200 with args.Offset -40
            // scrolls to 160.
            if (this.DataControl != null && this.DataControl.ItemsScrollViewer != null)
            {
                this.ScrollToHorizontalOffset(this.DataControl.ItemsScrollViewer.HorizontalOffset + args.Offset);
            }
        }

        public void VerticalInertia(InertiaArguments args)
        {
            if (this.DataControl != null && this.DataControl.ItemsScrollViewer != null)
            {
                this.ScrollToVerticalOffset(this.DataControl.ItemsScrollViewer.VerticalOffset + args.Offset);
            }
        }
        #endregion

        #region ISwipeTouchableElement Members

        public void HorizontalSwipe(SwipeArguments args)
        {
            // Adds the swipe delta to the current offset; for example, an offset of 120 with
            // args.Offset 30 scrolls to 150.
            this.ScrollToHorizontalOffset(this.DataControl.ItemsScrollViewer.HorizontalOffset + args.Offset);
        }

        /// <summary>
        /// Nothing is prepared or released around a swipe; each swipe step scrolls immediately.
        /// </summary>
        public void SwipeFinished(SwipeFinishedArguments args)
        {
        }

        public void SwipeStarted(SwipeStartedArguments args)
        {
        }

        /// <summary>
        /// Vertical counterpart, using the same delta arithmetic against VerticalOffset.
        /// </summary>
        public void VerticalSwipe(SwipeArguments args)
        {
            this.ScrollToVerticalOffset(this.DataControl.ItemsScrollViewer.VerticalOffset + args.Offset);
        }

        #endregion
    }
}
