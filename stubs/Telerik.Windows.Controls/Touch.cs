// Stand-in for the control core's touch input (Telerik.Windows.Input.Touch, Telerik.Windows.Touch.Behaviors):
// WPF touch events of a registered element become taps and swipes of its touchable element, and elements with
// a touch behavior get its taps.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Telerik.Windows.Input.Touch.Arguments;
using Telerik.Windows.Input.Touch.TouchableElements;

namespace Telerik.Windows.Input.Touch.Arguments
{
    public class TapDownArguments
    {
        public TapDownArguments(Point position, int taps)
        {
            this.Position = position;
            this.Taps = taps;
        }

        public Point Position { get; private set; }

        /// <summary>Gets the number of quick taps in a row (2 for a double tap).</summary>
        public int Taps { get; private set; }
    }

    public class TapMoveArguments
    {
        public TapMoveArguments(Point position)
        {
            this.Position = position;
        }

        public Point Position { get; private set; }
    }

    public class TapUpArguments
    {
        public TapUpArguments(Point position)
        {
            this.Position = position;
        }

        public Point Position { get; private set; }
    }

    /// <summary>A swipe step: the offset to scroll by.</summary>
    public class SwipeArguments
    {
        public SwipeArguments(double offset)
        {
            this.Offset = offset;
        }

        public double Offset { get; private set; }
    }

    /// <summary>An inertia step after a swipe: the offset to scroll by.</summary>
    public class InertiaArguments
    {
        public InertiaArguments(double offset)
        {
            this.Offset = offset;
        }

        public double Offset { get; private set; }
    }
}

namespace Telerik.Windows.Input.Touch.TouchableElements
{
    public class SwipeStartedArguments
    {
    }

    public class SwipeFinishedArguments
    {
    }

    /// <summary>An element that takes taps.</summary>
    public interface ITapTouchableElement
    {
        UIElement Owner { get; }

        bool CanTap { get; }

        bool CanTapAndMove { get; }

        string Name { get; }

        void TapDown(TapDownArguments args);

        void TapMove(TapMoveArguments args);

        void TapUp(TapUpArguments args);

        bool IsTouchInside(Point position);
    }

    /// <summary>An element that scrolls by swipes.</summary>
    public interface ISwipeTouchableElement
    {
        bool CanSwipeHorizontally { get; }

        bool CanSwipeVertically { get; }

        void SwipeStarted(SwipeStartedArguments args);

        void HorizontalSwipe(SwipeArguments args);

        void VerticalSwipe(SwipeArguments args);

        void SwipeFinished(SwipeFinishedArguments args);
    }

    /// <summary>An element that keeps scrolling after a swipe.</summary>
    public interface ISwipeWithInertiaTouchableElement : ISwipeTouchableElement
    {
        /// <summary>
        /// Nothing in this stub ever calls HorizontalInertia or VerticalInertia. A swipe ends at
        /// TouchUp with SwipeFinished, and no inertia steps follow. The library's TouchManager, by
        /// contrast, keeps scrolling an element of this kind after the finger lifts.
        /// </summary>
        void HorizontalInertia(InertiaArguments args);

        void VerticalInertia(InertiaArguments args);
    }
}

namespace Telerik.Windows.Input.Touch
{
    /// <summary>Turns the touch events of registered elements into taps and swipes.</summary>
    public static class TouchManager
    {
        public static readonly DependencyProperty IsTouchHitTestVisibleProperty = DependencyProperty.RegisterAttached(
            "IsTouchHitTestVisible", typeof(bool), typeof(TouchManager), new PropertyMetadata(true));

        private static readonly Dictionary<UIElement, object> Elements = new Dictionary<UIElement, object>();

        static TouchManager()
        {
            IsTouchEnabled = true;
        }

        /// <summary>Gets or sets a value indicating whether touch input is handled at all.</summary>
        public static bool IsTouchEnabled { get; set; }

        public static bool GetIsTouchHitTestVisible(DependencyObject element)
        {
            return (bool)element.GetValue(IsTouchHitTestVisibleProperty);
        }

        public static void SetIsTouchHitTestVisible(DependencyObject element, bool value)
        {
            element.SetValue(IsTouchHitTestVisibleProperty, value);
        }

        /// <summary>The touchable element registered for the element, or null.</summary>
        public static object GetTouchableElement(UIElement element)
        {
            object touchable;
            return element != null && Elements.TryGetValue(element, out touchable) ? touchable : null;
        }

        /// <summary>Registers a touchable element: its owner's touch events are handed to it.</summary>
        public static void RegisterTouchableElement(ITapTouchableElement touchableElement)
        {
            var owner = touchableElement.Owner;
            if (owner == null || Elements.ContainsKey(owner))
            {
                return;
            }

            Elements[owner] = touchableElement;
            new Tracker(owner, touchableElement);
        }

        /// <summary>Follows one element's touches: taps, moves and swipes.</summary>
        private sealed class Tracker
        {
            private const int DoubleTapTime = 500;

            private readonly UIElement owner;
            private readonly ITapTouchableElement element;
            private Point start;
            private Point last;
            private bool swiping;
            private int taps;
            private int lastTapTime;

            public Tracker(UIElement owner, ITapTouchableElement element)
            {
                this.owner = owner;
                this.element = element;
                owner.TouchDown += this.OnTouchDown;
                owner.TouchMove += this.OnTouchMove;
                owner.TouchUp += this.OnTouchUp;
            }

            private void OnTouchDown(object sender, TouchEventArgs e)
            {
                if (!IsTouchEnabled || !this.element.CanTap || !IsHitTestVisible(e.OriginalSource as DependencyObject))
                {
                    return;
                }

                this.start = this.last = e.GetTouchPoint(this.owner).Position;
                this.swiping = false;
                this.taps = e.Timestamp - this.lastTapTime <= DoubleTapTime ? this.taps + 1 : 1;
                this.lastTapTime = e.Timestamp;
                this.owner.CaptureTouch(e.TouchDevice);
                this.element.TapDown(new TapDownArguments(this.start, this.taps));
            }

            private void OnTouchMove(object sender, TouchEventArgs e)
            {
                if (!this.owner.AreAnyTouchesCaptured)
                {
                    return;
                }

                var position = e.GetTouchPoint(this.owner).Position;
                var swipe = this.element as ISwipeTouchableElement;
                if (!this.swiping && swipe != null
                    && (Math.Abs(position.X - this.start.X) > SystemParameters.MinimumHorizontalDragDistance || Math.Abs(position.Y - this.start.Y) > SystemParameters.MinimumVerticalDragDistance))
                {
                    this.swiping = true;
                    swipe.SwipeStarted(new SwipeStartedArguments());
                }

                if (this.swiping)
                {
                    if (swipe.CanSwipeHorizontally)
                    {
                        swipe.HorizontalSwipe(new SwipeArguments(this.last.X - position.X));
                    }

                    if (swipe.CanSwipeVertically)
                    {
                        swipe.VerticalSwipe(new SwipeArguments(this.last.Y - position.Y));
                    }
                }
                else if (this.element.CanTapAndMove)
                {
                    this.element.TapMove(new TapMoveArguments(position));
                }

                this.last = position;
            }

            private void OnTouchUp(object sender, TouchEventArgs e)
            {
                if (!this.owner.AreAnyTouchesCaptured)
                {
                    return;
                }

                this.owner.ReleaseTouchCapture(e.TouchDevice);
                var position = e.GetTouchPoint(this.owner).Position;
                if (this.swiping)
                {
                    this.swiping = false;
                    ((ISwipeTouchableElement)this.element).SwipeFinished(new SwipeFinishedArguments());
                }
                else
                {
                    this.element.TapUp(new TapUpArguments(position));
                }
            }

            private static bool IsHitTestVisible(DependencyObject source)
            {
                for (var current = source; current != null; current = System.Windows.Media.VisualTreeHelper.GetParent(current))
                {
                    if (!GetIsTouchHitTestVisible(current))
                    {
                        return false;
                    }

                    if (!(current is System.Windows.Media.Visual))
                    {
                        break;
                    }
                }

                return true;
            }
        }
    }
}

namespace Telerik.Windows.Touch.Behaviors
{
    /// <summary>Tap handling of one element.</summary>
    public abstract class TouchInputBehavior
    {
        /// <summary>Gets the element the behavior is set on.</summary>
        public UIElement Owner { get; internal set; }

        /// <summary>Gets or sets a value indicating whether the tap was handled (so it goes no further).</summary>
        public bool Handled { get; set; }

        public virtual void TapDown(Point position, int tapCount)
        {
        }

        public virtual void TapMove(Point position)
        {
        }

        public virtual void TapUp(Point position)
        {
        }
    }

    /// <summary>The touch behavior of an element.</summary>
    public static class TouchInteraction
    {
        public static readonly DependencyProperty BehaviorProperty = DependencyProperty.RegisterAttached(
            "Behavior", typeof(TouchInputBehavior), typeof(TouchInteraction), new PropertyMetadata(null, OnBehaviorChanged));

        public static TouchInputBehavior GetBehavior(DependencyObject element)
        {
            return (TouchInputBehavior)element.GetValue(BehaviorProperty);
        }

        public static void SetBehavior(DependencyObject element, TouchInputBehavior value)
        {
            element.SetValue(BehaviorProperty, value);
        }

        /// <summary>
        /// Setting a behavior here only sets its Owner. Nothing in this stub passes touches to
        /// TapDown, TapMove or TapUp, so a TouchInputBehavior receives no taps. The library does
        /// send an element's taps to its behavior.
        /// </summary>
        private static void OnBehaviorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var behavior = e.NewValue as TouchInputBehavior;
            if (behavior != null)
            {
                behavior.Owner = d as UIElement;
            }
        }
    }
}
