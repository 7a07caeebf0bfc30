/*
 * Base touch handler for time bar controls that maps pinch gestures to zooming, and horizontal
 * swipes or inertia to scrolling, by rewriting the slider's Selection, whose values are DateTime
 * ticks. Subclasses supply TimeBarBase. Slider, PixelsPerTick, ScaleFactor and HorizontalOffset
 * are read from it on each call, so a missing time bar yields null or zero values and the gesture
 * helpers return early. Pinch and swipe both end in SetVisibleRange, which coerces the new period
 * against the full period before writing it.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Telerik.Windows.Controls.TimeBar;
using Telerik.Windows.Input.Touch;
using Telerik.Windows.Input.Touch.Arguments;
using Telerik.Windows.Input.Touch.TouchableElements;

namespace Telerik.Windows.Controls
{
    internal abstract class TimeBarBaseTouchableElement : 
        TapTouchableElementBase, ISwipeWithInertiaTouchableElement, 
        ISwipeTouchableElement, IPinchTouchableElement, ITouchableElement, IStackCollectionElement
    {
        public TimeBarBaseTouchableElement(WeakReference owner)
            : base(owner)
        {
        }

        public override bool CanTap
        {
            get
            {
                return false;
            }
        }

        public override bool CanTapAndMove
        {
            get
            {
                return false;
            }
        }

        public RadSlider Slider
        {
            get
            {
                var timeBar = this.TimeBarBase;
                return timeBar == null ? null : timeBar.Slider;
            }
        }

        public double PixelsPerTick
        {
            get
            {
                var timeBar = this.TimeBarBase;
                return timeBar == null ? 0 : timeBar.ViewManager.PixelsPerTick;
            }
        }

        public abstract TimeBarBase TimeBarBase { get; }

        /// <summary>
        /// Pinching needs ScrollAndZoom mode; swiping below accepts any mode but None.
        /// </summary>
        public virtual bool CanPinch
        {
            get
            {
                var timeBar = this.TimeBarBase;
                return timeBar != null && timeBar.ScrollMode == ScrollMode.ScrollAndZoom;
            }
        }

        public virtual bool CanSwipeHorizontally
        {
            get
            {
                var timeBar = this.TimeBarBase;
                return timeBar != null && timeBar.ScrollMode != ScrollMode.None;
            }
        }

        public virtual bool CanSwipeVertically
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Ratio of the slider's full range to its selected range. With Minimum 0, Maximum 1000 and
        /// SelectionRange 250, the width factor is 4; a zero SelectionRange gives infinity through
        /// double division.
        /// </summary>
        public virtual Size ScaleFactor
        {
            get
            {
                var scale = 1.0;
                var slider = this.Slider;
                if (slider != null)
                {
                    scale = (slider.Maximum - slider.Minimum) / slider.SelectionRange;
                }

                return new Size(scale, 1.0);
            }
        }

        /// <summary>
        /// Pixel distance from PeriodStart to VisiblePeriodStart; for example, 500 ticks at 0.2
        /// pixels per tick gives 100.
        /// </summary>
        public virtual double HorizontalOffset
        {
            get
            {
                var result = 0.0;
                var timeBar = this.TimeBarBase;
                if (timeBar != null)
                {
                    result = (timeBar.VisiblePeriodStart - timeBar.PeriodStart).Ticks * this.PixelsPerTick;
                }

                return result;
            }
        }

        /// <summary>
        /// The tap handlers do nothing because CanTap and CanTapAndMove are false here; subclasses
        /// that enable tapping override both.
        /// </summary>
        public override void TapDown(TapDownArguments args)
        {
        }

        public override void TapMove(TapMoveArguments args)
        {
        }

        public override void TapUp(TapUpArguments args)
        {
        }

        /// <summary>
        /// Captured in PinchStarted so that each Pinch event applies args.Factor to the scale at
        /// the gesture's start, not to the scale left by the previous event.
        /// </summary>
        private Size initialScaleFactor;

        public virtual void PinchStarted(PinchStardedArguments args)
        {
            this.initialScaleFactor = this.ScaleFactor;
        }

        public virtual void Pinch(PinchArguments args)
        {
            this.Scale(this.initialScaleFactor.Width * args.Factor);
        }

        public virtual void PinchFinished(PinchFinishedArguments args)
        {
        }

        public virtual void SwipeStarted(SwipeStartedArguments args)
        {
        }

        public virtual void HorizontalSwipe(SwipeArguments args)
        {
            // args.Offset is added to the current offset to give an absolute pixel offset from
            // PeriodStart, which the private HorizontalSwipe turns back into ticks.
            this.HorizontalSwipe(this.HorizontalOffset + args.Offset);
        }

        public virtual void VerticalSwipe(SwipeArguments args)
        {
        }

        public virtual void HorizontalInertia(InertiaArguments args)
        {
            this.HorizontalSwipe(this.HorizontalOffset + args.Offset);
        }

        public virtual void VerticalInertia(InertiaArguments args)
        {
        }

        public virtual void SwipeFinished(SwipeFinishedArguments args)
        {
        }

        /// <summary>
        /// Rejects every touch while any Thumb inside the slider is dragging, and all touches when
        /// there is no slider.
        /// </summary>
        public override bool IsTouchInside(Point position)
        {
            var timeBar = this.Slider;
            if (timeBar != null)
            {
                bool isThumbDragging = timeBar.GetChildren<Thumb>().Where(thumb => thumb.IsDragging).Any();
                return !isThumbDragging;
            }

            return false;
        }

        private void Scale(double scaleFactor)
        {
            var slider = this.Slider;
            var timeBar = this.TimeBarBase;
            if (timeBar == null || slider == null)
            {
                return;
            }

            // Scales the slider's full range, not the current selection. With Minimum 0, Maximum
            // 1000 and factor 4, newRange is 250 and differenceInRanges is -375, so the bounds
            // become 375 and 625, a span of 250 ticks.
            var range = slider.Maximum - slider.Minimum;
            var newRange = range / scaleFactor;
            var differenceInRanges = (newRange - range) / 2;

            var newLeftBound = new DateTime((long)(slider.Minimum - differenceInRanges));
            var newRightBound = new DateTime((long)(slider.Maximum + differenceInRanges));
            var desirableTimespan = newRightBound - newLeftBound;

            // The span is raised to ActualMinZoomRange or cut to MaxZoomRange; the upper cap
            // applies only when MaxZoomRange is positive.
            if (desirableTimespan < timeBar.ActualMinZoomRange)
            {
                desirableTimespan = timeBar.ActualMinZoomRange;
            }
            else if (timeBar.MaxZoomRange > TimeSpan.Zero && desirableTimespan > timeBar.MaxZoomRange)
            {
                desirableTimespan = timeBar.MaxZoomRange;
            }

            // No update when the clamped span already equals the current selection length, so a
            // pinch held at a zoom limit leaves the selection untouched.
            if (desirableTimespan.Ticks == slider.SelectionRange)
            {
                return;
            }

            // Only the span computed above is kept. The new period is centred on the middle of the
            // current selection, with half the span on each side.
            var centerDate = new DateTime((long)(slider.SelectionStart + (slider.SelectionRange / 2)));
            var visiblePeriodStart = centerDate.Subtract(TimeSpan.FromTicks(desirableTimespan.Ticks / 2));
            var visiblePeriodEnd = centerDate.Add(TimeSpan.FromTicks(desirableTimespan.Ticks / 2));
            this.SetVisibleRange(visiblePeriodStart, visiblePeriodEnd);
        }

        private void HorizontalSwipe(double offset)
        {
            var slider = this.Slider;
            if (slider == null)
            {
                return;
            }

            // Pixels become ticks counted from the slider Minimum. An offset of 100 at 0.2 pixels
            // per tick puts the new start 500 ticks after Minimum, and the selection length is
            // kept.
            var desiredTimeOffset = offset / this.PixelsPerTick;

            var newLeftBound = new DateTime((long)(slider.Minimum + desiredTimeOffset));
            var newRightBound = newLeftBound + TimeSpan.FromTicks((long)slider.SelectionRange);
            this.SetVisibleRange(newLeftBound, newRightBound);
        }

        private void SetVisibleRange(DateTime visiblePeriodStart, DateTime visiblePeriodEnd)
        {
            var slider = this.Slider;
            var timeBar = this.TimeBarBase;
            if (timeBar == null || slider == null)
            {
                return;
            }

            var newVisiblePeriod = new SelectionRange<DateTime>(visiblePeriodStart, visiblePeriodEnd);
            // Coerced against the time bar's PeriodStart and PeriodEnd, then written back as tick
            // doubles, the units the slider range uses.
            newVisiblePeriod = newVisiblePeriod.CoerceToBoundsPreservingRange(timeBar.PeriodStart, timeBar.PeriodEnd);
            slider.Selection = new SelectionRange<double>(newVisiblePeriod.Start.Ticks, newVisiblePeriod.End.Ticks);
        }
    }
}
