// Stand-in for the control core pieces the data visualization controls use (Telerik.Windows.Controls): the range
// slider with its selection and drag events, the selection range value, the tooltip and its attached service, child,
// parent and style key helpers, the date type converter, the toolbox category names, the touch pinch and tap element
// bases, filling rectangles on a writeable bitmap, and named storyboard animations. Plain WPF underneath.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Telerik.Windows.Controls
{
    /// <summary>Finds elements below an element.</summary>
    public static class FindChildExtensions
    {
        /// <summary>The first visual descendant of the type (breadth first), or null.</summary>
        public static T GetFirstDescendantOfType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.FindChildByType<T>();
        }

        /// <summary>All visual descendants of the type, breadth first.</summary>
        public static IEnumerable<T> FindChildrenByType<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ChildrenOfType<T>();
        }

        /// <summary>The size with both sides rounded to whole pixels.</summary>
        public static Size Round(this Size size)
        {
            return new Size(Math.Round(size.Width), Math.Round(size.Height));
        }

        /// <summary>All visual descendants of the type, breadth first.</summary>
        public static IEnumerable<T> GetChildren<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ChildrenOfType<T>();
        }

        /// <summary>The nearest ancestor of the type, or null.</summary>
        public static T GetParent<T>(this DependencyObject element) where T : DependencyObject
        {
            return element.ParentOfType<T>();
        }

        /// <summary>True when the property has a local value on the element.</summary>
        public static bool IsLocalValueSet(this DependencyObject element, DependencyProperty property)
        {
            return element.ReadLocalValue(property) != DependencyProperty.UnsetValue;
        }

        /// <summary>Sets the style key of the control for its current theme.</summary>
        public static void SetDefaultStyleKey(this Control control, Type type)
        {
            StyleManager.SetDefaultStyleKey(control, type);
        }
    }

    /// <summary>The toolbox categories of the controls.</summary>
    public static class ControlCategory
    {
        public const string Visualization = "Data Visualization";
    }

    /// <summary>A range from Start to End.</summary>
    public struct SelectionRange<T> : IEquatable<SelectionRange<T>>
    {
        public SelectionRange(T start, T end) : this()
        {
            this.Start = start;
            this.End = end;
        }

        public T Start { get; set; }

        public T End { get; set; }

        public static bool operator ==(SelectionRange<T> left, SelectionRange<T> right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SelectionRange<T> left, SelectionRange<T> right)
        {
            return !left.Equals(right);
        }

        public bool Equals(SelectionRange<T> other)
        {
            return object.Equals(this.Start, other.Start) && object.Equals(this.End, other.End);
        }

        public override bool Equals(object obj)
        {
            return obj is SelectionRange<T> && this.Equals((SelectionRange<T>)obj);
        }

        public override int GetHashCode()
        {
            return (this.Start == null ? 0 : this.Start.GetHashCode()) ^ (this.End == null ? 0 : this.End.GetHashCode());
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0} - {1}", this.Start, this.End);
        }
    }

    /// <summary>A control that selects a range of values.</summary>
    public interface IRangeSelector<T>
    {
        event RadRoutedEventHandler SelectionChanged;

        T SelectionStart { get; set; }

        T SelectionEnd { get; set; }

        SelectionRange<T> Selection { get; set; }
    }

    /// <summary>A slider whose thumbs select a range between Minimum and Maximum.</summary>
    public class RadSlider : RangeBase
    {
        public static readonly DependencyProperty SelectionProperty = DependencyProperty.Register(
            "Selection", typeof(SelectionRange<double>), typeof(RadSlider), new PropertyMetadata(new SelectionRange<double>(0, 0), OnSelectionPropertyChanged, CoerceSelection));

        public static readonly DependencyProperty MinimumRangeSpanProperty = DependencyProperty.Register(
            "MinimumRangeSpan", typeof(double), typeof(RadSlider), new PropertyMetadata(0d, OnRangeSpanChanged));

        public static readonly DependencyProperty MaximumRangeSpanProperty = DependencyProperty.Register(
            "MaximumRangeSpan", typeof(double), typeof(RadSlider), new PropertyMetadata(double.PositiveInfinity, OnRangeSpanChanged));

        public static readonly RoutedEvent SelectionChangedEvent = EventManager.RegisterRoutedEvent(
            "SelectionChanged", RoutingStrategy.Bubble, typeof(RadRoutedEventHandler), typeof(RadSlider));

        public event RadRoutedEventHandler SelectionChanged
        {
            add { this.AddHandler(SelectionChangedEvent, value); }
            remove { this.RemoveHandler(SelectionChangedEvent, value); }
        }

        static RadSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadSlider), new FrameworkPropertyMetadata(typeof(RadSlider)));
        }

        private bool hasSelection;

        public RadSlider()
        {
            this.AddHandler(Thumb.DragStartedEvent, new DragStartedEventHandler((s, e) => this.Raise(this.DragStarted, new RadDragStartedEventArgs())));
            this.AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(this.OnThumbDragDelta));
            this.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler((s, e) => this.Raise(this.DragCompleted, new RadDragCompletedEventArgs())));
        }

        /// <summary>Occurs when a thumb of the slider starts to be dragged.</summary>
        public event EventHandler<RadDragStartedEventArgs> DragStarted;

        /// <summary>Occurs when a thumb of the slider is released.</summary>
        public event EventHandler<RadDragCompletedEventArgs> DragCompleted;

        public SelectionRange<double> Selection
        {
            get { return (SelectionRange<double>)this.GetValue(SelectionProperty); }
            set { this.SetValue(SelectionProperty, value); }
        }

        public double SelectionStart
        {
            get { return this.Selection.Start; }
            set { this.Selection = new SelectionRange<double>(value, Math.Max(value, this.SelectionEnd)); }
        }

        public double SelectionEnd
        {
            get { return this.Selection.End; }
            set { this.Selection = new SelectionRange<double>(Math.Min(this.SelectionStart, value), value); }
        }

        /// <summary>Gets the length of the selection.</summary>
        public double SelectionRange
        {
            get { return this.SelectionEnd - this.SelectionStart; }
        }

        public double MinimumRangeSpan
        {
            get { return (double)this.GetValue(MinimumRangeSpanProperty); }
            set { this.SetValue(MinimumRangeSpanProperty, value); }
        }

        public double MaximumRangeSpan
        {
            get { return (double)this.GetValue(MaximumRangeSpanProperty); }
            set { this.SetValue(MaximumRangeSpanProperty, value); }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.ShowThumbs();
        }

        protected virtual void OnSelectionChanged()
        {
            this.RaiseEvent(new RadRoutedEventArgs(SelectionChangedEvent, this));
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            this.CoerceValue(SelectionProperty);
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            this.CoerceValue(SelectionProperty);
        }

        private static void OnSelectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((RadSlider)d).ShowThumbs();
            ((RadSlider)d).OnSelectionChanged();
        }

        /// <summary>The template shows the selection thumbs once a selection has been given (the time bar's), else the value thumb (the map's zoom slider).</summary>
        private void ShowThumbs()
        {
            this.hasSelection |= this.SelectionEnd > this.SelectionStart;
            UIElement valueTrack = this.GetTemplateChild("PART_Track") as UIElement;
            UIElement selectionTracks = this.GetTemplateChild("PART_SelectionTracks") as UIElement;
            if (valueTrack != null && selectionTracks != null)
            {
                valueTrack.Visibility = this.hasSelection ? Visibility.Collapsed : Visibility.Visible;
                selectionTracks.Visibility = this.hasSelection ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>A dragged thumb of the template moves what it shows: the value, or one end of the selection.</summary>
        private void OnThumbDragDelta(object sender, DragDeltaEventArgs e)
        {
            Thumb thumb = e.OriginalSource as Thumb;
            Track track = thumb == null ? null : VisualTreeHelper.GetParent(thumb) as Track;
            if (track == null)
            {
                return;
            }

            double change = track.ValueFromDistance(e.HorizontalChange, e.VerticalChange);
            if (double.IsNaN(change) || double.IsInfinity(change))
            {
                return;
            }

            switch (thumb.Name)
            {
                case "PART_Thumb":
                    this.Value += change;
                    break;
                case "PART_SelectionStartThumb":
                    this.SelectionStart = Math.Min(this.SelectionStart + change, this.SelectionEnd);
                    break;
                case "PART_SelectionEndThumb":
                    this.SelectionEnd = Math.Max(this.SelectionEnd + change, this.SelectionStart);
                    break;
            }
        }

        private void Raise<TArgs>(EventHandler<TArgs> handler, TArgs args)
        {
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private static void OnRangeSpanChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(SelectionProperty);
        }

        /// <summary>Keeps the selection inside Minimum..Maximum and its length between the range spans.</summary>
        private static object CoerceSelection(DependencyObject d, object value)
        {
            RadSlider slider = (RadSlider)d;
            SelectionRange<double> range = (SelectionRange<double>)value;
            double start = Math.Max(slider.Minimum, Math.Min(range.Start, slider.Maximum));
            double end = Math.Max(start, Math.Min(range.End, slider.Maximum));
            double span = Math.Min(Math.Max(end - start, slider.MinimumRangeSpan), Math.Min(slider.MaximumRangeSpan, slider.Maximum - slider.Minimum));
            if (end - start != span)
            {
                end = Math.Min(start + span, slider.Maximum);
                start = end - span;
            }

            return new SelectionRange<double>(start, end);
        }
    }

    /// <summary>A thumb of a slider started to be dragged.</summary>
    public class RadDragStartedEventArgs : RadRoutedEventArgs
    {
    }

    /// <summary>A thumb of a slider was released.</summary>
    public class RadDragCompletedEventArgs : RadRoutedEventArgs
    {
    }

    /// <summary>A tooltip of the controls.</summary>
    public class RadToolTip : ToolTip
    {
        private Point mousePosition;

        /// <summary>Gets or sets the element the tooltip belongs to; it is placed relative to it.</summary>
        public FrameworkElement Owner
        {
            get { return this.PlacementTarget as FrameworkElement; }
            set { this.PlacementTarget = value; }
        }

        /// <summary>Gets or sets the mouse position over the owner; a relatively placed tooltip opens there.</summary>
        public Point MousePosition
        {
            get { return this.mousePosition; }
            set
            {
                this.mousePosition = value;
                if (this.Placement == PlacementMode.Relative)
                {
                    this.PlacementRectangle = new Rect(value, new Size(0, 0));
                }
            }
        }
    }

    /// <summary>Attached tooltip settings; the content and template become a tooltip of the element.</summary>
    public static class RadToolTipService
    {
        public static readonly DependencyProperty ToolTipContentProperty = DependencyProperty.RegisterAttached(
            "ToolTipContent", typeof(object), typeof(RadToolTipService), new PropertyMetadata(null, OnToolTipChanged));

        public static readonly DependencyProperty ToolTipContentTemplateProperty = DependencyProperty.RegisterAttached(
            "ToolTipContentTemplate", typeof(DataTemplate), typeof(RadToolTipService), new PropertyMetadata(null, OnToolTipChanged));

        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
            "IsEnabled", typeof(bool), typeof(RadToolTipService), new PropertyMetadata(true, OnIsEnabledChanged));

        public static object GetToolTipContent(DependencyObject element)
        {
            return element.GetValue(ToolTipContentProperty);
        }

        public static void SetToolTipContent(DependencyObject element, object value)
        {
            element.SetValue(ToolTipContentProperty, value);
        }

        public static DataTemplate GetToolTipContentTemplate(DependencyObject element)
        {
            return (DataTemplate)element.GetValue(ToolTipContentTemplateProperty);
        }

        public static void SetToolTipContentTemplate(DependencyObject element, DataTemplate value)
        {
            element.SetValue(ToolTipContentTemplateProperty, value);
        }

        public static bool GetIsEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsEnabledProperty, value);
        }

        public static PlacementMode GetPlacement(DependencyObject element)
        {
            return ToolTipService.GetPlacement(element);
        }

        public static Rect GetPlacementRectangle(DependencyObject element)
        {
            return ToolTipService.GetPlacementRectangle(element);
        }

        public static UIElement GetPlacementTarget(DependencyObject element)
        {
            return ToolTipService.GetPlacementTarget(element);
        }

        public static double GetHorizontalOffset(DependencyObject element)
        {
            return ToolTipService.GetHorizontalOffset(element);
        }

        public static double GetVerticalOffset(DependencyObject element)
        {
            return ToolTipService.GetVerticalOffset(element);
        }

        public static int GetInitialShowDelay(DependencyObject element)
        {
            return ToolTipService.GetInitialShowDelay(element);
        }

        public static int GetShowDuration(DependencyObject element)
        {
            return ToolTipService.GetShowDuration(element);
        }

        public static int GetBetweenShowDelay(DependencyObject element)
        {
            return ToolTipService.GetBetweenShowDelay(element);
        }

        public static void SetBetweenShowDelay(DependencyObject element, int value)
        {
            ToolTipService.SetBetweenShowDelay(element, value);
        }

        private static void OnToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            object content = GetToolTipContent(d);
            DataTemplate template = GetToolTipContentTemplate(d);
            d.SetValue(FrameworkElement.ToolTipProperty, content == null && template == null ? null : new RadToolTip { Content = content, ContentTemplate = template });
        }

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToolTipService.SetIsEnabled(d, (bool)e.NewValue);
        }
    }

    /// <summary>Converts strings to dates in the invariant culture (the culture XAML is written in).</summary>
    public class DateTimeTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            return sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                return DateTime.Parse(text, CultureInfo.InvariantCulture);
            }

            return base.ConvertFrom(context, culture, value);
        }
    }
}

namespace Telerik.Windows.Controls.WriteableBitmapExtensions
{
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>Drawing on a 32-bit writeable bitmap with colors packed as ARGB integers.</summary>
    public static class WriteableBitmapExtensions
    {
        /// <summary>Packs the color as A, R, G, B bytes from the high byte down (the memory order of Bgra32).</summary>
        public static int ToColorInt(this Color color)
        {
            return (color.A << 24) | (color.R << 16) | (color.G << 8) | color.B;
        }

        /// <summary>Unpacks a color packed as A, R, G, B bytes from the high byte down.</summary>
        public static Color ToColor(this int color)
        {
            return Color.FromArgb((byte)(color >> 24), (byte)(color >> 16), (byte)(color >> 8), (byte)color);
        }

        /// <summary>The B, G, R, A bytes of the packed color with the color channels premultiplied by alpha (Pbgra32).</summary>
        public static byte[] ToColorBytesPbgra32(this int color)
        {
            int alpha = (color >> 24) & 0xFF;
            Func<int, byte> premultiply = shift => (byte)((((color >> shift) & 0xFF) * alpha) / 255);
            return new[] { premultiply(0), premultiply(8), premultiply(16), (byte)alpha };
        }

        /// <summary>Fills the destination with the pattern repeated from its start (the last repeat may be cut).</summary>
        public static void FastCopyRepeat(this byte[] pattern, byte[] destination)
        {
            int filled = Math.Min(pattern.Length, destination.Length);
            Buffer.BlockCopy(pattern, 0, destination, 0, filled);
            while (filled < destination.Length)
            {
                int count = Math.Min(filled, destination.Length - filled);
                Buffer.BlockCopy(destination, 0, destination, filled, count);
                filled += count;
            }
        }

        /// <summary>Fills the pixels from (x1, y1) up to but not including (x2, y2), clipped to the bitmap.</summary>
        public static void DrawFilledRectangle(this WriteableBitmap bitmap, int x1, int y1, int x2, int y2, int color)
        {
            x1 = Math.Max(0, x1);
            y1 = Math.Max(0, y1);
            x2 = Math.Min(bitmap.PixelWidth, x2);
            y2 = Math.Min(bitmap.PixelHeight, y2);
            if (x2 <= x1 || y2 <= y1)
            {
                return;
            }

            int width = x2 - x1;
            int[] pixels = new int[width * (y2 - y1)];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = color;
            }

            bitmap.WritePixels(new Int32Rect(x1, y1, width, y2 - y1), pixels, width * 4, 0);
        }
    }
}

namespace Telerik.Windows.Input.Touch.Arguments
{
    /// <summary>A pinch began.</summary>
    public class PinchStardedArguments
    {
    }

    /// <summary>A pinch goes on; Factor is the distance between the fingers over the distance at the start.</summary>
    public class PinchArguments
    {
        public PinchArguments(double factor)
        {
            this.Factor = factor;
        }

        public double Factor { get; private set; }
    }

    /// <summary>A pinch ended.</summary>
    public class PinchFinishedArguments
    {
    }
}

namespace Telerik.Windows.Input.Touch.TouchableElements
{
    using System.Windows;
    using Telerik.Windows.Input.Touch.Arguments;

    /// <summary>Any element the touch manager hands gestures to.</summary>
    public interface ITouchableElement
    {
    }

    /// <summary>A touchable element that stacks with the touchable elements of its parents.</summary>
    public interface IStackCollectionElement
    {
    }

    /// <summary>An element that zooms by pinches.</summary>
    public interface IPinchTouchableElement
    {
        bool CanPinch { get; }

        void PinchStarted(PinchStardedArguments args);

        void Pinch(PinchArguments args);

        void PinchFinished(PinchFinishedArguments args);
    }

    /// <summary>A tap-touchable element that holds its owner weakly.</summary>
    public abstract class TapTouchableElementBase : ITapTouchableElement
    {
        private readonly WeakReference owner;

        protected TapTouchableElementBase(WeakReference owner)
        {
            this.owner = owner;
        }

        /// <summary>Gets the owner, or null once it was collected.</summary>
        public UIElement Owner
        {
            get { return this.owner == null ? null : this.owner.Target as UIElement; }
        }

        public virtual string Name
        {
            get { return this.GetType().Name; }
        }

        public virtual bool CanTap
        {
            get { return true; }
        }

        public virtual bool CanTapAndMove
        {
            get { return true; }
        }

        public abstract void TapDown(TapDownArguments args);

        public abstract void TapMove(TapMoveArguments args);

        public abstract void TapUp(TapUpArguments args);

        public virtual bool IsTouchInside(Point position)
        {
            UIElement element = this.Owner;
            return element != null && new Rect(element.RenderSize).Contains(position);
        }
    }
}

namespace Telerik.Windows.Controls.Animation
{
    using System.Collections.ObjectModel;
    using System.Windows.Media.Animation;

    /// <summary>An animation a control plays by name; it builds a storyboard for the control and fills in its values.</summary>
    public abstract class RadAnimation
    {
        /// <summary>Gets or sets the name the control plays the animation by.</summary>
        public string AnimationName { get; set; }

        public abstract Storyboard CreateAnimation(FrameworkElement control);

        public virtual void UpdateAnimation(FrameworkElement control, Storyboard storyboard, params object[] args)
        {
        }

        /// <summary>The duration for moving over the length: a quarter second plus a tenth per 100 pixels, at most one second.</summary>
        public static double GetDurationSecondsForLength(double pixels)
        {
            return Math.Min(1.0, 0.25 + (Math.Abs(pixels) / 1000));
        }

        /// <summary>The element of the control's template with the name, or the control itself when no name is given.</summary>
        protected static FrameworkElement FindTarget(FrameworkElement control, string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return control;
            }

            var templated = control as Control;
            return (templated != null && templated.Template != null ? templated.Template.FindName(name, templated) : control.FindName(name)) as FrameworkElement;
        }
    }

    /// <summary>The animations of a control, by name.</summary>
    public class AnimationSelector : Collection<RadAnimation>
    {
        public RadAnimation SelectAnimation(FrameworkElement control, string name)
        {
            return System.Linq.Enumerable.FirstOrDefault(this, animation => animation.AnimationName == name);
        }
    }

    /// <summary>Plays the named animations of controls.</summary>
    public static class AnimationManager
    {
        public static readonly DependencyProperty AnimationSelectorProperty = DependencyProperty.RegisterAttached(
            "AnimationSelector", typeof(AnimationSelector), typeof(AnimationManager), new PropertyMetadata(null));

        public static readonly DependencyProperty IsAnimationEnabledProperty = DependencyProperty.RegisterAttached(
            "IsAnimationEnabled", typeof(bool), typeof(AnimationManager), new PropertyMetadata(true));

        static AnimationManager()
        {
            IsGlobalAnimationEnabled = true;
        }

        public static bool IsGlobalAnimationEnabled { get; set; }

        public static AnimationSelector GetAnimationSelector(DependencyObject element)
        {
            return (AnimationSelector)element.GetValue(AnimationSelectorProperty);
        }

        public static void SetAnimationSelector(DependencyObject element, AnimationSelector value)
        {
            element.SetValue(AnimationSelectorProperty, value);
        }

        public static bool GetIsAnimationEnabled(DependencyObject element)
        {
            return (bool)element.GetValue(IsAnimationEnabledProperty);
        }

        public static void SetIsAnimationEnabled(DependencyObject element, bool value)
        {
            element.SetValue(IsAnimationEnabledProperty, value);
        }

        /// <summary>
        /// Plays the control's animation with the name and calls back when it ends; without such an
        /// animation (or with animations off) the callback runs at once. Returns whether an animation plays.
        /// </summary>
        public static bool Play(FrameworkElement control, string name, Action completeCallback = null, params object[] args)
        {
            var selector = GetAnimationSelector(control);
            var animation = IsGlobalAnimationEnabled && GetIsAnimationEnabled(control) && selector != null ? selector.SelectAnimation(control, name) : null;
            var storyboard = animation == null ? null : animation.CreateAnimation(control);
            if (storyboard == null)
            {
                if (completeCallback != null)
                {
                    completeCallback();
                }

                return false;
            }

            animation.UpdateAnimation(control, storyboard, args);
            if (completeCallback != null)
            {
                AddCallback(storyboard, completeCallback);
            }

            storyboard.Begin(control, true);
            return true;
        }

        /// <summary>Runs the callback once when the storyboard completes.</summary>
        public static void AddCallback(Storyboard storyboard, Action callback)
        {
            EventHandler handler = null;
            handler = (s, e) =>
            {
                storyboard.Completed -= handler;
                callback();
            };
            storyboard.Completed += handler;
        }
    }

    /// <summary>The easing functions of the animations.</summary>
    public static class Easings
    {
        public static readonly IEasingFunction SlideDown1 = new CubicEase { EasingMode = EasingMode.EaseOut };
    }

    /// <summary>Builds storyboards fluently: Animate(target) then the animated properties as (time, value) pairs.</summary>
    public static class AnimationExtensions
    {
        public static AnimationContext Create()
        {
            return new AnimationContext(new Storyboard());
        }

        /// <summary>Starts over on an existing storyboard: its animations are replaced.</summary>
        public static AnimationContext Update(Storyboard storyboard)
        {
            storyboard.Children.Clear();
            return new AnimationContext(storyboard);
        }

        public static AnimationContext Animate(this AnimationContext context, FrameworkElement target)
        {
            context.Target = target;
            return context;
        }

        /// <summary>Animates the height through the given (seconds, value) pairs.</summary>
        public static AnimationContext Height(this AnimationContext context, params double[] timeValuePairs)
        {
            var animation = new DoubleAnimationUsingKeyFrames();
            for (int i = 0; i + 1 < timeValuePairs.Length; i += 2)
            {
                animation.KeyFrames.Add(new SplineDoubleKeyFrame(timeValuePairs[i + 1], KeyTime.FromTimeSpan(TimeSpan.FromSeconds(timeValuePairs[i]))));
            }

            Storyboard.SetTarget(animation, context.Target);
            Storyboard.SetTargetProperty(animation, new PropertyPath(FrameworkElement.HeightProperty));
            context.Instance.Children.Add(animation);
            context.Last = animation;
            return context;
        }

        /// <summary>Eases the key frames of the last animation added.</summary>
        public static AnimationContext Easings(this AnimationContext context, IEasingFunction easing)
        {
            var frames = context.Last as DoubleAnimationUsingKeyFrames;
            if (frames != null)
            {
                for (int i = 0; i < frames.KeyFrames.Count; i++)
                {
                    var frame = frames.KeyFrames[i];
                    frames.KeyFrames[i] = new EasingDoubleKeyFrame(frame.Value, frame.KeyTime, easing);
                }
            }

            return context;
        }
    }

    /// <summary>A storyboard being built, with the element its next animations target.</summary>
    public class AnimationContext
    {
        public AnimationContext(Storyboard instance)
        {
            this.Instance = instance;
        }

        public Storyboard Instance { get; private set; }

        public FrameworkElement Target { get; set; }

        internal System.Windows.Media.Animation.Timeline Last { get; set; }
    }
}
