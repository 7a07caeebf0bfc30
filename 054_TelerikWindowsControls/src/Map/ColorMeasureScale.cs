/*
 * Assigns map shapes a fill by looking up each shape's numeric extended-data value in a list of
 * value ranges, each range carrying a shape fill and a highlight fill blended from the brushes in
 * ShapeFillCollection and HighlightFillCollection. Any change to the bounds, the mode, the tick
 * settings, the distribution or either fill collection rebuilds the ranges through
 * SetRangeCollection. It either generates ranges (evenly, by a fixed step or through an
 * IRangeDistribution) or recolors ranges the user supplied, then queues one legend refresh on the
 * dispatcher. Fill generation relies on shared state: the step tables must be computed before
 * CreateShapeFill, which sets currentCollection and brushProperty for the brush helpers to read.
 * Prepare fills unset bounds from the data; Colorize then maps each shape's value to its range and
 * either applies cloned fills or hands them to a callback.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Ink;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Threading;
    using Telerik.Windows;

    /// <summary>
    /// Declaring ShapeFillCollection as the XAML content property lets fills be listed directly
    /// inside the element.
    /// </summary>
    [System.Windows.Markup.ContentProperty("ShapeFillCollection")]
    public class ColorMeasureScale : DependencyObject, IMapShapeColorizer
    {
        /// <summary>
        /// Default for TickMarkCount; CalculateInstantMultipleOffsetCount also falls back to it as
        /// the step count in the two Ranges modes.
        /// </summary>
        private const int DefaultTickMarkCount = 10;
        #region nested types

        /// <summary>
        /// Describes where one range sits in the color sequence. ColorNumber is the index of the
        /// fill it starts from, Stops is how many ranges share that segment, and StopNumber is this
        /// range's position within it. The range's color is therefore ColorNumber's color moved
        /// StopNumber/Stops of the way toward the next color.
        /// </summary>
        private class GradientColorDef
        {
            public int ColorNumber { get; set; }
            public int Stops { get; set; }
            public int StopNumber { get; set; }
        }

        /// <summary>
        /// Signature of an optional callback that, when set, receives each shape along with its
        /// range's fills instead of having them assigned; the fills passed are the range's own
        /// instances, not clones.
        /// </summary>
        public delegate void SetColorDelegate(object element, MapShapeFill shapeFill, MapShapeFill highlightFill);
        #endregion

        #region Dependency Properties

        public static readonly DependencyProperty ShapeFillCollectionProperty;

        public static readonly DependencyProperty HighlightFillCollectionProperty;

        /// <summary>
        /// Name of the extended-data key read from each shape by Colorize, Prepare and SetColor.
        /// </summary>
        public static readonly DependencyProperty ExtendedPropertyNameProperty = DependencyProperty.Register("ExtendedPropertyName", typeof(string), typeof(ColorMeasureScale), new PropertyMetadata(string.Empty));

        /// <summary>
        /// MinValue and MaxValue default to NaN, meaning unset; range generation waits for both,
        /// and Prepare fills in whichever is NaN from the data. Like the other measure properties
        /// below, a change rebuilds the ranges.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register("MaxValue", typeof(double), typeof(ColorMeasureScale), new PropertyMetadata(double.NaN, OnMeasurePropertyChanged));

        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register("MinValue", typeof(double), typeof(ColorMeasureScale), new PropertyMetadata(double.NaN, OnMeasurePropertyChanged));

        /// <summary>
        /// Chooses how SetRangeCollection builds the ranges.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(ColorScaleMode), typeof(ColorMeasureScale), new PropertyMetadata(ColorScaleMode.Auto, OnMeasurePropertyChanged));

        /// <summary>
        /// Read only by Auto and Count mode, through CalculateRangesByTickMarkCount.
        /// </summary>
        public static readonly DependencyProperty RangeDistributionProperty = DependencyProperty.Register("RangeDistribution", typeof(IRangeDistribution), typeof(ColorMeasureScale), new PropertyMetadata(null, OnMeasurePropertyChanged));

        public static readonly DependencyProperty TickMarkCountProperty = DependencyProperty.Register("TickMarkCount", typeof(int), typeof(ColorMeasureScale), new PropertyMetadata(DefaultTickMarkCount, OnMeasurePropertyChanged));

        public static readonly DependencyProperty TickMarkStepProperty = DependencyProperty.Register("TickMarkStep", typeof(double), typeof(ColorMeasureScale), new PropertyMetadata(double.NaN, OnMeasurePropertyChanged));

        /// <summary>
        /// Read-only key; the default instance in this metadata would be one object shared by every
        /// scale, so the constructor replaces it with a fresh collection per instance.
        /// </summary>
        private static readonly DependencyPropertyKey ShapeFillCollectionPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("ShapeFillCollection", typeof(MapShapeFillCollection), typeof(ColorMeasureScale), new PropertyMetadata(new MapShapeFillCollection()));

        private static readonly DependencyPropertyKey HighlightFillCollectionPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("HighlightFillCollection", typeof(MapShapeFillCollection), typeof(ColorMeasureScale), new PropertyMetadata(new MapShapeFillCollection()));

        #endregion

        #region Fields

        /// <summary>
        /// Set by SetColorCallback; when non-null, SetColor calls it instead of assigning cloned
        /// fills.
        /// </summary>
        private SetColorDelegate setColorCallback;

        /// <summary>
        /// True while a legend refresh is queued on the dispatcher, so repeated requests collapse
        /// into one.
        /// </summary>
        private bool updateLegend;

        /// <summary>
        /// Reentrancy guard: in the Ranges modes, setting MinValue and MaxValue re-enters
        /// SetRangeCollection through the property callback, and this flag makes those nested calls
        /// do nothing.
        /// </summary>
        private bool setupRanges;

        /// <summary>
        /// Fill collection the brush helpers read from; CreateShapeFill points it at the shape or
        /// highlight collection before each calculation.
        /// </summary>
        private MapShapeFillCollection currentCollection;

        /// <summary>
        /// Which brush of each MapShapeFill the brush helpers read, Fill or Stroke;
        /// CalculateMapShapeFill switches it before each call.
        /// </summary>
        private DependencyProperty brushProperty;

        /// <summary>
        /// Per-range color positions for shape fills, rebuilt by CalculateColorSteps and indexed by
        /// range number in CreateShapeFill.
        /// </summary>
        private GradientColorDef[] shapeFillSteps;

        /// <summary>
        /// Same as shapeFillSteps but built from HighlightFillCollection.
        /// </summary>
        private GradientColorDef[] highlightSteps;

        /// <summary>
        /// Ranges used for lookup; generated modes clear and refill it, while the Ranges modes keep
        /// the user's entries and only recolor them.
        /// </summary>
        private MapRangeCollection rangeCollection = new MapRangeCollection();

        #endregion

        /// <summary>
        /// Publishes the public identifiers of the two read-only properties from their keys.
        /// </summary>
        static ColorMeasureScale()
        {
            ShapeFillCollectionProperty = ShapeFillCollectionPropertyKey.DependencyProperty;
            HighlightFillCollectionProperty = HighlightFillCollectionPropertyKey.DependencyProperty;
        }

        public ColorMeasureScale()
        {
            // Gives this instance its own fill collections; the handlers below attach to these
            // exact instances and to the range list, so edits to any of them rebuild the ranges.
            this.SetValue(ColorMeasureScale.ShapeFillCollectionPropertyKey, new MapShapeFillCollection());
            this.SetValue(ColorMeasureScale.HighlightFillCollectionPropertyKey, new MapShapeFillCollection());

            this.rangeCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(this.RangeCollectionChanged);
            this.ShapeFillCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(this.ShapeFillCollectionChanged);
            this.HighlightFillCollection.CollectionChanged += new NotifyCollectionChangedEventHandler(this.HighlightFillCollectionChanged);
        }

        #region Properties

        public string ExtendedPropertyName
        {
            get { return (string)this.GetValue(ColorMeasureScale.ExtendedPropertyNameProperty); }
            set { this.SetValue(ColorMeasureScale.ExtendedPropertyNameProperty, value); }
        }

        /// <summary>
        /// False while Prepare runs, true once it has raised PrepareCompleted.
        /// </summary>
        public bool IsPrepared { get; set; }

        public bool ResetOnItemsChanged { get; set; }

        /// <summary>
        /// Fixed flags reported to the map layer; this class never reads them itself.
        /// </summary>
        public ColorizerUsageMode UsageMode
        {
            get
            {
                return ColorizerUsageMode.Separately
                    | ColorizerUsageMode.ResetOnItemsChanged
                    | ColorizerUsageMode.NewItemReset
                    | ColorizerUsageMode.ProvidesRanges;
            }
        }

        public MapShapeFillCollection ShapeFillCollection
        {
            get { return (MapShapeFillCollection)this.GetValue(ColorMeasureScale.ShapeFillCollectionProperty); }
        }

        public MapShapeFillCollection HighlightFillCollection
        {
            get { return (MapShapeFillCollection)this.GetValue(ColorMeasureScale.HighlightFillCollectionProperty); }
        }

        public double MaxValue
        {
            get { return (double)this.GetValue(ColorMeasureScale.MaxValueProperty); }
            set { this.SetValue(ColorMeasureScale.MaxValueProperty, value); }
        }

        public double MinValue
        {
            get { return (double)this.GetValue(ColorMeasureScale.MinValueProperty); }
            set { this.SetValue(ColorMeasureScale.MinValueProperty, value); }
        }

        public ColorScaleMode Mode
        {
            get { return (ColorScaleMode)this.GetValue(ColorMeasureScale.ModeProperty); }
            set { this.SetValue(ColorMeasureScale.ModeProperty, value); }
        }

        /// <summary>
        /// The live list: in the Ranges modes adding or removing entries recolors them, while in
        /// other modes it is regenerated, so user edits are lost on the next rebuild.
        /// </summary>
        public MapRangeCollection RangeCollection
        {
            get { return this.rangeCollection; }
        }

        public IRangeDistribution RangeDistribution
        {
            get { return (IRangeDistribution)this.GetValue(ColorMeasureScale.RangeDistributionProperty); }
            set { this.SetValue(ColorMeasureScale.RangeDistributionProperty, value); }
        }

        /// <summary>
        /// Count mode produces nothing for 0 or less, and CalculateColorSteps then sizes the tables
        /// as 1.
        /// </summary>
        public int TickMarkCount
        {
            get { return (int)this.GetValue(ColorMeasureScale.TickMarkCountProperty); }
            set { this.SetValue(ColorMeasureScale.TickMarkCountProperty, value); }
        }

        /// <summary>
        /// Width of each range in Step mode; while it is NaN, Step mode produces no ranges.
        /// </summary>
        public double TickMarkStep
        {
            get { return (double)this.GetValue(ColorMeasureScale.TickMarkStepProperty); }
            set { this.SetValue(ColorMeasureScale.TickMarkStepProperty, value); }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Uses the current ranges without recomputing bounds; if no ranges exist, every shape is
        /// skipped.
        /// </summary>
        public void Colorize(IEnumerable<object> shapes)
        {
            this.SetColorByExtendedData(shapes, this.ExtendedPropertyName, false);
        }

        /// <summary>
        /// Returns the range's fill itself, not a clone, or null when no range contains the value;
        /// values outside the bounds get the first or last range's fill.
        /// </summary>
        public MapShapeFill GetColorByValue(double value)
        {
            MapShapeFill shapeFill = null;

            MapRange range = this.GetRangeByValue(value);

            if (range != null)
            {
                shapeFill = range.ShapeFill;
            }

            return shapeFill;
        }

        /// <summary>
        /// Shapes without a numeric value are ignored; if none has one, the infinities survive and
        /// both bounds stay as they were. Example: values 3, NaN and 7 set MinValue 3 and MaxValue
        /// 7, and each assignment rebuilds the ranges.
        /// </summary>
        public void SetScaleRangeByExtendedData(IEnumerable<object> shapes, string propertyName)
        {
            double minValue = double.PositiveInfinity;
            double maxValue = double.NegativeInfinity;

            double value;
            foreach (var shape in shapes)
            {
                value = GetValue(shape, propertyName);

                if (!double.IsNaN(value))
                {
                    minValue = Math.Min(minValue, value);
                    maxValue = Math.Max(maxValue, value);
                }
            }

            if (!double.IsInfinity(minValue))
            {
                this.MinValue = minValue;
            }

            if (!double.IsInfinity(maxValue))
            {
                this.MaxValue = maxValue;
            }
        }

        public void Prepare(IEnumerable<object> shapes)
        {
            // Cleared first so anything reading it during the rebuilds below sees an unprepared
            // state.
            this.IsPrepared = false;

            double oldMinValue, oldMaxValue;
            // Runs only when a bound is unset. The data scan sets both bounds, then any bound that
            // was already set is put back, so a fixed MinValue with a NaN MaxValue keeps its
            // minimum and takes only the maximum from the data.
            if (double.IsNaN(this.MinValue) || double.IsNaN(this.MaxValue))
            {
                oldMinValue = this.MinValue;
                oldMaxValue = this.MaxValue;

                // Get minimum and maximum values from dataset
                this.SetScaleRangeByExtendedData(shapes, this.ExtendedPropertyName);

                if (!double.IsNaN(oldMinValue))
                {
                    this.MinValue = oldMinValue;
                }

                if (!double.IsNaN(oldMaxValue))
                {
                    this.MaxValue = oldMaxValue;
                }
            }


            // PrepareCompleted fires before IsPrepared turns true, so its handlers still see
            // false.
            ShapeColorizerEventArgs args = new ShapeColorizerEventArgs(shapes);
            this.OnPrepareCompleted(args);
            this.IsPrepared = true;

            this.StartUpdateLegend();
        }

        public void SetColor(IExtendedData item)
        {
            this.SetColor(item, this.ExtendedPropertyName);
        }

        public void SetColorByExtendedData(IEnumerable<object> shapes, string propertyName)
        {
            this.SetColorByExtendedData(shapes, propertyName, false);
        }

        public void SetColorByExtendedData(IEnumerable<object> shapes, string propertyName, bool autoRange)
        {
            // autoRange recomputes both bounds from these same shapes before coloring them.
            if (autoRange)
            {
                this.SetScaleRangeByExtendedData(shapes, propertyName);
            }

            foreach (var shape in shapes)
            {
                // A false return means the value fell in no range; that shape keeps its current
                // fills and the loop carries on either way.
                if (!this.SetColor(shape, propertyName))
                {
                    continue;
                }
            }
        }

        public void SetColorCallback(SetColorDelegate colorCallback)
        {
            this.setColorCallback = colorCallback;
        }

        #endregion

        #region Events

        public event EventHandler<ShapeColorizerEventArgs> PrepareCompleted;

        public event EventHandler UpdateLegend;

        #endregion

        #region Protected overrides

        protected virtual void OnPrepareCompleted(ShapeColorizerEventArgs args)
        {
            if (this.PrepareCompleted != null)
            {
                this.PrepareCompleted(this, args);
            }
        }

        /// <summary>
        /// Raised from the dispatcher action queued by StartUpdateLegend, not directly by rebuilds;
        /// the event args are null.
        /// </summary>
        protected virtual void OnUpdateLegend()
        {
            if (this.UpdateLegend != null)
            {
                this.UpdateLegend(this, null);
            }
        }
        #endregion

        #region Calculate Gradient Step

        /// <summary>
        /// Calculate an instant color when gradient.
        /// </summary>
        /// <param name="firstColor">The first color.</param>
        /// <param name="secondColor">The second color.</param>
        /// <param name="stepCount">The count of the steps..</param>
        /// <param name="stepNumber">The step number in which the color is.</param>
        /// <returns>Returns the calculated color.</returns>
        private static Color CalculateInstantGradientColor(Color firstColor, Color secondColor, double stepCount, double stepNumber)
        {
            // Each channel, alpha included, moves independently by the same fraction
            // stepNumber/stepCount.
            return new Color()
            {
                A = CalculateColorStep(firstColor.A, secondColor.A, stepCount, stepNumber),
                R = CalculateColorStep(firstColor.R, secondColor.R, stepCount, stepNumber),
                G = CalculateColorStep(firstColor.G, secondColor.G, stepCount, stepNumber),
                B = CalculateColorStep(firstColor.B, secondColor.B, stepCount, stepNumber),
            };
        }

        /// <summary>
        /// Moves firstColor toward secondColor by stepNumber/stepCount of their difference,
        /// branching on direction so the byte difference stays non-negative. Example: 40 to 200 at
        /// step 1 of 4 gives 40 + 40 = 80, and 200 to 40 gives 200 - 40 = 160. Convert.ToByte
        /// rounds any fractional part to a whole value.
        /// </summary>
        private static byte CalculateColorStep(byte firstColor, byte secondColor, double stepCount, double stepNumber)
        {
            byte finalColor = firstColor;

            if (firstColor < secondColor)
            {
                finalColor = (byte)(finalColor + Convert.ToByte((secondColor - firstColor) * (stepNumber / stepCount)));
            }
            else
            {
                finalColor = (byte)(finalColor - Convert.ToByte((firstColor - secondColor) * (stepNumber / stepCount)));
            }

            return Convert.ToByte(finalColor);
        }

        /// <summary>
        /// Fills one GradientColorDef per range. With two or more colors and more ranges than
        /// colors, the ranges are split into segments between neighboring colors. Example with 10
        /// ranges and 3 colors: ranges 0-2 go from color 0 toward color 1 at 0/3, 1/3 and 2/3;
        /// ranges 3-8 go from color 1 toward color 2 at 0/6 to 5/6; range 9 is color 2 alone.
        /// </summary>
        private static void CalculateColorSteps(GradientColorDef[] steps, ICollection colors)
        {
            int iterator = 0;
            int colorNumber = 0;
            int realStepCount = 0;

            for (int i = 0; i < steps.Length; i++)
            {
                if (colors.Count > 1 && steps.Length > colors.Count)
                {
                    // iterator marks the first range of the next segment; reaching it starts a new
                    // color pair.
                    if (iterator == i)
                    {
                        // Segment size is ranges divided by colors, rounded away from zero, so 10
                        // over 3 gives 3.
                        int reversedFractionalStepCount = (int)MathExt.Round(steps.Length / (decimal)colors.Count, MathExt.MidpointRounding.AwayFromZero);
                        colorNumber++;

                        // True unless exactly as many ranges remain as colors, in which case each
                        // remaining range gets its own color.
                        if (colors.Count - colorNumber + 1 != steps.Length - i)
                        {
                            // While more than two colors remain, the segment gets the rounded
                            // average size; otherwise this is the last blended segment and it
                            // takes every remaining range but the final one.
                            if (colors.Count - colorNumber + 1 > 2)
                            {
                                realStepCount = reversedFractionalStepCount;
                            }
                            else
                            {
                                realStepCount = steps.Length - i - 1;
                            }

                            // Keeps a segment at least one range long when the remainder would
                            // give zero or less.
                            realStepCount = Math.Max(realStepCount, 1);
                        }
                        else
                        {
                            realStepCount = 1;
                        }

                        iterator += realStepCount;
                    }
                    else
                    {
                        // Inside a segment, the size is copied from the previous range.
                        realStepCount = steps[i - 1].Stops;
                    }
                }
                else
                {
                    // With one color, or with no more ranges than colors, range i takes color i
                    // unblended; surplus colors go unused, and ranges past the last color are
                    // clamped in CalculateInstantMultipleColorsGradientCount.
                    realStepCount = 1;
                    colorNumber++;
                }

                // StopNumber is i - iterator + realStepCount, the position within the current
                // segment, because iterator already points one past the segment's end.
                steps[i] = new GradientColorDef
                {
                    // -1, because the index of the first element is zero.
                    ColorNumber = colorNumber - 1,
                    Stops = realStepCount,
                    StopNumber = (realStepCount == 1) ? 0 : i - iterator + realStepCount
                };
            }
        }

        /// <summary>
        /// When the range's start color is the last one (or past it), the index is clamped and that
        /// color comes back unchanged; otherwise ColorNumber's color is blended toward ColorNumber
        /// + 1.
        /// </summary>
        private static Color CalculateInstantMultipleColorsGradientCount(int stepNumber, ColorCollection colors, GradientColorDef[] steps)
        {
            int stepCount = steps[stepNumber].Stops;
            int gradientStepNumber = steps[stepNumber].StopNumber;
            int colorNumber = steps[stepNumber].ColorNumber;

            if (colorNumber >= colors.Count - 1)
            {
                colorNumber = colors.Count - 1;
                return CalculateInstantGradientColor(colors[colorNumber], colors[colorNumber], stepCount, gradientStepNumber);
            }

            return CalculateInstantGradientColor(colors[colorNumber], colors[colorNumber + 1], stepCount, gradientStepNumber);
        }

        /// <summary>
        /// Linear interpolation between two doubles. Example: 0.2 to 0.8 at step 1 of 3 gives 0.4.
        /// </summary>
        private static double CalculateOffsetStep(double firstOffset, double secondOffset, int stepCount, int stepNumber)
        {
            double offset = firstOffset;

            if (firstOffset < secondOffset)
            {
                offset += (secondOffset - firstOffset) * stepNumber / stepCount;
            }
            else
            {
                offset -= (firstOffset - secondOffset) * stepNumber / stepCount;
            }

            return offset;
        }
        #endregion

        /// <summary>
        /// Counts the characters after the '.' in the invariant-culture text of value, so 2.75
        /// gives 2 and 40 gives 0.
        /// </summary>
        private static int CountDecimalPlaces(double value)
        {
            string text = value.ToString(CultureInfo.InvariantCulture);
            int decimalPointPosition = text.IndexOf(".");
            if (decimalPointPosition > -1)
            {
                return text.Substring(decimalPointPosition + 1).Length;
            }

            return 0;
        }

        #region helpers

        /// <summary>
        /// Returns NaN for anything that is not IExtendedData or that has no value under
        /// propertyName.
        /// </summary>
        private static double GetValue(object element, string propertyName)
        {
            double value = double.NaN;
            IExtendedData extendedElement = element as IExtendedData;
            if (extendedElement != null && extendedElement.ExtendedData != null)
            {
                object extendedValue = extendedElement.ExtendedData.GetValue(propertyName);
                if (extendedValue != null)
                {
                    try
                    {
                        // Convert.ChangeType with the invariant culture is tried first. If it
                        // throws, double.TryParse with NumberStyles.Any gets a second chance, so
                        // text such as "(12)" fails the first attempt but parses as -12.
                        object convertedValue = Convert.ChangeType(extendedValue, typeof(double), CultureInfo.InvariantCulture);
                        value = (double)convertedValue;
                    }
                    catch
                    {
                        if (!double.TryParse(extendedValue.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture,
                            out value))
                        {
                            value = double.NaN;
                        }
                    }
                }
            }
            return value;
        }

        /// <summary>
        /// Every measure property shares this callback, so each single property change rebuilds all
        /// ranges and fills.
        /// </summary>
        private static void OnMeasurePropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs e)
        {
            var scale = source as ColorMeasureScale;
            scale.SetRangeCollection();
        }

        /// <summary>
        /// Clones the fills so each shape owns its own and later edits to one shape or range do not
        /// reach the others; a null range fill leaves the shape's current one in place.
        /// </summary>
        private static void SetColor(object item, MapRange range)
        {
            IColorable colorableElement = item as IColorable;

            if (colorableElement != null && range != null)
            {
                if (range.ShapeFill != null)
                    colorableElement.ShapeFill = range.ShapeFill.Clone();

                if (range.HighlightFill != null)
                    colorableElement.HighlightFill = range.HighlightFill.Clone();
            }
        }

        /// <summary>
        /// Also returns true when the shape has no numeric value, leaving it unchanged; only a
        /// value that matches no range returns false.
        /// </summary>
        private bool SetColor(object item, string propertyName)
        {
            double value = GetValue(item, propertyName);
            if (!double.IsNaN(value))
            {
                MapRange selectedRange = this.GetRangeByValue(value);

                if (selectedRange != null)
                {
                    if (setColorCallback != null)
                    {
                        setColorCallback(item, selectedRange.ShapeFill, selectedRange.HighlightFill);
                    }
                    else
                    {
                        SetColor(item, selectedRange);
                    }
                }
                else
                {
                    // A value with no matching range returns false, and the caller moves on to
                    // the next shape.
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Values below MinValue clamp to the first range and values above MaxValue to the last.
        /// Otherwise the first range with MinValue &lt;= value &lt;= MaxValue wins, so a value on a
        /// shared boundary goes to the lower range. While either bound is NaN, both comparisons are
        /// false and only the scan applies.
        /// </summary>
        private MapRange GetRangeByValue(double value)
        {
            if (value < this.MinValue)
            {
                return this.rangeCollection[0];
            }

            if (value > this.MaxValue)
            {
                return this.rangeCollection[this.rangeCollection.Count - 1];
            }

            for (int i = 0; i < this.rangeCollection.Count; i++)
            {
                if (value >= this.rangeCollection[i].MinValue && value <= this.rangeCollection[i].MaxValue)
                {
                    return this.rangeCollection[i];
                }
            }

            return null;
        }

        /// <summary>
        /// The first fill's brush under brushProperty decides the brush kind for the whole
        /// collection; if that fill has none, the result is null even when later fills have one.
        /// Brushes other than solid, linear and radial also give null.
        /// </summary>
        private Brush CalculateInstantBrush(int stepNumber, GradientColorDef[] steps)
        {
            if (this.currentCollection.Count == 0)
            {
                return null;
            }
            Brush firstShape = this.currentCollection[0].GetValue(this.brushProperty) as Brush;
            if (firstShape == null)
            {
                return null;
            }
            string brushType = firstShape.GetType().Name;

            // Throws before any blending if another brush in the collection has a different type.
            this.VerifyBrushTypesMatch(brushType);
            switch (brushType)
            {
                case "SolidColorBrush":
                    return this.CalculateInstantSolidColorBrush(stepNumber, steps);
                case "LinearGradientBrush":
                    return this.CalculateInstantLinearGradientBrush(stepNumber, steps);
                case "RadialGradientBrush":
                    return this.CalculateInstantRadialGradientBrush(stepNumber, steps);
            }
            return null;
        }

        /// <summary>
        /// Compares by type name and skips fills with no brush under brushProperty; the argument
        /// name reports whichever collection currentCollection points at.
        /// </summary>
        private void VerifyBrushTypesMatch(string brushTypeName)
        {
            foreach (MapShapeFill shapeFill in this.currentCollection)
            {
                Brush brush = shapeFill.GetValue(this.brushProperty) as Brush;
                if (brush != null && brush.GetType().Name != brushTypeName)
                {
                    string argumentName;
                    if (this.currentCollection == this.ShapeFillCollection)
                    {
                        argumentName = "ShapeFillCollection";
                    }
                    else
                    {
                        argumentName = "HighlightFillCollection";
                    }
                    throw new ArgumentException("Types of Brushes do not match", argumentName);
                }
            }
        }

        private void SetRangeCollection()
        {
            // Generated modes start from an empty list; the Ranges modes keep the user's entries.
            if (this.Mode != ColorScaleMode.Ranges && this.Mode != ColorScaleMode.RangesPredefinedColors)
            {
                this.rangeCollection.Clear();
            }

            switch (this.Mode)
            {
                case ColorScaleMode.Auto:
                    // Auto needs both bounds and at least one fill. Example: MinValue 0, MaxValue
                    // 100 and TickMarkCount 10 give a width of 10 and ten ranges.
                    if (!double.IsNaN(this.MinValue) && !double.IsNaN(this.MaxValue) && this.ShapeFillCollection.Count != 0)
                    {
                        double tickMarkStep = (this.MaxValue - this.MinValue) / Convert.ToDouble(this.TickMarkCount);
                        this.CalculateRangesByTickMarkCount(tickMarkStep);
                    }
                    break;
                case ColorScaleMode.Count:
                    // Same as Auto, but also produces nothing for a TickMarkCount of 0 or less.
                    if (!double.IsNaN(this.MinValue) && !double.IsNaN(this.MaxValue) && this.TickMarkCount > 0 && this.ShapeFillCollection.Count != 0)
                    {
                        double tickMarkStep = (this.MaxValue - this.MinValue) / Convert.ToDouble(this.TickMarkCount);
                        this.CalculateRangesByTickMarkCount(tickMarkStep);
                    }
                    break;
                case ColorScaleMode.Step:
                    // Step mode also needs TickMarkStep.
                    if (!double.IsNaN(this.MinValue) && !double.IsNaN(this.MaxValue) && !double.IsNaN(this.TickMarkStep) && this.ShapeFillCollection.Count != 0)
                    {
                        this.CalculateRangesByTickMarkStep();
                    }
                    break;
                case ColorScaleMode.Ranges:
                case ColorScaleMode.RangesPredefinedColors:
                    if (!this.setupRanges)
                    {
                        this.setupRanges = true;
                        if (this.RangeCollection.Count > 0)
                        {
                            // Bounds come from the ranges ordered by MaxValue: MinValue from the
                            // range with the smallest maximum, MaxValue from the largest maximum.
                            IEnumerable<MapRange> ranges = from range in this.RangeCollection
                                                           orderby range.MaxValue
                                                           select range;
                            this.MinValue = ranges.First().MinValue;
                            this.MaxValue = ranges.Last().MaxValue;
                        }
                        // Recolors the user ranges in place once the bounds are final.
                        this.CalculateFillForRanges();
                        this.setupRanges = false;
                    }
                    break;
            }

            // User ranges keep their own maximum; only generated ranges are snapped, so the
            // largest data value still matches the last range in GetRangeByValue.
            if (this.rangeCollection.Count > 0 && this.Mode != ColorScaleMode.Ranges && this.Mode != ColorScaleMode.RangesPredefinedColors)
            {
                // To prevent calculation mismatch using the tick count mode
                this.rangeCollection[this.rangeCollection.Count - 1].MaxValue = this.MaxValue;
            }
            // Runs in every mode, even when nothing was generated; StartUpdateLegend merges
            // repeated calls.
            this.StartUpdateLegend();
        }

        /// <summary>
        /// Sizes both step tables to the number of ranges the current mode will create, and must
        /// run before CreateShapeFill. In Step mode, a span of 100 with TickMarkStep 30 gives
        /// (int)3.33 + 1 = 4, matching ranges that start at 0, 30, 60 and 90, the last clipped to
        /// 100.
        /// </summary>
        private void CalculateColorSteps()
        {
            int stepMaxValue;

            if (this.Mode == ColorScaleMode.Step)
            {
                stepMaxValue = (int)((MaxValue - MinValue) / TickMarkStep) + 1;
            }
            else if (this.Mode == ColorScaleMode.Ranges || this.Mode == ColorScaleMode.RangesPredefinedColors)
            {
                stepMaxValue = this.RangeCollection.Count;
            }
            else
            {
                stepMaxValue = this.TickMarkCount > 0 ? this.TickMarkCount : 1;
            }

            this.shapeFillSteps = new GradientColorDef[stepMaxValue];
            this.highlightSteps = new GradientColorDef[stepMaxValue];

            ColorMeasureScale.CalculateColorSteps(this.shapeFillSteps, this.ShapeFillCollection);
            ColorMeasureScale.CalculateColorSteps(this.highlightSteps, this.HighlightFillCollection);
        }

        /// <summary>
        /// Walks from MinValue in steps of TickMarkStep while still below MaxValue, clipping the
        /// last range to MaxValue; equal bounds produce no ranges.
        /// </summary>
        private void CalculateRangesByTickMarkStep()
        {
            this.CalculateColorSteps();

            double tickMarkStep = this.TickMarkStep;

            int iterator = 0;
            for (double min = this.MinValue; min < this.MaxValue; min += tickMarkStep)
            {
                MapRange currentRange = new MapRange();
                currentRange.MinValue = min;
                currentRange.MaxValue = currentRange.MinValue + tickMarkStep;

                if (currentRange.MaxValue > this.MaxValue)
                {
                    currentRange.MaxValue = this.MaxValue;
                }

                this.CreateShapeFill(currentRange, iterator++);
                this.rangeCollection.Add(currentRange);
            }
        }

        /// <summary>
        /// Without a distribution, this builds TickMarkCount ranges of equal width. With one, the
        /// distribution decides the ranges, and each range gets the fill for its index in the order
        /// returned.
        /// </summary>
        private void CalculateRangesByTickMarkCount(double tickMarkStep)
        {
            this.CalculateColorSteps();

            if (this.RangeDistribution == null)
            {
                int stepMaxValue = this.TickMarkCount;

                for (int iterator = 0; iterator < stepMaxValue; iterator++)
                {
                    MapRange currentRange = new MapRange();
                    currentRange.MinValue = this.MinValue + (iterator * tickMarkStep);
                    currentRange.MaxValue = currentRange.MinValue + tickMarkStep;

                    if (currentRange.MaxValue > this.MaxValue)
                    {
                        currentRange.MaxValue = this.MaxValue;
                    }

                    this.CreateShapeFill(currentRange, iterator);
                    this.rangeCollection.Add(currentRange);
                }
            }
            else
            {
                IEnumerable<MapRange> ranges = this.RangeDistribution.Create(this.MinValue, this.MaxValue, this.TickMarkCount);

                int iterator = 0;
                foreach (MapRange currentRange in ranges)
                {
                    this.CreateShapeFill(currentRange, iterator);
                    this.rangeCollection.Add(currentRange);
                    iterator++;
                }
            }
        }

        /// <summary>
        /// Does nothing while either bound is NaN. In RangesPredefinedColors the user's ranges keep
        /// the fills they came with; otherwise their fills are replaced by index, range i taking
        /// step i of the generated sequence.
        /// </summary>
        private void CalculateFillForRanges()
        {
            if (!double.IsNaN(this.MinValue) && !double.IsNaN(this.MaxValue))
            {
                // Neither maxDecimalPlaces nor min is read further down this method.
                int maxDecimalPlaces = Math.Max(ColorMeasureScale.CountDecimalPlaces(MinValue), ColorMeasureScale.CountDecimalPlaces(MaxValue));
                double min = maxDecimalPlaces >= 0 ? Math.Pow(10, maxDecimalPlaces) : 1;
                min = Math.Max(1, min);

                if (this.Mode != ColorScaleMode.RangesPredefinedColors)
                {
                    this.CalculateColorSteps();
                    
                    for (int iterator = 0; iterator < this.RangeCollection.Count; iterator++)
                    {
                        MapRange currentRange = this.RangeCollection[iterator];
                        
                        this.CreateShapeFill(currentRange, iterator);
                    }
                }
            }
        }

        /// <summary>
        /// Each fill starts as a clone of the first entry in its collection, so properties not
        /// computed here come from that entry; Fill, Stroke and StrokeThickness are then replaced.
        /// currentCollection is left pointing at the last collection used.
        /// </summary>
        private void CreateShapeFill(MapRange range, int iterator)
        {
            if (this.ShapeFillCollection.Count > 0)
            {
                this.currentCollection = this.ShapeFillCollection;
                MapShapeFill shapeColor = range.ShapeFill = this.currentCollection[0].Clone();
                this.CalculateMapShapeFill(iterator, shapeColor, this.shapeFillSteps);
            }

            if (this.HighlightFillCollection.Count > 0)
            {
                this.currentCollection = this.HighlightFillCollection;
                MapShapeFill highlightColor = range.HighlightFill = this.currentCollection[0].Clone();
                this.CalculateMapShapeFill(iterator, highlightColor, this.highlightSteps);
            }
        }

        /// <summary>
        /// brushProperty is switched before each CalculateInstantBrush call because the brush
        /// helpers read that field rather than taking it as an argument.
        /// </summary>
        private void CalculateMapShapeFill(int iterator, MapShapeFill fill, GradientColorDef[] steps)
        {
            this.brushProperty = MapShapeFill.FillProperty;
            fill.Fill = this.CalculateInstantBrush(iterator, steps);

            this.brushProperty = MapShapeFill.StrokeProperty;
            fill.Stroke = this.CalculateInstantBrush(iterator, steps);

            fill.StrokeThickness = this.CalculateStrokeThickness(iterator, steps);
        }

        /// <summary>
        /// Blends only the fills that hold a SolidColorBrush under brushProperty, indexing their
        /// colors through the step table.
        /// </summary>
        private Brush CalculateInstantSolidColorBrush(int stepNumber, GradientColorDef[] steps)
        {
            ColorCollection colorCollection = new ColorCollection();

            foreach (MapShapeFill shapeFill in this.currentCollection)
            {
                SolidColorBrush solidBrush = shapeFill.GetValue(this.brushProperty) as SolidColorBrush;

                if (solidBrush != null)
                {
                    colorCollection.Add(solidBrush.Color);
                }
            }

            Color calculatedColor = CalculateInstantMultipleColorsGradientCount(stepNumber, colorCollection, steps);

            return new SolidColorBrush(calculatedColor);
        }

        /// <summary>
        /// Geometry and opacity are interpolated first, which also finds the largest stop count;
        /// shorter source brushes are then padded so that stop i can be read from every brush.
        /// </summary>
        private Brush CalculateInstantLinearGradientBrush(int stepNumber, GradientColorDef[] steps)
        {
            int max;

            LinearGradientBrush linearGradientBrush = this.CalculateLinearGradientBrush(stepNumber, out max);
            this.CreateAdditionalTransparentStops(max);
            this.CalculateInstantGradientStops(max, stepNumber, linearGradientBrush, steps);

            return linearGradientBrush;
        }

        /// <summary>
        /// For each stop index, collects that stop's color and offset from every gradient brush and
        /// blends them: colors through the step table, offsets through
        /// CalculateInstantMultipleOffsetCount.
        /// </summary>
        private void CalculateInstantGradientStops(int max, int stepNumber, GradientBrush gradientBrush, GradientColorDef[] steps)
        {
            for (int i = 0; i < max; i++)
            {
                ObservableCollection<double> offsetCollection = new ObservableCollection<double>();
                ColorCollection colorCollection = new ColorCollection();

                foreach (MapShapeFill shapeFill in this.currentCollection)
                {
                    GradientBrush gradientBrushFromCollection = shapeFill.GetValue(this.brushProperty) as GradientBrush;

                    if (gradientBrushFromCollection != null)
                    {
                        colorCollection.Add(gradientBrushFromCollection.GradientStops[i].Color);
                        offsetCollection.Add(gradientBrushFromCollection.GradientStops[i].Offset);
                    }
                }

                GradientStop gradientStopFromItem = new GradientStop();
                gradientStopFromItem.Color = ColorMeasureScale.CalculateInstantMultipleColorsGradientCount(stepNumber, colorCollection, steps);
                gradientStopFromItem.Offset = this.CalculateInstantMultipleOffsetCount(stepNumber, offsetCollection);

                // creating resulting brush
                gradientBrush.GradientStops.Add(gradientStopFromItem);
            }
        }

        /// <summary>
        /// Modifies the brushes held in the fill collection in place, appending transparent white
        /// stops at offset 2, past the usual 0 to 1 range, until none has fewer than max stops.
        /// </summary>
        private void CreateAdditionalTransparentStops(int max)
        {
            foreach (MapShapeFill shapeFill in this.currentCollection)
            {
                GradientBrush gradientBrush = shapeFill.GetValue(this.brushProperty) as GradientBrush;

                if (gradientBrush != null && gradientBrush.GradientStops.Count < max)
                {
                    for (int i = gradientBrush.GradientStops.Count; i <= max; i++)
                    {
                        GradientStop newGradientStop = new GradientStop();
                        newGradientStop.Color = Color.FromArgb(0, 255, 255, 255);
                        newGradientStop.Offset = 2;
                        gradientBrush.GradientStops.Add(newGradientStop);
                    }
                }
            }
        }

        /// <summary>
        /// Collects opacity and the start and end points from every LinearGradientBrush in the
        /// collection and interpolates each coordinate separately; max returns the largest stop
        /// count among them.
        /// </summary>
        private LinearGradientBrush CalculateLinearGradientBrush(int stepNumber, out int max)
        {
            LinearGradientBrush resultLinearGradientBrush = new LinearGradientBrush();

            ObservableCollection<double> opacityCollection = new ObservableCollection<double>();
            ObservableCollection<double> startPointXOffsetCollection = new ObservableCollection<double>();
            ObservableCollection<double> startPointYOffsetCollection = new ObservableCollection<double>();
            ObservableCollection<double> endPointXOffsetCollection = new ObservableCollection<double>();
            ObservableCollection<double> endPointYOffsetCollection = new ObservableCollection<double>();

            max = 0;
            foreach (MapShapeFill fill in this.currentCollection)
            {
                LinearGradientBrush itemLinearGradientBrush = fill.GetValue(this.brushProperty) as LinearGradientBrush;

                if (itemLinearGradientBrush != null)
                {
                    if (itemLinearGradientBrush.GradientStops.Count > max)
                    {
                        max = itemLinearGradientBrush.GradientStops.Count;
                    }

                    opacityCollection.Add(itemLinearGradientBrush.Opacity);

                    startPointXOffsetCollection.Add(itemLinearGradientBrush.StartPoint.X);
                    startPointYOffsetCollection.Add(itemLinearGradientBrush.StartPoint.Y);
                    endPointXOffsetCollection.Add(itemLinearGradientBrush.EndPoint.X);
                    endPointYOffsetCollection.Add(itemLinearGradientBrush.EndPoint.Y);
                }
            }

            Point startPoint = new Point(
                this.CalculateInstantMultipleOffsetCount(stepNumber, startPointXOffsetCollection),
                this.CalculateInstantMultipleOffsetCount(stepNumber, startPointYOffsetCollection));

            Point endPoint = new Point(
                this.CalculateInstantMultipleOffsetCount(stepNumber, endPointXOffsetCollection),
                this.CalculateInstantMultipleOffsetCount(stepNumber, endPointYOffsetCollection));

            resultLinearGradientBrush.StartPoint = startPoint;
            resultLinearGradientBrush.EndPoint = endPoint;
            resultLinearGradientBrush.Opacity = this.CalculateInstantMultipleOffsetCount(stepNumber, opacityCollection);

            return resultLinearGradientBrush;
        }

        private Brush CalculateInstantRadialGradientBrush(int stepNumber, GradientColorDef[] steps)
        {
            int max;

            RadialGradientBrush radialGradientBrush = this.CalculateRadialGradientBrush(stepNumber, out max);
            this.CreateAdditionalTransparentStops(max);
            this.CalculateInstantGradientStops(max, stepNumber, radialGradientBrush, steps);

            return radialGradientBrush;
        }

        /// <summary>
        /// Same as CalculateLinearGradientBrush but for center, RadiusX, RadiusY and opacity of
        /// each RadialGradientBrush.
        /// </summary>
        private RadialGradientBrush CalculateRadialGradientBrush(int stepNumber, out int max)
        {
            RadialGradientBrush resultRadialGradientBrush = new RadialGradientBrush();

            ObservableCollection<double> startPointXOffset = new ObservableCollection<double>();
            ObservableCollection<double> startPointYOffset = new ObservableCollection<double>();
            ObservableCollection<double> radiusXOffset = new ObservableCollection<double>();
            ObservableCollection<double> radiusYOffset = new ObservableCollection<double>();
            ObservableCollection<double> opacityCollection = new ObservableCollection<double>();

            max = 0;
            foreach (MapShapeFill fill in this.currentCollection)
            {
                RadialGradientBrush itemRadialGradientBrush = fill.GetValue(this.brushProperty) as RadialGradientBrush;

                if (itemRadialGradientBrush != null)
                {
                    if (itemRadialGradientBrush.GradientStops.Count > max)
                    {
                        max = itemRadialGradientBrush.GradientStops.Count;
                    }

                    startPointXOffset.Add(itemRadialGradientBrush.Center.X);
                    startPointYOffset.Add(itemRadialGradientBrush.Center.Y);
                    radiusXOffset.Add(itemRadialGradientBrush.RadiusX);
                    radiusYOffset.Add(itemRadialGradientBrush.RadiusY);
                    opacityCollection.Add(itemRadialGradientBrush.Opacity);
                }
            }

            Point center = new Point();
            center.X = this.CalculateInstantMultipleOffsetCount(stepNumber, startPointXOffset);
            center.Y = this.CalculateInstantMultipleOffsetCount(stepNumber, startPointYOffset);

            resultRadialGradientBrush.Center = center;
            resultRadialGradientBrush.RadiusX = CalculateInstantMultipleOffsetCount(stepNumber, radiusXOffset);
            resultRadialGradientBrush.RadiusY = CalculateInstantMultipleOffsetCount(stepNumber, radiusYOffset);
            resultRadialGradientBrush.Opacity = CalculateInstantMultipleOffsetCount(stepNumber, opacityCollection);

            return resultRadialGradientBrush;
        }

        /// <summary>
        /// Interpolates one per-brush number across the fills, using a step count chosen by mode
        /// rather than the step table: TickMarkCount in Auto and Count, span over TickMarkStep in
        /// Step, 10 otherwise. Example: Count mode, TickMarkCount 10 and offsets 0, 0.5 and 1 give
        /// 5 steps per pair; step 7 blends 0.5 toward 1 by 2/5, giving 0.7, and step 10 or more
        /// returns 1.
        /// </summary>
        private double CalculateInstantMultipleOffsetCount(int stepNumber, ObservableCollection<double> offsetCollection)
        {
            int stepCount = DefaultTickMarkCount;
            switch (this.Mode)
            {
                case ColorScaleMode.Auto:
                case ColorScaleMode.Count:
                    stepCount = this.TickMarkCount;
                    break;
                case ColorScaleMode.Step:
                    // Truncates toward zero. A span smaller than TickMarkStep gives 0, and step
                    // below is then kept at least 1.
                    stepCount = (int)((this.MaxValue - this.MinValue) / this.TickMarkStep);
                    break;
            }

            int step;
            // With a single value, currentOffset can never be below 0, the last index, so that
            // value comes back unchanged.
            if (offsetCollection.Count == 1)
            {
                step = stepCount;
            }
            else
            {
                // Integer division spreads stepCount evenly between adjacent samples. Example: 10
                // steps over 3 offsets gives 5 steps per pair. If there are more offsets than
                // stepCount, step would be 0, so it is raised to 1 below.
                step = stepCount / (offsetCollection.Count - 1);
            }

            step = Math.Max(step, 1);
            int currentOffset = stepNumber / step;

            if (currentOffset >= offsetCollection.Count - 1)
            {
                return offsetCollection[offsetCollection.Count - 1];
            }

            return CalculateOffsetStep(offsetCollection[currentOffset], offsetCollection[currentOffset + 1], step, stepNumber - (step * currentOffset));
        }

        /// <summary>
        /// Interpolates StrokeThickness between neighboring entries of currentCollection using the
        /// range's segment size from the step table. Example: step 2 with Stops 3 gives entry 0
        /// moved 2/3 of the way toward entry 1; an index at or past the last entry uses the last
        /// thickness.
        /// </summary>
        private double CalculateStrokeThickness(int stepNumber, GradientColorDef[] steps)
        {
            MapShapeFillCollection collection = this.currentCollection;
            int stepCount = steps[stepNumber].Stops;

            int xOffset = stepNumber / stepCount;
            int yOffset = xOffset + 1;

            if (xOffset >= collection.Count - 1)
            {
                yOffset = xOffset = collection.Count - 1;
            }

            double step = stepNumber - (stepCount * xOffset);

            double strokeThickness = this.currentCollection[xOffset].StrokeThickness;

            double secondStrokeThickness = this.currentCollection[yOffset].StrokeThickness;

            if (strokeThickness < secondStrokeThickness)
            {
                strokeThickness += (secondStrokeThickness - strokeThickness) * step / stepCount;
            }
            else
            {
                strokeThickness -= (strokeThickness - secondStrokeThickness) * step / stepCount;
            }

            return strokeThickness;
        }

        #endregion

        #region Event Handlers

        private void HighlightFillCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetRangeCollection();
        }

        private void ShapeFillCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            this.SetRangeCollection();
        }

        /// <summary>
        /// Only the Ranges modes rebuild on list changes. Generated modes clear and add to this
        /// list themselves, and reacting to that would restart the rebuild from inside itself.
        /// </summary>
        private void RangeCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.Mode == ColorScaleMode.Ranges || this.Mode == ColorScaleMode.RangesPredefinedColors)
            {
                this.SetRangeCollection();
            }
        }

        /// <summary>
        /// The flag stays set until the queued action runs, so any number of calls before then
        /// raise UpdateLegend only once. It is cleared before raising, so a handler that causes
        /// another rebuild queues a fresh refresh.
        /// </summary>
        private void StartUpdateLegend()
        {
            if (!this.updateLegend)
            {
                this.updateLegend = true;

                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.updateLegend = false;
                    this.OnUpdateLegend();
                }));
            }
        }
        #endregion

        /// <summary>
        /// Decimal rounding with a choice of midpoint rule.
        /// </summary>
        private static class MathExt
        {
            public enum MidpointRounding
            {
                /// <summary>
                /// Rounds to the even.
                /// </summary>
                ToEven = 0,

                /// <summary>
                /// Rounds away from zero.
                /// </summary>
                AwayFromZero = 1,
            }

            /// <summary>
            /// Rounds the specified decimal.
            /// </summary>
            /// <param name="d">The decimal.</param>
            /// <param name="mode">The mode.</param>
            public static decimal Round(decimal d, MidpointRounding mode)
            {
                return Round(d, 0, mode);
            }

            /// <summary>
            /// Rounds the specified decimal.
            /// </summary>
            /// <param name="d">The decimal.</param>
            /// <param name="decimals">The number of decimals.</param>
            /// <param name="mode">The mode.</param>
            public static decimal Round(decimal d, int decimals, MidpointRounding mode)
            {
                if (MidpointRounding.ToEven == mode)
                {
                    return decimal.Round(d, decimals);
                }

                // MidpointRounding.AwayFromZero:
                decimal power10 = Convert.ToDecimal(Math.Pow(10, decimals));
                int i = Math.Sign(d);
                return decimal.Truncate(d * power10 + 0.5M * i) / power10;
            }
        }
    }
}
