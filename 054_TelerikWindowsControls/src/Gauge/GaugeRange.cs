/*
 * Defines a gauge range bounded by Min and Max that tracks which value objects lie inside it and
 * raises enter, leave, timeout and size-changed events through its RangeEventSource base. InRange
 * reads an object's value and routes it to ObjectEnterToRange or ObjectLeaveRange. Those two
 * methods keep the objectsInRange list and the object's attached Range value in step, and entering
 * first asks any other range holding the object to release it. When Min or Max changes,
 * RangeSizeChangedHandler sets ProcessingSizeChanged so the animation guards are bypassed,
 * re-checks every tracked object here and in the owning group, then raises SizeChanged. Width and
 * tooltip changes are pushed to the owning scale as a remeasure or a tooltip refresh.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace Telerik.Windows.Controls.Gauge {
    /// <summary>
    /// Data returns the range itself, and RaiseDataPropertyChanged announces "Data", so anything
    /// bound through Data re-reads the range after a size change.
    /// </summary>
    public class GaugeRange : RangeEventSource, IScaleObjectWithTooltip, INotifyPropertyChanged {
         
        /// <summary>
        /// Only EndWidth, StartWidth, Min, Max and the three tooltip properties have change
        /// callbacks. The rest, such as Background and the other brushes, trigger no work in this
        /// class.
        /// </summary>
        public static readonly DependencyProperty BackgroundProperty = DependencyProperty.Register("Background", typeof(Brush), typeof(GaugeRange), new PropertyMetadata(Brushes.Transparent));
        /// <summary>
        /// EndWidth defaults to NaN and StartWidth to 0.1. A change to either only asks the owning
        /// scale to remeasure.
        /// </summary>
        public static readonly DependencyProperty EndWidthProperty = DependencyProperty.Register("EndWidth", typeof(double), typeof(GaugeRange), new PropertyMetadata(double.NaN, new PropertyChangedCallback(GaugeRange.AppearanceChangedHandler)));
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register("Geometry", typeof(Geometry), typeof(GaugeRange), new PropertyMetadata(null));
        public static readonly DependencyProperty IndicatorBackgroundProperty = DependencyProperty.Register("IndicatorBackground", typeof(Brush), typeof(GaugeRange), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty IndicatorColorMixSensitivityProperty = DependencyProperty.Register("IndicatorColorMixSensitivity", typeof(double), typeof(GaugeRange), new PropertyMetadata(0.25));
        public static readonly DependencyProperty LabelForegroundProperty = DependencyProperty.Register("LabelForeground", typeof(Brush), typeof(GaugeRange), new PropertyMetadata(Brushes.Transparent));
        /// <summary>
        /// Min and Max default to NaN. Any comparison with NaN is false, so ValueInRange rejects
        /// every value until both bounds are set.
        /// </summary>
        public static readonly DependencyProperty MaxProperty = DependencyProperty.Register("Max", typeof(double), typeof(GaugeRange), new PropertyMetadata(double.NaN, new PropertyChangedCallback(GaugeRange.RangeSizeChangedHandler)));
        public static readonly DependencyProperty MinProperty = DependencyProperty.Register("Min", typeof(double), typeof(GaugeRange), new PropertyMetadata(double.NaN, new PropertyChangedCallback(GaugeRange.RangeSizeChangedHandler)));
        public static readonly DependencyProperty StartWidthProperty = DependencyProperty.Register("StartWidth", typeof(double), typeof(GaugeRange), new PropertyMetadata(0.1, new PropertyChangedCallback(GaugeRange.AppearanceChangedHandler)));
        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(GaugeRange), new PropertyMetadata(Brushes.Transparent));
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(GaugeRange), new PropertyMetadata(1.0));
        public static readonly DependencyProperty TickBackgroundProperty = DependencyProperty.Register("TickBackground", typeof(Brush), typeof(GaugeRange), new PropertyMetadata(Brushes.Transparent));
        /// <summary>
        /// With the default of zero, any re-check of an already tracked object after a nonzero
        /// elapsed time exceeds the timeout.
        /// </summary>
        public static readonly DependencyProperty TimeoutProperty = DependencyProperty.Register("Timeout", typeof(TimeSpan), typeof(GaugeRange), new PropertyMetadata(TimeSpan.Zero));
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(GaugeRange), new PropertyMetadata(null));
        /// <summary>
        /// Changing the format, style or template rebuilds the tooltip on this range's item
        /// container in the owning scale.
        /// </summary>
        public static readonly DependencyProperty TooltipFormatProperty = DependencyProperty.Register("TooltipFormat", typeof(string), typeof(GaugeRange), new PropertyMetadata(null, GaugeRange.TooltipPropertyChangedHandler));
        public static readonly DependencyProperty ToolTipStyleProperty = DependencyProperty.Register("ToolTipStyle", typeof(Style), typeof(GaugeRange), new PropertyMetadata(null, GaugeRange.TooltipPropertyChangedHandler));
        public static readonly DependencyProperty ToolTipTemplateProperty = DependencyProperty.Register("ToolTipTemplate", typeof(DataTemplate), typeof(GaugeRange), new PropertyMetadata(null, GaugeRange.TooltipPropertyChangedHandler));
        /// <summary>
        /// This is a plain dependency property on a Freezable. A GaugeRangeGroup binds it to the
        /// group's own Visibility when the range is attached.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty = DependencyProperty.Register("Visibility", typeof(Visibility), typeof(GaugeRange), new PropertyMetadata(Visibility.Visible));
        private const string RangePathPartName = "PART_RangePath";
        /// <summary>
        /// Holds each object this range currently counts as inside, together with its entry time.
        /// An object is added only when no entry for it exists, so there is at most one entry per
        /// object.
        /// </summary>
        List<ObjectRangeInfo> objectsInRange = new List<ObjectRangeInfo>();
        public GaugeRange() {
        }
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        public Brush Background {
            get {
                return (Brush)this.GetValue(BackgroundProperty);
            }
            set {
                this.SetValue(BackgroundProperty, value);
            }
        }
        public DependencyObject Data {
            get {
                return this;
            }
        }
        public double EndWidth {
            get {
                return (double)this.GetValue(EndWidthProperty);
            }
            set {
                this.SetValue(EndWidthProperty, value);
            }
        }
        public Geometry Geometry {
            get {
                return (Geometry)this.GetValue(GeometryProperty);
            }
            set {
                this.SetValue(GeometryProperty, value);
            }
        }
        public Brush IndicatorBackground {
            get {
                return (Brush)this.GetValue(IndicatorBackgroundProperty);
            }
            set {
                this.SetValue(IndicatorBackgroundProperty, value);
            }
        }
        public double IndicatorColorMixSensitivity {
            get {
                return (double)this.GetValue(IndicatorColorMixSensitivityProperty);
            }
            set {
                this.SetValue(IndicatorColorMixSensitivityProperty, value);
            }
        }
        public Brush LabelForeground {
            get {
                return (Brush)this.GetValue(LabelForegroundProperty);
            }
            set {
                this.SetValue(LabelForegroundProperty, value);
            }
        }
        public double Max {
            get {
                return (double)this.GetValue(MaxProperty);
            }
            set {
                this.SetValue(MaxProperty, value);
            }
        }
        public double Min {
            get {
                return (double)this.GetValue(MinProperty);
            }
            set {
                this.SetValue(MinProperty, value);
            }
        }
        public double StartWidth {
            get {
                return (double)this.GetValue(StartWidthProperty);
            }
            set {
                this.SetValue(StartWidthProperty, value);
            }
        }
        public Brush Stroke {
            get {
                return (Brush)this.GetValue(StrokeProperty);
            }
            set {
                this.SetValue(StrokeProperty, value);
            }
        }
        public double StrokeThickness {
            get {
                return (double)this.GetValue(StrokeThicknessProperty);
            }
            set {
                this.SetValue(StrokeThicknessProperty, value);
            }
        }
        public Brush TickBackground {
            get {
                return (Brush)this.GetValue(TickBackgroundProperty);
            }
            set {
                this.SetValue(TickBackgroundProperty, value);
            }
        }
        public TimeSpan Timeout {
            get {
                return (TimeSpan)this.GetValue(TimeoutProperty);
            }
            set {
                this.SetValue(TimeoutProperty, value);
            }
        }
        public string Title {
            get {
                return (string)this.GetValue(TitleProperty);
            }
            set {
                this.SetValue(TitleProperty, value);
            }
        }
        public string TooltipFormat {
            get {
                return (string)this.GetValue(TooltipFormatProperty);
            }
            set {
                this.SetValue(TooltipFormatProperty, value);
            }
        }
        public Style ToolTipStyle {
            get {
                return (Style)this.GetValue(ToolTipStyleProperty);
            }
            set {
                this.SetValue(ToolTipStyleProperty, value);
            }
        }
        public DataTemplate ToolTipTemplate {
            get {
                return (DataTemplate)this.GetValue(ToolTipTemplateProperty);
            }
            set {
                this.SetValue(ToolTipTemplateProperty, value);
            }
        }
        public Visibility Visibility {
            get {
                return (Visibility)this.GetValue(VisibilityProperty);
            }
            set {
                this.SetValue(VisibilityProperty, value);
            }
        }
        /// <summary>
        /// Set by GaugeRangeGroup when it attaches this range and cleared when it detaches. A Min
        /// or Max change uses it to let sibling ranges re-check affected objects.
        /// </summary>
        internal GaugeRangeGroup Group {
            get;
            set;
        }
        /// <summary>
        /// Returns the formatted value
        /// </summary>
        /// <param name="formatString">The format string.</param>
        public object this[string formatString] {
            // Formatting is delegated to ScaleObjectDataConverter, with this range as the source.
            get {
                return ScaleObjectDataConverter.GetFormattedValue(this, formatString);
            }
        }
        /// <summary>
        /// Indicates whether the specified <see cref="GaugeIndicator"/>'s value is within the range.
        /// </summary>
        /// <param name="valueObject">Any object that could implement the <see cref="IGaugeValueProvider.Value"/> attached property.</param>
        public bool InRange(DependencyObject valueObject) {
            // A null object returns false and changes nothing. Otherwise the result also updates
            // tracking. For example, with Min 0 and Max 50, a value of 30 enters the range, and a
            // later value of 60 leaves it.
            bool inRange = false;
            if (valueObject != null) {
                double value = ScaleObject.GetValueFromObject(valueObject);
                inRange = this.ValueInRange(value);
                if (inRange) {
                    this.ObjectEnterToRange(valueObject);
                }
                else {
                    this.ObjectLeaveRange(valueObject);
                }
            }
            return inRange;
        }
        public void RaiseDataPropertyChanged() {
            // Raised only when there are subscribers. The "Data" name matches the Data property,
            // which returns this range.
            if (this.PropertyChanged != null) {
                PropertyChangedEventArgs eventArgs = new PropertyChangedEventArgs("Data");
                this.PropertyChanged(this, eventArgs);
            }
        }
        /// <summary>
        /// Indicates whether the value lies within the bounds defined by <see cref="GaugeRange.Min"/> and <see cref="GaugeRange.Max"/>.
        /// </summary>
        /// <param name="value">The value that should be checked..</param>
        public bool ValueInRange(double value) {
            bool inRange = false;
            // Both bounds are inclusive. With Min 0 and Max 50, the values 0 and 50 are inside and
            // 50.1 is outside. If Min is greater than Max, no value is inside.
            if ((value >= this.Min) && (value <= this.Max)) {
                inRange = true;
            }
            return inRange;
        }
        /// <summary>
        /// True only while RangeSizeChangedHandler runs. It makes enter and leave take effect even
        /// while a graphic indicator is animating.
        /// </summary>
        internal bool ProcessingSizeChanged {
            get;
            set;
        }
        internal void Remove(DependencyObject valueObject) {
            // Drops tracking silently, with no LeaveRange event. The object's attached Range is
            // cleared only if it still points at this range.
            ObjectRangeInfo rangeInfo = this.objectsInRange.Where(r => r.ValueObject == valueObject).FirstOrDefault();
            if (rangeInfo != null) {
                this.objectsInRange.Remove(rangeInfo);
                GaugeRange range = ScaleObject.GetRange(valueObject);
                if (range == this) {
                    ScaleObject.SetRange(valueObject, null);
                }
            }
        }
        private static void AppearanceChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            GaugeRange range = source as GaugeRange;
            if (range != null) {
                // The range has no visual of its own, so an appearance change is applied by
                // remeasuring the scale that owns it. Nothing happens if the range has no owner
                // yet.
                ScaleBase scale = ScaleObject.GetOwner(range);
                if (scale != null) {
                    scale.InvalidateMeasure();
                }
            }
        }
        private static void RangeSizeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            GaugeRange range = source as GaugeRange;
            if (range != null) {
                range.ProcessingSizeChanged = true;
                // The list is copied because InRange can remove entries, and removing from the
                // live list during enumeration would throw.
                List<ObjectRangeInfo> objectsInRangeCopy = new List<ObjectRangeInfo>(range.objectsInRange);
                foreach (ObjectRangeInfo rangeInfo in objectsInRangeCopy) {
                    // Only objects that were already tracked are re-checked. An object that falls
                    // out of this range leaves it here.
                    range.InRange(rangeInfo.ValueObject);
                }
                // The same copy goes to the group, so an object that left this range can be picked
                // up by a sibling range whose bounds now hold its value.
                if (range.Group != null) {
                    foreach (ObjectRangeInfo rangeInfo in objectsInRangeCopy) {
                        range.Group.CheckRange(rangeInfo.ValueObject);
                    }
                }
                // The flag is reset before SizeChanged fires, so handlers of that event run under
                // the normal animation guards.
                range.ProcessingSizeChanged = false;
                // Raises SizeChanged and, because the sender implements IScaleObjectWithTooltip,
                // also raises the "Data" property change.
                range.Range_SizeChanged(range, EventArgs.Empty);
            }
        }
        private static void TooltipPropertyChangedHandler(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs) {
            GaugeRange range = dependencyObject as GaugeRange;
            if (range != null) {
                ScaleBase scale = ScaleObject.GetOwner(range);
                if (scale != null) {
                    // The tooltip is prepared on the generated ContentPresenter. If no container
                    // exists yet, nothing is done.
                    ContentPresenter container = scale.ItemContainerGenerator.ContainerFromItem(range) as ContentPresenter;
                    if (container != null) {
                        scale.PrepareTooltipForScaleObject(range, container);
                    }
                }
            }
        }
        private void ObjectEnterToRange(DependencyObject valueObject) {
            // An object belongs to at most one range through its attached Range. The previous
            // range is asked to release it before this range claims it.
            GaugeRange otherRange = ScaleObject.GetRange(valueObject);
            if (otherRange != null && otherRange != this) {
                otherRange.ObjectLeaveRange(valueObject);
            }
            ObjectRangeInfo currentRangeInfo = new ObjectRangeInfo(valueObject);
            ObjectRangeInfo rangeInfo = this.objectsInRange.Where(r => r.ValueObject == valueObject).FirstOrDefault();
            GraphicIndicator indicator = valueObject as GraphicIndicator;
            // An already tracked object raises no second EnterRange. Instead, its time since entry
            // is compared with Timeout. For example, with a Timeout of 2 s and an entry 3 s ago, a
            // re-check raises RangeTimeout. The entry time is never reset, so every later check
            // raises it again.
            if (rangeInfo != null) {
                TimeSpan timeSpan = DateTime.Now - rangeInfo.Time;
                // No timeout is raised while a graphic indicator's internal animation runs.
                if (timeSpan > this.Timeout && (indicator == null || !indicator.InternalAnimationStarted)) {
                    RangeEventArgs rangeEventArgs = new RangeEventArgs(this, valueObject);
                    this.Range_RangeTimeout(this, rangeEventArgs);
                }
            }
            else {
                BarIndicator barIndicator = indicator as BarIndicator;
                // A new entry is recorded in four cases: the object is not a graphic indicator,
                // its animation is not running, it is a bar indicator in DefaultAnimated mode, or
                // a size change is being processed. Otherwise nothing is recorded and no event
                // fires.
                if (indicator == null || !indicator.InternalAnimationStarted || (barIndicator != null && barIndicator.RangeColorMode == RangeColorMode.DefaultAnimated) || this.ProcessingSizeChanged) {
                    this.objectsInRange.Add(currentRangeInfo);
                    // The attached Range is set before EnterRange is raised, so handlers already
                    // see this range on the object.
                    ScaleObject.SetRange(valueObject, this);
                    RangeEventArgs rangeEventArgs = new RangeEventArgs(this, valueObject);
                    this.Range_EnterRange(this, rangeEventArgs);
                }
            }
        }
        private void ObjectLeaveRange(DependencyObject valueObject) {
            // Only tracked objects can leave, so a check on an object that never entered raises
            // nothing.
            ObjectRangeInfo rangeInfo = this.objectsInRange.Where(r => r.ValueObject == valueObject).FirstOrDefault();
            GraphicIndicator indicator = valueObject as GraphicIndicator;
            BarIndicator barIndicator = indicator as BarIndicator;
            if (rangeInfo != null) {
                // Uses the same gate as entering. A running animation keeps the object tracked and
                // suppresses LeaveRange.
                if (indicator == null || !indicator.InternalAnimationStarted || (barIndicator != null && barIndicator.RangeColorMode == RangeColorMode.DefaultAnimated) || this.ProcessingSizeChanged) {
                    this.objectsInRange.Remove(rangeInfo);
                    GaugeRange range = ScaleObject.GetRange(valueObject);
                    // The attached Range is cleared only if it still points here, so an object
                    // already claimed by another range keeps that range.
                    if (range == this) {
                        ScaleObject.SetRange(valueObject, null);
                    }
                    RangeEventArgs rangeEventArgs = new RangeEventArgs(this, valueObject);
                    this.Range_LeaveRange(this, rangeEventArgs);
                }
            }
        }
    }
}
