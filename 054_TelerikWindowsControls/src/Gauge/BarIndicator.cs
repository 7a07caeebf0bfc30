/*
 * Draws a gauge bar whose fill follows the gauge's ranges, and exposes dependency properties for
 * its start and end width, range color mode, gradient orientation and smoothing. Changes to the
 * width, orientation or smoothing properties only re-measure through IndicatorHelper. A change of
 * RangeColorMode first removes the temporary paths of the old mode, then refreshes the range and
 * re-measures. The bar and empty template paths are looked up lazily and cached until ResetTheme.
 * BuildProportionalBrush draws range segments as tagged Path elements inserted at the front of the
 * bar path's parent Grid, and ClearTempPathes removes them by that tag. UsesRangesColor handles
 * the other modes by setting Background to a mixed solid color, a two-range linear gradient or a
 * proportional gradient.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Shapes;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represents RadGauge's Bar indicator.
    /// </summary>
    [System.Windows.TemplatePart(Name = "PART_BarPath", Type = typeof(System.Windows.Shapes.Path))]
    [System.Windows.TemplatePart(Name = "PART_EmptyPath", Type = typeof(System.Windows.Shapes.Path))]
    public class BarIndicator : InteractiveIndicator
    {
        /// <summary>
        /// Identifies the <see cref="EmptyFill"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EmptyFillProperty = DependencyProperty.Register(
            "EmptyFill", typeof(Brush), typeof(BarIndicator), new PropertyMetadata(new SolidColorBrush(Colors.Transparent)));

        /// <summary>
        /// Identifies the <see cref="EndWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EndWidthProperty = DependencyProperty.Register(
            "EndWidth", typeof(double), typeof(BarIndicator), new PropertyMetadata(double.NaN, AppearanceChangedHandler));

        /// <summary>
        /// Identifies the <see cref="StartWidth"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StartWidthProperty = DependencyProperty.Register(
            "StartWidth", typeof(double), typeof(BarIndicator), new PropertyMetadata(0.1, AppearanceChangedHandler));

        /// <summary>
        /// Identifies the <see cref="RangeColorGradientOrientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeColorGradientOrientationProperty = DependencyProperty.Register(
            "RangeColorGradientOrientation", typeof(RangeColorGradientOrientation), typeof(BarIndicator), 
            new PropertyMetadata(RangeColorGradientOrientation.Center, AppearanceChangedHandler));

        /// <summary>
        /// Identifies the <see cref="RangeColorMode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeColorModeProperty = DependencyProperty.Register(
            "RangeColorMode", typeof(RangeColorMode), typeof(BarIndicator), new PropertyMetadata(RangeColorMode.Default, RangeColorModeChangedHandler));

        /// <summary>
        /// Identifies the <see cref="RangeColorSmoothing"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RangeColorSmoothingProperty = DependencyProperty.Register(
            "RangeColorSmoothing", typeof(double), typeof(BarIndicator), new PropertyMetadata(0d, AppearanceChangedHandler));

        /// <summary>
        /// Identifies the <see cref="StrokeThickness"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
                 "StrokeThickness", typeof(double), typeof(BarIndicator), new PropertyMetadata(1.0));

        /// <summary>
        /// The name of the BarPart template child.
        /// </summary>
        private const string BarPartName = "PART_BarPath";

        /// <summary>
        /// The name of the EmptyPart template child.
        /// </summary>
        private const string EmptyPartName = "PART_EmptyPath";

        /// <summary>
        /// Tag that marks the Paths made by CreateTempPath; ClearTempPathes removes leading Grid
        /// children carrying it, so template children must never carry this tag.
        /// </summary>
        private const string TempPathId = "TempPath";

        /// <summary>
        /// Cached template parts; filled on first access of BarPath and EmptyPath, and set back to
        /// null by ResetTheme so the next access queries the new template.
        /// </summary>
        private System.Windows.Shapes.Path barPart;
        private System.Windows.Shapes.Path emptyPart;

        /// <summary>
        /// Initializes static members of the <see cref="BarIndicator"/> class.
        /// </summary>
        static BarIndicator()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(BarIndicator), new FrameworkPropertyMetadata(typeof(BarIndicator)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BarIndicator"/> class.
        /// </summary>
        public BarIndicator()
        {
        }

        /// <summary>
        /// Gets or sets the brush which is used to fill the Bar Indicator when it is empty, which means that it is not displaying a value.
        /// </summary>
        /// <remarks>
        /// The default value is a completely transparent brush. 
        /// You can change the value to solid color or gradient to fill the Indicator when there is no value to display.
        /// </remarks>
        /// <value>A Brush instance, which will be used to fill the Bar Indicator when it is empty.</value>
        public Brush EmptyFill
        {
            get
            {
                return (Brush)this.GetValue(BarIndicator.EmptyFillProperty);
            }

            set
            {
                this.SetValue(BarIndicator.EmptyFillProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the end width of the BarIndicator.
        /// </summary>
        /// <remarks>
        /// If this property is not set, indicator's width stays the same across the whole bar.
        /// If set StartWidth property defines the width of the bar at the beginning. 
        /// By default, EndWidth property is not set.
        /// </remarks>
        /// <value>A double, which represents the end width of the BarIndicator.</value>
        public double EndWidth
        {
            get
            {
                return (double)this.GetValue(EndWidthProperty);
            }

            set
            {
                this.SetValue(EndWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the gradient orientation when indicator uses gradient brushes.
        /// </summary>
        /// <value>A RangeColorGradientOrientation instance, which specifies how gradient transitions between ranges.</value>
        public RangeColorGradientOrientation RangeColorGradientOrientation
        {
            get
            {
                return (RangeColorGradientOrientation)this.GetValue(RangeColorGradientOrientationProperty);
            }

            set
            {
                this.SetValue(RangeColorGradientOrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the smoothing coefficient for gradient brushes.
        /// </summary>
        /// <value>A double value between 0 and 1, which specifies the sharpness of gradient transitions between ranges.</value>
        public double RangeColorSmoothing
        {
            get
            {
                return (double)this.GetValue(RangeColorSmoothingProperty);
            }

            set
            {
                this.SetValue(RangeColorSmoothingProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the width of the BarIndicator at start.
        /// </summary>
        /// <value>A double, which represents the width of the BarIndicator at start.</value>
        public double StartWidth
        {
            get
            {
                return (double)this.GetValue(StartWidthProperty);
            }

            set
            {
                this.SetValue(StartWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RangeColorMode property.
        /// </summary>
        /// <value>
        /// A RangeColorMode which defines if indicator has inside or outside range colors or uses non range color at all.
        /// Default value is Default.
        /// </value>
        public RangeColorMode RangeColorMode
        {
            get
            {
                return (RangeColorMode)this.GetValue(RangeColorModeProperty);
            }

            set
            {
                this.SetValue(RangeColorModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets StrokeThickness property.
        /// </summary>
        /// <value>
        /// A double which represents the StrokeThickness of an indicator. 
        /// Default value is 1.
        /// </value>
        public double StrokeThickness
        {
            get
            {
                return (double)this.GetValue(BarIndicator.StrokeThicknessProperty);
            }

            set
            {
                this.SetValue(BarIndicator.StrokeThicknessProperty, value);
            }
        }
        /// <summary>
        /// Looks PART_BarPath up on first use; if the template is not applied yet or the part is
        /// not a Path, null is returned and not cached, so a later access tries again.
        /// </summary>
        internal System.Windows.Shapes.Path BarPath
        {
            get
            {
                if (this.barPart == null)
                {
                    this.barPart = this.GetTemplateChild(BarPartName) as System.Windows.Shapes.Path;
                }

                return this.barPart;
            }
        }

        /// <summary>
        /// Same lazy lookup as BarPath, for PART_EmptyPath, with the same retry when the lookup
        /// yields null.
        /// </summary>
        internal System.Windows.Shapes.Path EmptyPath
        {
            get
            {
                if (this.emptyPart == null)
                {
                    this.emptyPart = this.GetTemplateChild(EmptyPartName) as System.Windows.Shapes.Path;
                }

                return this.emptyPart;
            }
        }

        /// <summary>
        /// Resets the InteractiveIndicator theme to the default one.
        /// </summary>
        public override void ResetTheme()
        {
            base.ResetTheme();
            // Dropping the cached parts matters because a new theme brings a new template; keeping
            // them would make later geometry land on paths that are no longer shown.
            this.barPart = null;
            this.emptyPart = null;
        }

        /// <summary>
        /// Removes the segment paths left by a proportional brush mode; only ProportionalBrush and
        /// ProportionalLastRangesBrush create them, so any other old mode leaves the Grid
        /// untouched, as does a missing template or a bar path whose parent is not a Grid.
        /// </summary>
        internal static void ClearBarTempPathes(BarIndicator indicator, RangeColorMode oldMode)
        {
            if (indicator != null && indicator.Template != null)
            {
                if (oldMode == RangeColorMode.ProportionalBrush || oldMode == RangeColorMode.ProportionalLastRangesBrush)
                {
                    if (indicator.BarPath != null)
                    {
                        var grid = indicator.BarPath.Parent as Grid;
                        if (grid != null)
                        {
                            ClearTempPathes(grid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Needs an owning scale; with a range group and a Grid parent it draws one segment path
        /// per range up to Value, and without a group it draws a single bar on the path itself. A
        /// group with no ranges up to Value leaves both the path and any earlier segments as they
        /// were.
        /// </summary>
        internal void BuildProportionalBrush(System.Windows.Shapes.Path path)
        {
            var scale = ScaleObject.GetOwner(this);
            if (scale != null)
            {
                var group = ScaleObject.GetRangeGroup(this);
                var grid = path.Parent as Grid;

                if (grid != null && group != null)
                {
                    var ranges = group.GetRangesOrderByMax(this.Value, false);

                    if (ranges.Count > 0)
                    {
                        // The bar path's own geometry is emptied because the visible shape now
                        // comes from the segment paths inserted in front of it.
                        path.Data = null;
                        ClearTempPathes(grid);

                        if (RangeColorMode == RangeColorMode.ProportionalLastRangesBrush)
                        {
                            this.BiuldProportionalLastRangesBrush(scale, ranges, grid);
                        }
                        else
                        {
                            this.BiuldProportionalBrush(scale, ranges, grid);
                        }
                    }
                }
                else if (group == null)
                {
                    // The grid may be null here, which BiuldDefaultPath allows for by skipping the
                    // cleanup.
                    this.BiuldDefaultPath(scale, path, grid);
                }
            }

        }

        /// <summary>
        /// Sets Background from the ranges according to RangeColorMode; nothing happens without a
        /// range group, and the two proportional brush modes leave Background alone because their
        /// colors come from the segment paths' Fill bindings.
        /// </summary>
        internal void UsesRangesColor()
        {
            var group = ScaleObject.GetRangeGroup(this);
            if (group != null)
            {
                switch (this.RangeColorMode)
                {
                    case RangeColorMode.ProportionalBrush:
                    case RangeColorMode.ProportionalLastRangesBrush:
                        break;
                    case RangeColorMode.MixedColor:
                        // MixRangesColor reads ranges[1] when there are two or more entries and
                        // mixes toward ranges[0].
                        var ranges = group.GetLastRangesByValue(this.Value);

                        if (ranges.Count == 0)
                        {
                            break;
                        }

                        this.MixRangesColor(ranges, this.Value);
                        break;

                    case RangeColorMode.ProportionalGradient:
                    case RangeColorMode.ProportionalLastRangesGradient:
                        // Both proportional gradient modes share one builder, which checks
                        // RangeColorMode itself to tell them apart.
                        this.BuildProportionalGradient(group, this.Value);
                        break;

                    case RangeColorMode.VerticalGradient:
                    case RangeColorMode.HorizontalGradient:
                        var r = group.GetLastRangesByValue(this.Value);
                        // BuildGradient indexes ranges[0], so an empty list must not reach it.
                        if (r.Count != 0)
                        {
                            this.BuildGradient(r, this.Value);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs with the old mode so segment paths of a proportional brush mode are removed when
        /// leaving it, before the range refresh and re-measure draw for the new mode.
        /// </summary>
        protected static void RangeColorModeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var indicator = source as BarIndicator;
            RangeColorMode oldMode = (RangeColorMode)eventArgs.OldValue;
            ClearBarTempPathes(indicator, oldMode);
            IndicatorHelper.RefreshRange(indicator);
            IndicatorHelper.MeasureIndicator(indicator);
        }
        /// <summary>
        /// Width, orientation and smoothing changes only need a new measure, which redraws the bar
        /// with the new values.
        /// </summary>
        private static void AppearanceChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var indicator = source as BarIndicator;
            IndicatorHelper.MeasureIndicator(indicator);
        }

        /// <summary>
        /// Adds one stop in the range's color at the given offset; the range's IndicatorBackground
        /// must be a SolidColorBrush, since only its Color is read.
        /// </summary>
        private static void AddBarGradientStop(GradientBrush brush, GaugeRange range, double offset)
        {
            var gradientStop = new GradientStop();
            gradientStop.Color = (range.IndicatorBackground as SolidColorBrush).Color;
            gradientStop.Offset = offset;

            brush.GradientStops.Add(gradientStop);
        }
        /// <summary>
        /// Moves each channel from color toward colorToMix by the fraction sensitivity, truncating
        /// toward zero; for example R 200 toward 100 at 0.25 gives 200 + (int)(-25) = 175. Results
        /// are capped at 255.
        /// </summary>
        private static Color MixColors(Color color, Color colorToMix, double sensitivity)
        {
            int a = color.A + (int)((colorToMix.A - color.A) * sensitivity);
            a = a > 255 ? 255 : a;

            int r = color.R + (int)((colorToMix.R - color.R) * sensitivity);
            r = r > 255 ? 255 : r;

            int g = color.G + (int)((colorToMix.G - color.G) * sensitivity);
            g = g > 255 ? 255 : g;

            int b = color.B + (int)((colorToMix.B - color.B) * sensitivity);
            b = b > 255 ? 255 : b;

            return Color.FromArgb((byte)a, (byte)r, (byte)g, (byte)b);
        }

        /// <summary>
        /// Removes children from index 0 for as long as the first child is a Path tagged
        /// TempPathId, which works because segment paths are always inserted at the front; the
        /// first child left must be a Path, such as the bar part, for the loop to end.
        /// </summary>
        private static void ClearTempPathes(Grid grid)
        {
            var path = grid.Children[0] as Path;
            while (path.Tag is string && (string)path.Tag == BarIndicator.TempPathId)
            {
                grid.Children.RemoveAt(0);
                path = grid.Children[0] as Path;
            }
        }

        private static Path CreateTempPath()
        {
            // The tag is what lets ClearTempPathes tell these paths apart from the template's own
            // children.
            return new Path { Tag = TempPathId };
        }

        /// <summary>
        /// Draws at most the last two ranges of the list. With one range it spans from scale.Min to
        /// the smaller of Value and that range's Max. With more, the last range is drawn from its
        /// own Min, and the one before it, inserted at index 0 and so placed behind, spans from
        /// scale.Min to its Max. For example, if the list ends with 30–60 and 60–100 and Value is
        /// 70, 60–70 lies on top of 0–60.
        /// </summary>
        private void BiuldProportionalLastRangesBrush(ScaleBase scale, List<GaugeRange> ranges, Grid grid)
        {
            var path = CreateTempPath();
            grid.Children.Insert(0, path);

            var range = ranges[ranges.Count - 1];
            if (ranges.Count == 1)
            {
                this.SetBarPathGeometry(scale, path, scale.Min, this.Value > range.Max ? range.Max : this.Value, range);
                return;
            }

            this.SetBarPathGeometry(scale, path, range.Min, this.Value > range.Max ? range.Max : this.Value, range);

            path = CreateTempPath();
            grid.Children.Insert(0, path);
            range = ranges[ranges.Count - 2];
            this.SetBarPathGeometry(scale, path, scale.Min, this.Value > range.Max ? range.Max : this.Value, range);
        }

        /// <summary>
        /// Inserts one segment path per range at increasing indices, so list order is z-order with
        /// later ranges on top, all ahead of the template children. Each segment runs from
        /// range.Min to the smaller of Value and range.Max; for example a 30–60 range with Value 45
        /// covers 30–45.
        /// </summary>
        private void BiuldProportionalBrush(ScaleBase scale, List<GaugeRange> ranges, Grid grid)
        {
            var index = 0;
            foreach (var range in ranges)
            {
                var path = CreateTempPath();
                grid.Children.Insert(index, path);
                index++;

                this.SetBarPathGeometry(scale, path, range.Min, this.Value > range.Max ? range.Max : this.Value, range);
            }
        }

        /// <summary>
        /// Removes any segment paths and draws the whole bar from scale.Min to Value on the given
        /// path; with no range, no Fill binding is set.
        /// </summary>
        private void BiuldDefaultPath(ScaleBase scale, Path path, Grid grid)
        {
            if (grid != null)
            {
                ClearTempPathes(grid);
            }

            this.SetBarPathGeometry(scale, path, scale.Min, this.Value, null);
        }

        /// <summary>
        /// delta is how far Value has moved through ranges[1], divided by that range's mix
        /// sensitivity and capped at 1. For example, with ranges[1] at 40–80, Value 50 and
        /// sensitivity 0.5, delta is (10 / 40) / 0.5 = 0.5. A single range or a sensitivity of zero
        /// or less keeps delta at 0.
        /// </summary>
        private void BuildGradient(List<GaugeRange> ranges, double value)
        {
            double delta = 0;
            GaugeRange range;
            if (ranges.Count > 1)
            {
                range = ranges[1];
                if (range.IndicatorColorMixSensitivity <= 0)
                {
                    delta = 0;
                }
                else
                {
                    delta = (value - range.Min) / (range.Max - range.Min) / range.IndicatorColorMixSensitivity;
                }

                if (delta > 1)
                {
                    delta = 1;
                }
            }

            // At either end of the blend no gradient is needed; the range's own brush object is
            // assigned to Background.
            if (delta == 0 || delta == 1)
            {
                if (ranges.Count > 1)
                {
                    this.Background = ranges[1].IndicatorBackground;
                    return;
                }

                this.Background = ranges[0].IndicatorBackground;
                return;
            }

            // Any other delta gives a two-color linear gradient whose direction follows the mode
            // and whose stops follow RangeColorGradientOrientation.
            var linearGradientBrush = this.CreateLinearGradientBrush();
            this.BuildGradientBrush(linearGradientBrush, ranges, delta);

            this.Background = linearGradientBrush;
        }

        /// <summary>
        /// Places the stops for the orientation; this is only reached with two or more ranges,
        /// since delta is 0 otherwise. Top or Left puts ranges[0] at 0 and ranges[1] from 1 - delta
        /// on, so delta 0.5 is solid from the middle. Bottom or Right mirrors this.
        /// </summary>
        private void BuildGradientBrush(LinearGradientBrush brush, List<GaugeRange> ranges, double delta)
        {
            var range = ranges[1];
            switch (RangeColorGradientOrientation)
            {
                case RangeColorGradientOrientation.Top:
                case RangeColorGradientOrientation.Left:
                    AddBarGradientStop(brush, ranges[0], 0);
                    AddBarGradientStop(brush, range, 1 - delta);
                    break;

                case RangeColorGradientOrientation.Bottom:
                case RangeColorGradientOrientation.Right:
                    AddBarGradientStop(brush, range, delta);
                    AddBarGradientStop(brush, ranges[0], 1d);
                    break;

                case RangeColorGradientOrientation.Center:
                    // Center scales delta by 0.375, so the band of ranges[1] around the middle is
                    // at most 0.75 wide; delta 0.5 gives stops at 0.3125 and 0.6875.
                    delta *= 0.375;
                    AddBarGradientStop(brush, ranges[0], 0d);
                    AddBarGradientStop(brush, range, 0.5 - delta);
                    AddBarGradientStop(brush, range, 0.5 + delta);
                    AddBarGradientStop(brush, ranges[0], 1d);
                    break;

                case RangeColorGradientOrientation.Edges:
                    // Edges halves delta and puts ranges[1] at both ends with ranges[0] in the
                    // middle; delta 0.5 gives ranges[1] stops at 0.25 and 0.75.
                    delta *= 0.5;
                    AddBarGradientStop(brush, range, 0 + delta);
                    AddBarGradientStop(brush, ranges[0], 0.5d);
                    AddBarGradientStop(brush, range, 1 - delta);
                    break;
            }

        }

        /// <summary>
        /// Offsets are (x - scale.Min) / (value - scale.Min), so the gradient spans from the scale
        /// start to the current value, which is the length of the bar. For example, with Min 0 and
        /// value 80, a 20–50 range gets offsets 0.25 and 0.625 before smoothing moves them inward.
        /// When value equals scale.Min, every offset is 0. Scales that are neither linear nor
        /// radial leave Background unchanged.
        /// </summary>
        private void BuildProportionalGradient(GaugeRangeGroup rangeList, double value)
        {
            var scale = ScaleObject.GetOwner(this);
            var ranges = rangeList.GetRangesOrderByMax(value, true);

            if (scale != null && ranges.Count > 0)
            {
                var min = scale.Min;
                var max = value - min;
                var sensitivity = this.RangeColorSmoothing;
                var linearScale = scale as LinearScale;
                var radialScale = scale as RadialScale;
                GradientBrush brush = null;
                if (linearScale != null)
                {
                    var linearBrush = new LinearGradientBrush();
                    // A vertical scale runs the gradient from bottom to top and a horizontal one
                    // from left to right, matching the direction in which the bar grows.
                    if (linearScale.Orientation == System.Windows.Controls.Orientation.Vertical)
                    {
                        linearBrush.EndPoint = new Point(0.5, 0);
                        linearBrush.StartPoint = new Point(0.5, 1);
                    }
                    else
                    {
                        linearBrush.EndPoint = new Point(1, 0.5);
                        linearBrush.StartPoint = new Point(0, 0.5);
                    }

                    brush = linearBrush;
                }
                else if (radialScale != null)
                {
                    // The radial brush keeps its default center and radius, so offsets are read
                    // outward from the center.
                    brush = new RadialGradientBrush();
                }

                if (brush != null)
                {
                    if (this.RangeColorMode == RangeColorMode.ProportionalLastRangesGradient)
                    {
                        // In this mode the smoothing is quartered and only the last two ranges are
                        // used. The earlier range's upper stop moves down and the last range's
                        // lower stop moves up, which blends the two across their shared edge.
                        sensitivity /= 4;
                        GaugeRange range;
                        double offset;
                        if (ranges.Count > 1)
                        {
                            range = ranges[ranges.Count - 2];
                            offset = max == 0 ? 0 : (range.Min - min) / max;
                            AddBarGradientStop(brush, range, offset);

                            offset = max == 0 ? 0 : (range.Max - min) / max - sensitivity;
                            // Upper stops are capped at 1 because a range's Max can lie beyond the
                            // current value.
                            AddBarGradientStop(brush, range, offset > 1 ? 1 : offset);
                        }

                        range = ranges[ranges.Count - 1];
                        offset = max == 0 ? 0 : (range.Min - min) / max + sensitivity;
                        AddBarGradientStop(brush, range, offset);

                        offset = max == 0 ? 0 : (range.Max - min) / max;
                        AddBarGradientStop(brush, range, offset > 1 ? 1 : offset);
                    }
                    else
                    {
                        // The smoothing is divided by twice the group's WorkCollection count; for
                        // example smoothing 0.4 with 4 ranges moves each stop 0.05 inward.
                        sensitivity = sensitivity / (rangeList.WorkCollection.Count * 2);
                        double offset;
                        foreach (var range in ranges)
                        {
                            offset = max == 0 ? 0 : (range.Min - min) / max + sensitivity;
                            AddBarGradientStop(brush, range, offset);

                            offset = max == 0 ? 0 : (range.Max - min) / max - sensitivity;
                            AddBarGradientStop(brush, range, offset > 1 ? 1 : offset);
                        }
                    }

                    this.Background = brush;
                }
            }
        }
        /// <summary>
        /// Create a new LinearGradientBrush using the orientation of BarIndicator.
        /// </summary>
        private LinearGradientBrush CreateLinearGradientBrush()
        {
            // HorizontalGradient runs from right to left, so offset 0 is at the right edge, and
            // VerticalGradient from bottom to top; any other mode keeps the brush's default
            // direction.
            LinearGradientBrush linearGradientBrush = new LinearGradientBrush();
            switch (this.RangeColorMode)
            {
                case RangeColorMode.HorizontalGradient:
                    linearGradientBrush.EndPoint = new Point(0, 0.5);
                    linearGradientBrush.StartPoint = new Point(1, 0.5);
                    break;
                case RangeColorMode.VerticalGradient:
                    linearGradientBrush.EndPoint = new Point(0.5, 0);
                    linearGradientBrush.StartPoint = new Point(0.5, 1);
                    break;
            }

            return linearGradientBrush;
        }

        /// <summary>
        /// Uses ranges[1] when present, otherwise ranges[0]. The fraction of Value through that
        /// range, divided by its mix sensitivity and capped at 1, is then inverted to become the
        /// weight toward ranges[0]. For example, a 40–80 range with Value 60 and sensitivity 1
        /// gives 0.5, mixing the two colors halfway. A sensitivity of zero or less leaves the
        /// weight at 0, which keeps the plain range color.
        /// </summary>
        private void MixRangesColor(List<GaugeRange> ranges, double value)
        {
            if (ranges.Count == 0)
            {
                return;
            }

            var range = ranges[0];
            if (ranges.Count > 1)
            {
                range = ranges[1];
            }

            double sensitivity = 1;
            if (range.IndicatorColorMixSensitivity > 0)
            {
                sensitivity = (value - range.Min) / (range.Max - range.Min) / range.IndicatorColorMixSensitivity;
                sensitivity = sensitivity > 1 ? 1 : sensitivity;
            }

            sensitivity = 1 - sensitivity;

            // A new brush is built, so the range's own brush is never changed by the mixing.
            var colorBrush = new SolidColorBrush((range.IndicatorBackground as SolidColorBrush).Color);
            if (ranges.Count > 1 && sensitivity > 0)
            {
                colorBrush.Color = MixColors(colorBrush.Color, (ranges[0].IndicatorBackground as SolidColorBrush).Color, sensitivity);
            }

            this.Background = colorBrush;
        }

        /// <summary>
        /// Does nothing until scale.ParentSize is known. It passes the full scale Min and Max with
        /// the indicator's widths, location and offset to the radial or linear geometry builder,
        /// and draws only the min to max segment. Other scale types leave the path unchanged.
        /// </summary>
        private void SetBarPathGeometry(ScaleBase scale, System.Windows.Shapes.Path path, double min, double max, GaugeRange range)
        {
            Geometry geometry = null;

            if (!scale.ParentSize.IsEmpty)
            {
                var radialScale = scale as RadialScale;
                var linearScale = scale as LinearScale;
                BarParameters parameters = new BarParameters
                {
                    EndWidth = this.EndWidth,
                    Location = ScaleObject.GetLocation(this),
                    Max = scale.Max,
                    Min = scale.Min,
                    Offset = ScaleObject.GetOffset(this),
                    StartWidth = this.StartWidth
                };

                if (radialScale != null)
                {
                    var radialBar = new RadialBarGeometry(radialScale, parameters);
                    geometry = radialBar.GetGeometry(min, max);
                }
                else if (linearScale != null)
                {
                    var linearBar = new LinearBarGeometry(linearScale, parameters);
                    geometry = linearBar.GetGeometry(min, max);
                }

                if (geometry != null)
                {
                    path.Data = geometry;

                    if (range != null)
                    {
                        // A binding rather than a copied brush, so later changes to the range's
                        // IndicatorBackground recolor the segment.
                        var binding = new Binding("IndicatorBackground");
                        binding.Source = range;
                        BindingOperations.SetBinding(path, Shape.FillProperty, binding);
                    }
                }
            }
        }
    }
}
