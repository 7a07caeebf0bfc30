using System;
using System.Windows.Data;
namespace Telerik.Windows.Controls.Gauge
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Represents constants for ScaleObject class properties.
    /// </summary>
    public class ScaleObject : DependencyObject
    {
        #region Properties

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.HotSpot attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty HotSpotProperty =
            DependencyProperty.RegisterAttached("HotSpot", typeof(HotSpot), typeof(ScaleObject), new PropertyMetadata(null, LocationChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.Location attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty LocationProperty =
            DependencyProperty.RegisterAttached("Location", typeof(ScaleObjectLocation), typeof(ScaleObject), new PropertyMetadata(ScaleObjectLocation.OverCenter, LocationChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.Offset attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty OffsetProperty =
            DependencyProperty.RegisterAttached("Offset", typeof(GaugeMeasure), typeof(ScaleObject), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Star), OffsetChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.Owner attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.RegisterAttached("Owner", typeof(WeakReference), typeof(ScaleObject), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.Range attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty RangeProperty =
            DependencyProperty.RegisterAttached("Range", typeof(GaugeRange), typeof(ScaleObject), new PropertyMetadata(null, RangeChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.RangeGroup attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty RangeGroupProperty =
            DependencyProperty.RegisterAttached("RangeGroup", typeof(GaugeRangeGroup), typeof(ScaleObject), new PropertyMetadata(null, RangeGroupChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeHeight attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty RelativeHeightProperty =
            DependencyProperty.RegisterAttached("RelativeHeight", typeof(GaugeMeasure), typeof(ScaleObject), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Auto), RelativeHeightChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeWidth attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty RelativeWidthProperty =
            DependencyProperty.RegisterAttached("RelativeWidth", typeof(GaugeMeasure), typeof(ScaleObject), new PropertyMetadata(new GaugeMeasure(0, GridUnitType.Auto), RelativeWidthChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeX attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty RelativeXProperty =
            DependencyProperty.RegisterAttached("RelativeX", typeof(double), typeof(ScaleObject), new PropertyMetadata(double.NaN, RelativeXChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeY attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty RelativeYProperty =
            DependencyProperty.RegisterAttached("RelativeY", typeof(double), typeof(ScaleObject), new PropertyMetadata(double.NaN, RelativeYChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.Value attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.RegisterAttached("Value", typeof(double), typeof(ScaleObject), new PropertyMetadata(double.NaN, ValueChangedHandler));

        /// <summary>
        /// Identifies the Telerik.Windows.Controls.Gauge.ScaleObject.IsInitializing attached dependency
        /// property and provides support for styling and data binding in
        /// Microsoft Silverlight.
        /// </summary>
        internal static readonly DependencyProperty IsInitializingProperty =
            DependencyProperty.RegisterAttached("IsInitializing", typeof(bool), typeof(ScaleObject), new PropertyMetadata(false, IsInitializingChangedHandler));

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.HotSpot attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.HotSpot property.</returns>
        public static HotSpot GetHotSpot(DependencyObject element)
        {
            return (HotSpot)element.GetValue(HotSpotProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Location attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Location property.</returns>
        public static ScaleObjectLocation GetLocation(DependencyObject element)
        {
            return (ScaleObjectLocation)element.GetValue(LocationProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Offset attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Offset property.</returns>
        public static GaugeMeasure GetOffset(DependencyObject element)
        {
            return (GaugeMeasure)element.GetValue(OffsetProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Owner attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Owner property.</returns>
        public static ScaleBase GetOwner(DependencyObject element)
        {
            // The owner is held through a WeakReference so an attached element does not keep its
            // scale alive.
            WeakReference weakreference = element.GetValue(OwnerProperty) as WeakReference;
            // A collected scale reads as no owner, the same as one never set, so callers only need
            // a null check.
            if (weakreference != null && weakreference.IsAlive)
            {
                return (ScaleBase)weakreference.Target;
            }

            return null;
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Range attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Range property.</returns>
        public static GaugeRange GetRange(DependencyObject element)
        {
            return (GaugeRange)element.GetValue(RangeProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RangeGroup attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RangeGroup property.</returns>
        public static GaugeRangeGroup GetRangeGroup(DependencyObject element)
        {
            return (GaugeRangeGroup)element.GetValue(RangeGroupProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeHeight attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeHeight property.</returns>
        public static GaugeMeasure GetRelativeHeight(DependencyObject element)
        {
            return (GaugeMeasure)element.GetValue(RelativeHeightProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeWidth attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeWidth property.</returns>
        public static GaugeMeasure GetRelativeWidth(DependencyObject element)
        {
            return (GaugeMeasure)element.GetValue(RelativeWidthProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeX attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeX property.</returns>
        public static double GetRelativeX(DependencyObject element)
        {
            return (double)element.GetValue(RelativeXProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeY attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeY property.</returns>
        public static double GetRelativeY(DependencyObject element)
        {
            return (double)element.GetValue(RelativeYProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Value attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Value property.</returns>
        public static double GetValue(DependencyObject element)
        {
            return (double)element.GetValue(ValueProperty);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Value attached property.
        /// </summary>
        /// <param name="valueObject">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Value property.</returns>
        public static double GetValueFromObject(DependencyObject valueObject)
        {
            // NaN is the result when the object is neither an indicator nor carries the attached
            // Value, matching the property's default.
            double value = double.NaN;
            // Graphic indicators keep their own Value property, so the attached Value is consulted
            // only for other objects.
            GraphicIndicator graphic = valueObject as GraphicIndicator;
            if (graphic != null)
            {
                value = graphic.Value;
            }
            else
            {
                value = ScaleObject.GetValue(valueObject);
            }

            return value;
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.HotSpot attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.HotSpot property.</param>
        public static void SetHotSpot(DependencyObject element, HotSpot value)
        {
            element.SetValue(HotSpotProperty, value);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Location attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Location property.</param>
        public static void SetLocation(DependencyObject element, ScaleObjectLocation value)
        {
            element.SetValue(LocationProperty, value);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Offset attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Offset property.</param>
        public static void SetOffset(DependencyObject element, GaugeMeasure value)
        {
            element.SetValue(OffsetProperty, value);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Owner attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Owner property.</param>
        public static void SetOwner(DependencyObject element, ScaleBase value)
        {
            // Only a non-null scale is wrapped; passing null clears the owner instead of storing a
            // reference to nothing.
            if (value != null)
            {
                WeakReference weakreference = new WeakReference(value);
                element.SetValue(OwnerProperty, weakreference);
            }
            else
            {
                element.SetValue(OwnerProperty, null);
            }
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Range attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Range property.</param>
        public static void SetRange(DependencyObject element, GaugeRange value)
        {
            element.SetValue(RangeProperty, value);
        }

        /// <summary>
        ///  Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RangeGroup attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RangeGroup property.</param>
        public static void SetRangeGroup(DependencyObject element, GaugeRangeGroup value)
        {
            element.SetValue(RangeGroupProperty, value);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeHeight attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeHeight property.</param>
        public static void SetRelativeHeight(DependencyObject element, GaugeMeasure value)
        {
            element.SetValue(RelativeHeightProperty, value);
        }
       
        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeWidth attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeWidth property.</param>
        public static void SetRelativeWidth(DependencyObject element, GaugeMeasure value)
        {
            element.SetValue(RelativeWidthProperty, value);
        }
       
        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeX attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeX property.</param>
        public static void SetRelativeX(DependencyObject element, double value)
        {
            element.SetValue(RelativeXProperty, value);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeY attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.RelativeY property.</param>
        public static void SetRelativeY(DependencyObject element, double value)
        {
            element.SetValue(RelativeYProperty, value);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.Value attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.Value property.</param>
        public static void SetValue(DependencyObject element, double value)
        {
            element.SetValue(ValueProperty, value);
        }

        /// <summary>
        /// Gets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.IsInitializing attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <returns>Value of the Telerik.Windows.Controls.Gauge.ScaleObject.IsInitializing property.</returns>
        internal static bool GetIsIntializing(DependencyObject element)
        {
            return (bool)element.GetValue(IsInitializingProperty);
        }

        /// <summary>
        /// Sets the value of the Telerik.Windows.Controls.Gauge.ScaleObject.IsInitializing attached property.
        /// </summary>
        /// <param name="element">Wanted element.</param>
        /// <param name="value">Value of the Telerik.Windows.Controls.Gauge.ScaleObject.IsInitializing property.</param>
        internal static void SetIsIntializing(DependencyObject element, bool value)
        {
            element.SetValue(IsInitializingProperty, value);
        }

        /// <summary>
        /// Updates the position and allignment of the specified element.
        /// </summary>
        /// <param name="source">Element that has been changed.</param>
        internal static void OnValueChanged(DependencyObject source)
        {
            // Range and group checks are skipped for a null source, but the owner lookup below
            // still runs with it.
            if (source != null)
            {
                // The current range is rechecked first so the element's Range is up to date before
                // the tooltip and position refresh below.
                GaugeRange range = GetRange(source);
                if (range != null)
                {
                    range.InRange(source);
                }

                // The group check runs after the single range check, so a group can move the
                // element into another range within the same call.
                GaugeRangeGroup rangeGroup = GetRangeGroup(source);
                if (rangeGroup != null)
                {
                    rangeGroup.CheckRange(source);
                }
            }

            // Without an owner there is no scale to place the element on, so all layout work is
            // skipped.
            ScaleBase owner = GetOwner(source);
            if (owner != null)
            {
                IScaleObjectWithTooltip scaleObjectWithTooltip = source as IScaleObjectWithTooltip;
                if (scaleObjectWithTooltip != null)
                {
                    // The tooltip is refreshed before layout so its text reflects the new value
                    // even if positioning throws.
                    scaleObjectWithTooltip.RaiseDataPropertyChanged();
                }

                Needle needle = source as Needle;
                if (needle != null)
                {
                    // A needle's size depends on the value, so it is resized before being
                    // positioned.
                    needle.Resize();
                }
                else
                {
                    BarIndicator bar = source as BarIndicator;
                    if (bar != null)
                    {
                        // Only these colour modes derive the bar's fill from the ranges it spans,
                        // so only they need recomputing when the value moves.
                        if (bar.UseRangeColor
                            && (bar.RangeColorMode == RangeColorMode.HorizontalGradient
                                || bar.RangeColorMode == RangeColorMode.MixedColor
                                || bar.RangeColorMode == RangeColorMode.ProportionalGradient
                                || bar.RangeColorMode == RangeColorMode.ProportionalLastRangesGradient
                                || bar.RangeColorMode == RangeColorMode.VerticalGradient))
                        {
                            bar.UsesRangesColor();
                        }
                    }
                }

                // Positioning comes after resizing so the scale places the element with its final
                // size.
                owner.PositionObject(source);
                GraphicIndicator graphic = source as GraphicIndicator;
                if (graphic != null)
                {
                    // The indicator group's parent is invalidated too, so the whole indicator
                    // layer is arranged again after a graphic indicator moves.
                    FrameworkElement frameworkElement = owner.DefaultIndicatorGroup.Parent as FrameworkElement;
                    if (frameworkElement != null)
                    {
                        frameworkElement.InvalidateArrange();
                    }
                    owner.DefaultIndicatorGroup.InvalidateArrange();
                }
            }
        }

        /// <summary>
        /// Repositions the element on its scale, if it is not in initializing state.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void LocationChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Changes made while the element is initializing are ignored; the IsInitializing
            // handler resizes and repositions once it ends.
            bool isInitializing = GetIsIntializing(source);
            if (!isInitializing)
            {
                ScaleBase owner = GetOwner(source);
                if (owner != null)
                {
                    Needle needle = source as Needle;
                    if (needle != null)
                    {
                        needle.Resize();
                    }

                    owner.PositionObject(source);
                }
            }
        }

        /// <summary>
        /// Schedules repositioning of the element on its scale, if it is not in initializing state.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void OffsetChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            bool isInitializing = GetIsIntializing(source);
            if (!isInitializing)
            {
                ScaleBase owner = GetOwner(source);
                if (owner != null)
                {
                    Needle needle = source as Needle;
                    if (needle != null)
                    {
                        needle.Resize();
                    }
                    // Unlike a location change, an offset change positions the element
                    // asynchronously through PositionObjectBeginInvoke.
                    owner.PositionObjectBeginInvoke(source);
                }
            }
        }

        /// <summary>
        /// Sets the Foreground or Fill property of the source with the new range color.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void RangeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // At most one of these casts leads to a binding below; a bar is also a graphic
            // indicator, so both indicator and bar can be set together.
            TickMark tickMark = source as TickMark;
            TickLabel tickLabel = source as TickLabel;
            GraphicIndicator indicator = source as GraphicIndicator;
            BarIndicator bar = source as BarIndicator;

            // A new range binds the colour to that range's brushes; a cleared range falls back to
            // the scale's brushes further down.
            if (eventArgs.NewValue != null)
            {
                if (tickMark != null && tickMark.UseRangeColor)
                {
                    Binding b = new Binding("TickBackground");
                    b.Source = eventArgs.NewValue;
                    BindingOperations.SetBinding(tickMark, TickMark.BackgroundProperty, b);
                }
                else if (tickLabel != null && tickLabel.UseRangeColor)
                {
                    Binding b = new Binding("LabelForeground");
                    b.Source = eventArgs.NewValue;
                    BindingOperations.SetBinding(tickLabel, TickLabel.ForegroundProperty, b);
                }
                else if (indicator != null)
                {
                    if (indicator.UseRangeColor)
                    {
                        Binding b = new Binding("IndicatorBackground");
                        b.Source = eventArgs.NewValue;
                        // Numeric indicators show the range colour as text, so Foreground is bound
                        // instead of Background.
                        if (source is NumericIndicator)
                        {
                            BindingOperations.SetBinding(source, System.Windows.Controls.Control.ForegroundProperty, b);
                        }
                        else if (bar != null)
                        {
                            // In the other colour modes the bar paints itself from several ranges,
                            // so no single range brush is bound.
                            if (bar.RangeColorMode == RangeColorMode.Default ||
                                bar.RangeColorMode == RangeColorMode.DefaultAnimated)
                            {
                                BindingOperations.SetBinding(source, System.Windows.Controls.Control.BackgroundProperty, b);
                            }
                        }
                        else
                        {
                            BindingOperations.SetBinding(source, System.Windows.Controls.Control.BackgroundProperty, b);
                        }
                    }

                    // The range is mirrored onto the indicator's Data object so tooltip text built
                    // from Data can read it.
                    SetRange(indicator.Data, eventArgs.NewValue as GaugeRange);
                }
            }
            else
            {
                // Falling back to scale brushes needs the owner; without one the previous bindings
                // stay as they are.
                ScaleBase owner = GetOwner(source);
                if (owner != null)
                {
                    if (tickMark != null && tickMark.UseRangeColor)
                    {
                        // Each tick type uses its own scale brush, so the bound property name
                        // depends on the tick's type.
                        string scaleProperty = GetTickBackgroundScaleProperty(tickMark);
                        Binding b = new Binding(scaleProperty);
                        b.Source = owner;
                        BindingOperations.SetBinding(tickMark, TickMark.BackgroundProperty, b);
                    }
                    else if (tickLabel != null && tickLabel.UseRangeColor)
                    {
                        Binding binding = new Binding("Foreground");
                        binding.Source = owner;
                        BindingOperations.SetBinding(tickLabel, TickLabel.ForegroundProperty, binding);
                    }
                    else if (indicator != null)
                    {
                        if (indicator.UseRangeColor)
                        {
                            if (bar != null)
                            {
                                if (bar.RangeColorMode == RangeColorMode.Default ||
                                    bar.RangeColorMode == RangeColorMode.DefaultAnimated)
                                {
                                    // Clearing Background drops the range binding and lets the
                                    // style or local default apply again.
                                    source.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
                                }
                            }
                            else
                            {
                                source.ClearValue(System.Windows.Controls.Control.BackgroundProperty);
                            }
                        }

                        SetRange(indicator.Data, null);
                    }
                }
            }

            // The tooltip refresh runs on every range change, whether a range was set or cleared.
            IScaleObjectWithTooltip scaleObjectWithTooltip = source as IScaleObjectWithTooltip;
            if (scaleObjectWithTooltip != null)
            {
                scaleObjectWithTooltip.RaiseDataPropertyChanged();
            }
        }

        /// <summary>
        /// Gets the property name of the scale object, which will provide the value of the line/tick fill.
        /// </summary>
        /// <param name="tickMark">The TickMark for which to return the scale property name.</param>
        /// <returns>The name of the appropriate TickMark property.</returns>
        private static string GetTickBackgroundScaleProperty(TickMark tickMark)
        {
            // A tick type outside the three cases yields an empty path, so the binding resolves to
            // the scale itself.
            string scaleProperty = string.Empty;
            switch (tickMark.Type)
            {
                case TickType.Major:
                    scaleProperty = "MajorTickBackground";
                    break;
                case TickType.Middle:
                    scaleProperty = "MiddleTickBackground";
                    break;
                case TickType.Minor:
                    scaleProperty = "MinorTickBackground";
                    break;
            }

            return scaleProperty;
        }

        /// <summary>
        /// Removes the source element from its current range when the old group is replaced
        /// and checks the range of the source element in the new group.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void RangeGroupChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // When the element leaves a group it is removed from the range it held there before
            // the new group assigns one.
            if (eventArgs.OldValue != null)
            {
                GaugeRange range = GetRange(source);
                if (range != null)
                {
                    range.Remove(source);
                }
            }

            GaugeRangeGroup rangeGroup = eventArgs.NewValue as GaugeRangeGroup;
            if (rangeGroup != null)
            {
                rangeGroup.CheckRange(source);
            }
        }

        /// <summary>
        /// An event which that changes the height of the element, if this is not in size initiating state.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void RelativeHeightChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            bool isInitializing = GetIsIntializing(source);
            if (!isInitializing)
            {
                ScaleBase owner = GetOwner(source);
                if (owner != null)
                {
                    owner.ResizeObject(source);
                }
            }
        }

        /// <summary>
        /// An event which that changes the width of the element, if this is not in size initiating state.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void RelativeWidthChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            bool isInitializing = GetIsIntializing(source);
            if (!isInitializing)
            {
                ScaleBase owner = GetOwner(source);
                if (owner != null)
                {
                    owner.ResizeObject(source);
                }
            }
        }

        /// <summary>
        /// An event that change the elements X position, if she is allowed to be move. 
        /// Example of elements that can be moved: indicators, ticks, labels, ranges.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void RelativeXChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // RelativeX and RelativeY changes reposition at once, even while the element is
            // initializing.
            ScaleBase owner = GetOwner(source);
            if (owner != null)
            {
                owner.PositionObject(source);
            }
        }

        /// <summary>
        /// An event that change the elements Y position, if she is allowed to be move. 
        /// Example of elements that can be moved: indicators, ticks, labels, ranges.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void RelativeYChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            ScaleBase owner = GetOwner(source);
            if (owner != null)
            {
                owner.PositionObject(source);
            }
        }

        /// <summary>
        /// Updates the range and the position of the element through the new value.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void ValueChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Attached Value changes go through the same path as changes pushed by indicators via
            // OnValueChanged.
            ScaleObject.OnValueChanged(source);
        }

        /// <summary>
        /// Resizes and repositions the element when it leaves the initializing state.
        /// </summary>
        /// <param name="source">Dependency Object for which is called.</param>
        private static void IsInitializingChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Only the switch from initializing to ready does work; one resize and one position
            // replace the ones skipped meanwhile.
            bool isInitializing = (bool)eventArgs.NewValue;
            if (!isInitializing)
            {
                ScaleBase owner = GetOwner(source);
                if (owner != null)
                {
                    // Resizing comes first so positioning uses the final size.
                    owner.ResizeObject(source);
                    owner.PositionObject(source);
                }
            }
        }
        #endregion
    }
}
