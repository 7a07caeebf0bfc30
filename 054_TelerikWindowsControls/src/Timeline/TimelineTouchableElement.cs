/*
 * Turns touch gestures on a timeline item container into actions on the timeline. Tap down, move
 * and up are passed to the container. Vertical swipes and inertia move the selection of the
 * vertical scrollbar found on the container's items panel. The container is held through a
 * WeakReference given to the base and read back through Owner, so the tap handlers and panel
 * lookups guard against a null Presenter. Scrolling converts between pixels and slider units using
 * the panel's ActualHeight.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Input.Touch;
using Telerik.Windows.Input.Touch.Arguments;

namespace Telerik.Windows.Controls.Timeline
{
    internal class TimelineTouchableElement : TimeBarBaseTouchableElement
    {
        public TimelineTouchableElement(TimelineItemContainer timelineItemContainer)
            : base(new WeakReference(timelineItemContainer))
        {
        }

        public TimelineItemContainer Presenter
        {
            get
            {
                return (TimelineItemContainer)this.Owner;
            }
        }

        public override TimeBarBase TimeBarBase
        {
            get
            {
                return this.Presenter == null ? null : this.Presenter.Timeline;
            }
        }

        public override bool CanTap
        {
            get
            {
                return true;
            }
        }

        public override bool CanTapAndMove
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Vertical swiping is offered only when the owner resolves to a RadTimeline whose
        /// VerticalScrollBarVisibility is Auto or Visible. Disabled, Hidden or any other time bar
        /// turn it off.
        /// </summary>
        public override bool CanSwipeVertically
        {
            get
            {
                var timeline = this.TimeBarBase as RadTimeline;
                if (timeline == null)
                {
                    return false;
                }

                ScrollBarVisibility scrollBarVisibility = timeline.VerticalScrollBarVisibility;
                return scrollBarVisibility == ScrollBarVisibility.Auto ||
                       scrollBarVisibility == ScrollBarVisibility.Visible;
            }
        }

        /// <summary>
        /// Pixel offset of the visible area is the panel height times the selection start, for
        /// example 1000 * 0.2 = 200. It is 0 when no scrollbar can be found.
        /// </summary>
        public virtual double VerticalOffset
        {
            get
            {
                if (this.VerticalSlider == null)
                {
                    return 0d;
                }

                return this.ExtentHeight * this.VerticalSlider.Selection.Start;
            }
        }

        public virtual double ExtentHeight
        {
            get
            {
                if (this.TimelineItemGroupsPanel == null)
                {
                    return 0d;
                }

                return this.TimelineItemGroupsPanel.ActualHeight;
            }
        }

        private TimelineItemGroupsPanel TimelineItemGroupsPanel
        {
            get
            {
                return this.Presenter == null
                           ? null
                           : this.Presenter.GetItemsPanel() as TimelineItemGroupsPanel;
            }
        }

        private TimelineScrollBar VerticalSlider
        {
            get
            {
                return this.TimelineItemGroupsPanel == null ? null : this.TimelineItemGroupsPanel.VerticalScrollBar;
            }
        }
      
        /// <summary>
        /// Swipe and inertia both add the gesture's offset to the current pixel offset and pass the
        /// absolute target to the private overload.
        /// </summary>
        public override void VerticalSwipe(SwipeArguments args)
        {
            this.VerticalSwipe(this.VerticalOffset + args.Offset);
        }

        public override void VerticalInertia(InertiaArguments args)
        {
            this.VerticalSwipe(this.VerticalOffset + args.Offset);
        }

        private Point lastTapPosition;

        public override void TapDown(TapDownArguments args)
        {
            if (this.Presenter == null)
            {
                return;
            }
            
            this.Presenter.OnTapDown(args.Position);
            this.lastTapPosition = args.Position;
        }

        public override void TapMove(TapMoveArguments args)
        {
            if (this.Presenter == null)
            {
                return;
            }
            
            this.Presenter.OnTapMove(args.Position);
            this.lastTapPosition = args.Position;
        }

        public override void TapUp(TapUpArguments args)
        {
            if (this.Presenter == null)
            {
                return;
            }
            
            // Uses the last position seen by TapDown or TapMove; no position is read from the up
            // arguments.
            this.Presenter.OnTapUp(this.lastTapPosition);
        }

        public override bool IsTouchInside(Point position)
        {
            // A touch over any RadToggleButton inside the container does not count as inside this
            // element, even when it falls within the element's bounds.
            return base.IsTouchInside(position) && !this.Presenter.GetElementsInHostCoordinates<RadToggleButton>(position).Any();
        }

        private void VerticalSwipe(double offset)
        {
            if (this.VerticalSlider == null)
            {
                return;
            }

            TimelineScrollBar verticalSlider = this.VerticalSlider;
            // Converts the pixel target back to slider units and clamps it, so the selection keeps
            // its SelectionRange width inside Minimum to Maximum. Example: height 1000, range 0 to
            // 1, width 0.3, target 850 px gives start 0.85, end min(1.15, 1) = 1, then start is
            // recomputed as 0.7, so the selection becomes 0.7 to 1.
            double start = Math.Max(offset / this.ExtentHeight, verticalSlider.Minimum);
            double end = Math.Min(start + verticalSlider.SelectionRange, verticalSlider.Maximum);
            start = Math.Max(end - verticalSlider.SelectionRange, verticalSlider.Minimum);
            verticalSlider.Selection = new SelectionRange<double>(start, end);
        }
    }
}
