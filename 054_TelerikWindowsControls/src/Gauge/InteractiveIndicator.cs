/*
 * InteractiveIndicator adds animated value transitions, drag notifications and mouse-driven
 * dragging on top of GraphicIndicator. When the internal value changes and IsAnimated is on,
 * OnValueChanged starts a DoubleAnimation on InternalValueProperty from the old value to the new
 * one. While that animation runs, each intermediate change only refreshes the indicator, and
 * ValueChanged is raised once when it completes. SetValue stops a running animation before
 * applying a new value, so transitions never stack. The shared state that ties these methods
 * together is InternalAnimationStarted, indicatorAnimation and ignoreOnValueChanged.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents a base class for indicators with animations.
    /// </summary>
    public class InteractiveIndicator : GraphicIndicator
    {
        /// <summary>
        /// Visual state names used by the drag start and finish methods; the switch has a visible
        /// effect only if the control template defines these states.
        /// </summary>
        private const string NormalState = "Normal";
        private const string PressedState = "Pressed";

        /// <summary>
        /// Each animation created in OnValueChanged takes this duration, which defaults to 0.3
        /// seconds.
        /// </summary>
        public static readonly DependencyProperty DurationProperty = DependencyProperty.Register("Duration", typeof(Duration), typeof(InteractiveIndicator), new PropertyMetadata(new Duration(TimeSpan.FromSeconds(0.3))));
        /// <summary>
        /// Off by default, so value changes are applied and reported at once unless animation is
        /// enabled.
        /// </summary>
        public static readonly DependencyProperty IsAnimatedProperty = DependencyProperty.Register("IsAnimated", typeof(bool), typeof(InteractiveIndicator), new PropertyMetadata(false));
        /// <summary>
        /// The animation most recently started; SetValue and the Completed handler read its From
        /// and To values.
        /// </summary>
        private DoubleAnimation indicatorAnimation;
        /// <summary>
        /// Raised only while SetValue stops an animation, so OnValueChanged ignores the value it
        /// writes back and starts no new animation.
        /// </summary>
        private bool ignoreOnValueChanged;
        private EventHandler dragIndicatorStarted;
        private EventHandler dragIndicatorFinished;
        /// <summary>
        /// Occurs when dragging the indicator starts.
        /// </summary>
        public event EventHandler DragIndicatorStarted
        {
            add
            {
                this.dragIndicatorStarted += value;
            }
            remove
            {
                this.dragIndicatorStarted -= value;
            }
        }

        /// <summary>
        /// Occurs when dragging the indicator finished.
        /// </summary>
        public event EventHandler DragIndicatorFinished
        {
            add
            {
                this.dragIndicatorFinished += value;
            }
            remove
            {
                this.dragIndicatorFinished -= value;
            }
        }

        /// <summary>
        /// Gets or sets the duration of the indicator animation.
        /// </summary>
        /// <value>The duration.</value>
        public Duration Duration
        {
            get { return (Duration)this.GetValue(DurationProperty); }
            set { base.SetValue(DurationProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether indicator animation is enabled.
        /// </summary>
        /// <value><c>true</c> if this instance is animated; otherwise, <c>false</c>.</value>
        public bool IsAnimated
        {
            get { return (bool)this.GetValue(IsAnimatedProperty); }
            set { base.SetValue(IsAnimatedProperty, value); }
        }

        /// <summary>
        /// One storyboard is reused; its children are cleared before each new animation is added.
        /// </summary>
        private Storyboard internalStoryboard = new Storyboard();

        public InteractiveIndicator()
        {
            // Loaded can fire more than once, so the handler removes the mouse subscription before
            // adding it to avoid duplicate handlers.
            this.Loaded += InteractiveIndicator_Loaded;
        }

        static InteractiveIndicator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(InteractiveIndicator), new FrameworkPropertyMetadata(typeof(InteractiveIndicator)));
        }

        internal void OnDragIndicatorStarted()
        {
            VisualStateManager.GoToState(this, PressedState, true);

            if (this.dragIndicatorStarted != null)
            {
                this.dragIndicatorStarted(this, new EventArgs());
            }
        }
        internal void OnDragIndicatorFinished()
        {
            VisualStateManager.GoToState(this, NormalState, true);

            if (this.dragIndicatorFinished != null)
            {
                this.dragIndicatorFinished(this, new EventArgs());
            }
        }

        /// <summary>
        /// Example: an animation from 10 to 50 is stopped at 30. Removing the animation would drop
        /// the property back to its base value, so the current 30 is assigned first under
        /// ignoreOnValueChanged. ValueChanged then reports 10 to 30 if requested, and the new value
        /// is applied.
        /// </summary>
        internal void SetValue(double value, bool raiseEvent)
        {
            DoubleAnimation animation = this.indicatorAnimation;
            if (this.InternalAnimationStarted && animation != null)
            {
                this.ignoreOnValueChanged = true;
                this.InternalAnimationStarted = false;
                double oldValue = (double)this.GetValue(InternalValueProperty);
                this.BeginAnimation(InternalValueProperty, null);
                this.Value = oldValue;
                this.ignoreOnValueChanged = false;

                if (raiseEvent)
                {
                    this.RaiseValueChagedEvent(animation.From.Value, oldValue);
                }
            }

            this.Value = value;
        }

        /// <summary>
        /// A NaN old value, such as before the first assignment, is replaced by the scale's Min.
        /// With Min 0, a first value of 40 therefore animates from 0 to 40. No animation starts
        /// while the owning scale is dragging this indicator, so dragging follows the pointer
        /// directly.
        /// </summary>
        protected override void OnValueChanged(double oldValue, double newValue)
        {
            base.OnValueChanged(oldValue, newValue);

            if (!this.ignoreOnValueChanged)
            {               
                double from = oldValue;

                var scale = ScaleObject.GetOwner(this) as GraphicScale;
                bool isIndicatorMoved = scale == null || scale.MovedIndicator != this;
                if (double.IsNaN(from))
                {
                    from = scale != null ? scale.Min : from;
                }

                if (isIndicatorMoved && this.IsAnimated && !this.InternalAnimationStarted && !double.IsNaN(from) && !double.IsNaN(newValue))
                {
                    // This is set before the storyboard begins, so change notifications from
                    // animation ticks take the last branch and only refresh the indicator.
                    this.InternalAnimationStarted = true;

                    this.indicatorAnimation = new DoubleAnimation();
                    this.indicatorAnimation.From = from;
                    this.indicatorAnimation.To = newValue;
                    this.indicatorAnimation.Duration = this.Duration;
                    // With Stop, the animated value is released on completion and the property
                    // returns to its base value, which already holds newValue.
                    this.indicatorAnimation.FillBehavior = FillBehavior.Stop;
                    this.indicatorAnimation.Completed += this.IndicatorAnimation_Completed;

                    this.internalStoryboard.Children.Clear();
                    this.internalStoryboard.Children.Add(this.indicatorAnimation);
                    Storyboard.SetTarget(this.indicatorAnimation, this);
                    Storyboard.SetTargetProperty(this.indicatorAnimation, new PropertyPath(InternalValueProperty));
                    // Compose adds this animation to the property without replacing the animations
                    // already on it.
                    this.internalStoryboard.Begin(this, HandoffBehavior.Compose);
                }
                else if (!this.InternalAnimationStarted)
                {
                    this.RaiseValueChagedEvent(oldValue, newValue);
                    this.RefreshIndicator();
                }
                else if (this.InternalAnimationStarted)
                {
                    this.RefreshIndicator();
                }
            }
        }

        /// <summary>
        /// The event is raised only when the finished clock's From and To match the current
        /// animation, so an older animation finishing late does not report a stale change.
        /// </summary>
        private void IndicatorAnimation_Completed(object sender, EventArgs e)
        {
            if (this.InternalAnimationStarted)
            {
                this.InternalAnimationStarted = false;
                this.BeginAnimation(InternalValueProperty, null);
                this.RefreshIndicator();

                AnimationClock clock = sender as AnimationClock;
                if (clock != null)
                {
                    DoubleAnimation animation = clock.Timeline as DoubleAnimation;
                    if (animation != null)
                    {
                        if (animation.From == indicatorAnimation.From && animation.To == indicatorAnimation.To)
                        {
                            this.RaiseValueChagedEvent(this.indicatorAnimation.From.Value, this.indicatorAnimation.To.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Bar indicators also make their group re-measure, since a value change can alter the
        /// group's layout.
        /// </summary>
        private void RefreshIndicator()
        {
            ScaleObject.OnValueChanged(this);

            if (this is BarIndicator && Group != null)
            {
                Group.InvalidateMeasure();
            }
        }

        private void InteractiveIndicator_Loaded(object sender, RoutedEventArgs e)
        {
            this.MouseLeftButtonDown -= this.OnMouseLeftButtonDown;
            this.MouseLeftButtonDown += this.OnMouseLeftButtonDown;
        }

        /// <summary>
        /// The press starts a drag only when the owner is an interactive GraphicScale; other owners
        /// ignore it.
        /// </summary>
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ScaleBase scale = ScaleObject.GetOwner(this);
            if (scale != null)
            {
                GraphicScale graphicScale = scale as GraphicScale;
                if (graphicScale != null && graphicScale.IsInteractive)
                {
                    graphicScale.InitDraggingIndicator(this, e);
                }
            }
        }
        /// <summary>
        /// Bubbles a ValueChanged routed event from this indicator with the given old and new
        /// values.
        /// </summary>
        private void RaiseValueChagedEvent(double oldValue, double newValue)
        {
            var newArg = new RoutedPropertyChangedEventArgs<double>(oldValue, newValue, ValueChangedEvent);
            this.RaiseEvent(newArg);
        }
    }
}
