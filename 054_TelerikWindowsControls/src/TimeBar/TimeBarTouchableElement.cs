/*
 * Touch handler for a time bar interval container that turns tap down, move and up into the
 * presenter's StartDragging, DoDragging and StopDragging calls. It turns on tapping, which the
 * base class leaves off. It remembers the last touch point between calls because TapUp ends the
 * drag at that point. It refuses touches while the RadTimeBar selection thumb is dragging.
 */
using System;
using System.Windows;
using Telerik.Windows.Input.Touch.Arguments;

namespace Telerik.Windows.Controls.TimeBar
{
    internal class TimeBarTouchableElement : TimeBarBaseTouchableElement
    {
        /// <summary>
        /// The container is passed to the base through a WeakReference, and Presenter reads it back
        /// by casting Owner.
        /// </summary>
        public TimeBarTouchableElement(TimeIntervalContainerBase timebar)
            : base(new WeakReference(timebar))
        {
        }

        public TimeBarIntervalContainerBase Presenter
        {
            get { return (TimeBarIntervalContainerBase)this.Owner; }
        }

        public override TimeBarBase TimeBarBase
        {
            get
            {
                if (this.Presenter == null)
                {
                    return null;
                }

                return this.Presenter.TimeBarBase;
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

        public override void TapDown(TapDownArguments args)
        {
            if (this.Presenter == null)
            {
                return;
            }

            this.Presenter.StartDragging(args.Position);
            this.lastTapPosition = args.Position;
        }

        public override void TapMove(TapMoveArguments args)
        {
            if (this.Presenter == null)
            {
                return;
            }

            this.Presenter.DoDragging(args.Position);
            this.lastTapPosition = args.Position;
        }

        public override void TapUp(TapUpArguments args)
        {
            if (this.Presenter == null)
            {
                return;
            }

            // Ends the drag at the position saved by the last TapDown or TapMove, not at the
            // position in the up arguments.
            this.Presenter.StopDragging(this.lastTapPosition);
        }

        public override bool IsTouchInside(Point position)
        {
            return base.IsTouchInside(position) && !(this.TimeBarBase as RadTimeBar).SelectionThumb.IsDragging;
        }

        private Point lastTapPosition;
    }
}
