/*
 * Keeps an axis's range, step and label settings as dependency properties and turns them into tick
 * and label positions. Almost every setting's change callback rebuilds both ticks and labels
 * through UpdateTicks and UpdateLabels. The results go into read-only Calculated properties as
 * offsets within Minimum..Maximum. Minor tick values come from an axis scale built from either a
 * positive Step or an interval count derived from ActualLength and TicksDistance. Major ticks are
 * chosen from these by LabelsVisibility and LabelStep, and labels are made only at major ticks.
 * Size changes trigger a rebuild only when Step is zero, since only the length-based path depends
 * on size.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.DataBars;
using Telerik.Windows.Controls.AxisScale;

namespace Telerik.Windows.Controls
{    
    /// <summary>
    /// Represents a base class for the RadDataBar axis.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public abstract class RadDataAxisBase : Control
    {
        /// <summary>
        /// Defaults to 0 and, with Maximum's default of 100, gives a 0..100 range. When either
        /// bound is not a number or Minimum is not below Maximum, every calculated collection is
        /// emptied.
        /// </summary>
        public static readonly DependencyProperty MinimumProperty =
            DependencyProperty.Register("Minimum", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(0d, MinimumPropertyChanged));

        public static readonly DependencyProperty MaximumProperty =
            DependencyProperty.Register("Maximum", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(100d, MaximumPropertyChanged));

        /// <summary>
        /// The origin can become an extra major tick and label, but only when it lies inside the
        /// range.
        /// </summary>
        public static readonly DependencyProperty OriginValueProperty =
            DependencyProperty.Register("OriginValue", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(0d, OriginValuePropertyChanged));

        /// <summary>
        /// Zero, the default, means no fixed step: the tick spacing is then derived from
        /// TicksDistance and the axis length. NaN, infinite and zero steps all take that path.
        /// </summary>
        public static readonly DependencyProperty StepProperty =
            DependencyProperty.Register("Step", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(0d, StepPropertyChanged));

        /// <summary>
        /// The default of 2 makes every second minor tick a major tick. Zero or negative values are
        /// rejected in the callback.
        /// </summary>
        public static readonly DependencyProperty LabelStepProperty =
            DependencyProperty.Register("LabelStep", typeof(int), typeof(RadDataAxisBase),
            new PropertyMetadata(2, LabelStepPropertyChanged));

        /// <summary>
        /// With no default given, the format starts as null and labels are formatted with that null
        /// format.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty =
            DependencyProperty.Register("LabelFormat", typeof(string), typeof(RadDataAxisBase),
            new PropertyMetadata(LabelFormatPropertyChanged));

        public static readonly DependencyProperty LabelsVisibilityProperty =
            DependencyProperty.Register("LabelsVisibility", typeof(DataAxisLabelsVisibility), typeof(RadDataAxisBase),
            new PropertyMetadata(DataAxisLabelsVisibility.All, LabelsVisibilityPropertyChanged));

        /// <summary>
        /// There is no change callback, so changing the style never recomputes ticks or labels.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(RadDataAxisBase),
            new PropertyMetadata());

        /// <summary>
        /// When true, the axis scale is built with the ZeroAlign option instead of None.
        /// </summary>
        public static readonly DependencyProperty IsZeroAlignedProperty =
            DependencyProperty.Register("IsZeroAligned", typeof(bool), typeof(RadDataAxisBase),
            new PropertyMetadata(true, IsZeroAlignedPropertyChanged));

        /// <summary>
        /// These keys are private, so only this class can write the calculated collections; others
        /// read them through the public identifiers below.
        /// </summary>
        private static readonly DependencyPropertyKey CalculatedMinorTicksPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CalculatedMinorTicks", typeof(IEnumerable<double>), typeof(RadDataAxisBase), new PropertyMetadata());

        private static readonly DependencyPropertyKey CalculatedMajorTicksPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CalculatedMajorTicks", typeof(IEnumerable<double>), typeof(RadDataAxisBase), new PropertyMetadata());

        private static readonly DependencyPropertyKey CalculatedLabelInfosPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly(
                "CalculatedLabelInfos", typeof(IEnumerable<DataAxisLabelInfo>), typeof(RadDataAxisBase), new PropertyMetadata());

        /// <summary>
        /// Neither tick length takes part in the tick calculation here and neither has a change
        /// callback.
        /// </summary>
        public static readonly DependencyProperty MinorTickLengthProperty =
            DependencyProperty.Register("MinorTickLength", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(2.0d));

        public static readonly DependencyProperty MajorTickLengthProperty =
            DependencyProperty.Register("MajorTickLength", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(4.0d));

        /// <summary>
        /// The default of 40 pixels is used only when Step is not a positive finite number.
        /// Example: a 200-pixel axis allows 5 intervals.
        /// </summary>
        public static readonly DependencyProperty TicksDistanceProperty =
            DependencyProperty.Register("TicksDistance", typeof(double), typeof(RadDataAxisBase),
            new PropertyMetadata(40.0d, TicksDistancePropertyChanged));

        public static readonly DependencyProperty StrokeProperty =
            DependencyProperty.Register("Stroke", typeof(Brush), typeof(RadDataAxisBase),
            new PropertyMetadata());

        /// <summary>
        /// These public identifiers expose the read-only properties for reading and binding, while
        /// writes still need the private keys.
        /// </summary>
        public static readonly DependencyProperty CalculatedMinorTicksProperty = CalculatedMinorTicksPropertyKey.DependencyProperty;
        public static readonly DependencyProperty CalculatedMajorTicksProperty = CalculatedMajorTicksPropertyKey.DependencyProperty;
        public static readonly DependencyProperty CalculatedLabelInfosProperty = CalculatedLabelInfosPropertyKey.DependencyProperty;

        internal RadDataAxisBase()
        {
            // Size changes can alter the length-based tick count, so the control listens to its
            // own resizing.
            this.SizeChanged += new SizeChangedEventHandler(this.RadDataAxisBaseSizeChanged);
        }

        /// <summary>
        /// Gets or sets the Minimum.
        /// </summary>
        [Description("Gets or sets the Minimum.")]
        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Maximum.
        /// </summary>
        [Description("Gets or sets the Maximum.")]
        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the origin value.
        /// </summary>
        [Description("Gets or sets the origin value.")]
        public double OriginValue
        {
            get { return (double)GetValue(OriginValueProperty); }
            set { SetValue(OriginValueProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Step.
        /// </summary>
        [Description("Gets or sets the Step.")]
        public double Step
        {
            get { return (double)GetValue(StepProperty); }
            set { SetValue(StepProperty, value); }
        }

        /// <summary>
        /// Gets or sets the label step.
        /// </summary>
        [Description("Gets or sets the label step.")]
        public int LabelStep
        {
            get { return (int)GetValue(LabelStepProperty); }
            set { SetValue(LabelStepProperty, value); }
        }

        /// <summary>
        /// Gets or sets the string that is used for formatting the numeric value in the labels.
        /// </summary>
        [Description("Gets or sets the string that is used for formatting the numeric value in the labels.")]
        public string LabelFormat
        {
            get { return (string)GetValue(LabelFormatProperty); }
            set { SetValue(LabelFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the LabelsVisibility.
        /// </summary>
        [Description("Gets or sets the LabelsVisibility.")]
        public DataAxisLabelsVisibility LabelsVisibility
        {
            get { return (DataAxisLabelsVisibility)GetValue(LabelsVisibilityProperty); }
            set { SetValue(LabelsVisibilityProperty, value); }
        }
        
        /// <summary>
        /// Gets or sets the style that is applied to the labels.
        /// </summary>
        [Description("Gets or sets the style that is applied to the labels.")]
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets value that indicates whether the data axis is zero-aligned.
        /// </summary>
        [Description("Gets or sets value that indicates whether the data axis is zero-aligned.")]
        public bool IsZeroAligned
        {
            get { return (bool)GetValue(IsZeroAlignedProperty); }
            set { SetValue(IsZeroAlignedProperty, value); }
        }

        /// <summary>
        /// Gets or sets the length of the minor ticks.
        /// </summary>
        [Description("Gets or sets the length of the minor ticks.")]
        public double MinorTickLength
        {
            get { return (double)GetValue(MinorTickLengthProperty); }
            set { SetValue(MinorTickLengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the length of the major ticks.
        /// </summary>
        [Description("Gets or sets the length of the major ticks.")]
        public double MajorTickLength
        {
            get { return (double)GetValue(MajorTickLengthProperty); }
            set { SetValue(MajorTickLengthProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimal distance (in pixels) between two adjacent ticks. This property has a lower priority than the Step property.
        /// </summary>
        [Description("Gets or sets the minimal distance (in pixels) between two adjacent ticks. This property has a lower priority than the Step property.")]
        public double TicksDistance
        {
            get { return (double)GetValue(TicksDistanceProperty); }
            set { SetValue(TicksDistanceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the stroke of the axis line and ticks.
        /// </summary>
        [Description("Gets or sets the stroke of the axis line and ticks.")]
        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public IEnumerable<double> CalculatedMinorTicks
        {
            get { return (IEnumerable<double>)GetValue(CalculatedMinorTicksProperty); }
        }

        public IEnumerable<double> CalculatedMajorTicks
        {
            get { return (IEnumerable<double>)GetValue(CalculatedMajorTicksProperty); }
        }

        public IEnumerable<DataAxisLabelInfo> CalculatedLabelInfos
        {
            get { return (IEnumerable<DataAxisLabelInfo>)GetValue(CalculatedLabelInfosProperty); }
        }

        /// <summary>
        /// The axis length in pixels, which derived axes supply and which sets the interval count
        /// when no Step is given.
        /// </summary>
        internal abstract double ActualLength { get; }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Snapping the axis line to device pixels keeps a thin line from blurring across two
            // pixel rows.
            Rectangle axisLine = this.FindChildByType<Rectangle>();
            if (axisLine != null)
            {
                axisLine.SnapsToDevicePixels = true;
            }

            // The template is now in place, so the calculated collections are rebuilt for it.
            UpdateTicks();
            UpdateLabels();
        }

        private static void MinimumPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A range bound shifts both tick values and their offsets, so ticks and labels are
            // both rebuilt.
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void MaximumPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void OriginValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // The origin can add a major tick and label, so both are rebuilt.
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void StepPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // A negative step is rejected by throwing. Zero passes and means no fixed step.
            if ((double)e.NewValue < 0)
            {
                throw new InvalidOperationException("Step cannot be negative.");
            }

            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void LabelStepPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Zero must be rejected, because GenerateMajorTickValues takes the index modulo
            // LabelStep and would divide by zero. The old value is restored first. That nested
            // SetValue runs this callback again with the old positive step and rebuilds from it
            // before the exception is raised.
            if ((int)e.NewValue <= 0)
            {
                sender.SetValue(LabelStepProperty, e.OldValue);
                throw new InvalidOperationException("LabelStep must be positive.");
            }

            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void LabelFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            // The format only changes label text, so tick positions are left as they are.
            dataAxisBase.UpdateLabels();
        }

        private static void TicksDistancePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            // The distance changes the interval count, but only on the path without a fixed step.
            // Both are rebuilt regardless.
            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void LabelsVisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Visibility decides which values are major, and the minor list excludes majors, so
            // both lists depend on it.
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private static void IsZeroAlignedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Zero alignment changes the scale options and therefore every tick value.
            RadDataAxisBase dataAxisBase = sender as RadDataAxisBase;

            dataAxisBase.UpdateTicks();
            dataAxisBase.UpdateLabels();
        }

        private void UpdateTicks()
        {
            // Empty lists are published instead of keeping stale ticks from an earlier valid
            // range.
            if (!MathHelper.IsANumber(this.Minimum) || !MathHelper.IsANumber(this.Maximum) || this.Minimum >= this.Maximum)
            {
                this.SetCalculatedMinorTicks(new List<double>());
                this.SetCalculatedMajorTicks(new List<double>());
                return;
            }

            IEnumerable<double> minorTicks = this.GenerateMinorTickValues();
            List<double> majorTicks = this.GenerateMajorTickValues();
            // Major values are removed from the minor values so no position is drawn twice. Except
            // also drops duplicates. Example: minors 0,20,40,60,80,100 and majors 0,40,80,100
            // leave 20 and 60.
            minorTicks = minorTicks.Except(majorTicks);

            List<double> normalizedMinorTicks = new List<double>();
            List<double> normalizedMajorTicks = new List<double>();

            if (this.Minimum < this.Maximum)
            {
                foreach (double tick in minorTicks)
                {
                    // Each raw tick value becomes an offset within Minimum..Maximum, which is what
                    // the axis panels position items by.
                    normalizedMinorTicks.Add(MathHelper.NormalizeAndCoerceValue(tick, this.Minimum, this.Maximum));
                }

                foreach (double tick in majorTicks)
                {
                    normalizedMajorTicks.Add(MathHelper.NormalizeAndCoerceValue(tick, this.Minimum, this.Maximum));
                }
            }
            
            // A new list is stored each time, so the property always sees a different value and
            // notifies bindings.
            this.SetCalculatedMinorTicks(normalizedMinorTicks);
            this.SetCalculatedMajorTicks(normalizedMajorTicks);
        }

        private void UpdateLabels()
        {
            // The same guard as UpdateTicks, so labels and ticks go empty together.
            if (!MathHelper.IsANumber(this.Minimum) || !MathHelper.IsANumber(this.Maximum) || this.Minimum >= this.Maximum)
            {
                this.SetCalculatedLabelInfos(new List<DataAxisLabelInfo>());
                return;
            }

            List<DataAxisLabelInfo> calculatedLabelInfos = new List<DataAxisLabelInfo>();
            if (this.Minimum < this.Maximum)
            {
                // Major tick values are generated again here, independent of UpdateTicks, so
                // labels line up with major ticks.
                List<double> majorTicks = this.GenerateMajorTickValues();
                foreach (double tick in majorTicks)
                {
                    // The offset is normalized while the text keeps the raw value. Example: tick
                    // 50 shows "50" with the offset of 50 within the range.
                    double normalizedValue = MathHelper.NormalizeAndCoerceValue(tick, this.Minimum, this.Maximum);
                    // Label text follows the current thread culture and LabelFormat.
                    string labelText = FormatHelper.Format(tick, this.LabelFormat, System.Threading.Thread.CurrentThread.CurrentCulture);
                    calculatedLabelInfos.Add(new DataAxisLabelInfo() { LabelText = labelText, Offset = normalizedValue });
                }
            }

            this.SetCalculatedLabelInfos(calculatedLabelInfos);
        }

        private List<double> GenerateMajorTickValues()
        {
            if(this.Maximum <= this.Minimum)
            {
                return new List<double>();
            }

            // None yields no major ticks, so every scale tick stays minor and no labels appear.
            if(this.LabelsVisibility == DataAxisLabelsVisibility.None)
            {
                return new List<double>();
            }

            // Inclusive bounds here, so an origin equal to Minimum or Maximum still gets its
            // single label.
            if (this.LabelsVisibility == DataAxisLabelsVisibility.OriginValueOnly)
            {
                if(this.Minimum <= this.OriginValue && this.OriginValue <= this.Maximum)
                {
                    return new List<double>() { this.OriginValue };
                }
                return new List<double>();
            }

            if(this.LabelsVisibility == DataAxisLabelsVisibility.FirstAndLastOnly)
            {
                // Only the two range ends become major, and the minor list drops exactly these
                // two.
                return new List<double>() { this.Minimum, this.Maximum };
            }

            if (this.LabelsVisibility == DataAxisLabelsVisibility.FirstLastAndOriginValueOnly)
            {
                // Strict bounds here, so an origin equal to an end is not listed twice.
                if(this.Minimum < this.OriginValue && this.OriginValue < this.Maximum)
                {
                    return new List<double>() { this.Minimum, this.OriginValue, this.Maximum };
                }
                return new List<double>() { this.Minimum, this.Maximum };
            }

            // The remaining settings pick every LabelStep-th scale tick, starting from the first.
            IList<double> minorTicks = this.GenerateMinorTickValues();
                                    
            List<double> result = new List<double>();

            for(int i = 0;i < minorTicks.Count;i++)
            {
                // Example: ticks 0,10,...,100 with LabelStep 3 keep indices 0,3,6,9, which are
                // 0,30,60,90.
                if(i % this.LabelStep == 0)
                {
                    result.Add(minorTicks[i]);
                }
            }
            
            // An origin strictly inside the range that no picked tick hits exactly is inserted.
            // Comparison is exact double equality. Example: origin 15 among majors 0,20,40 adds
            // 15.
            if(this.Minimum < this.OriginValue && this.OriginValue < this.Maximum && !result.Contains(this.OriginValue))
            {
                if(this.LabelsVisibility == DataAxisLabelsVisibility.All || 
                    this.LabelsVisibility == DataAxisLabelsVisibility.FirstLastAndOriginValueOnly ||
                    this.LabelsVisibility == DataAxisLabelsVisibility.OriginValueOnly)
                {
                    result.Add(this.OriginValue);
                }
            }

            // The range end always gets a major tick. In the LabelStep 3 example, 100 is appended
            // after 90.
            if (!result.Contains(this.Maximum))
            {
                result.Add(this.Maximum);
            }

            // Sorting puts an appended origin back into order. Example: 0,20,40,15,100 becomes
            // 0,15,20,40,100.
            result.Sort();
            return result;
        }

        private IList<double> GenerateMinorTickValues()
        {
            if (this.Maximum <= this.Minimum)
            {
                return new List<double>();
            }

            AxisScaleOptions axisScaleOptions = this.GetAxisScaleOptions();

            AxisScale.AxisScale scale;

            // Only a positive finite Step counts as defined. Zero, NaN and infinity fall back to
            // the length-based count.
            bool isStepDefined = this.Step > 0 && !double.IsNaN(this.Step) && !double.IsInfinity(this.Step);

            if (isStepDefined)
            {
                // Both range ends are passed as included, and ZeroAlign is applied when set.
                scale = AxisScale.AxisScaleBuilder.CreateScaleByStep(this.Minimum, true, this.Maximum, true, this.Step, axisScaleOptions);
            }
            else
            {
                // Interval count is the axis length divided by the minimum tick distance, rounded
                // up. Example: 210 / 40 = 5.25, which gives 6.
                int maxIntervalsCount = (int)Math.Ceiling(this.ActualLength / this.TicksDistance);
                // Before layout ActualLength is 0, which gives 0 intervals. This raises it to 1,
                // so the scale still has at least one interval.
                maxIntervalsCount = maxIntervalsCount > 0 ? maxIntervalsCount : 1;

                scale = AxisScaleBuilder.CreateScaleByMaxIntervalsCount(this.Minimum, true, this.Maximum, true, maxIntervalsCount, axisScaleOptions);
            }
            return scale.Ticks;
        }

        private AxisScaleOptions GetAxisScaleOptions()
        {
            AxisScaleOptions axisScaleOptions = this.IsZeroAligned ? AxisScaleOptions.ZeroAlign : AxisScaleOptions.None;
            return axisScaleOptions;
        }

        private void SetCalculatedMinorTicks(IEnumerable<double> value)
        {
            this.SetValue(CalculatedMinorTicksPropertyKey, value);
        }

        private void SetCalculatedMajorTicks(IEnumerable<double> value)
        {
            this.SetValue(CalculatedMajorTicksPropertyKey, value);
        }

        private void SetCalculatedLabelInfos(IEnumerable<DataAxisLabelInfo> value)
        {
            this.SetValue(CalculatedLabelInfosPropertyKey, value);
        }

        private void RadDataAxisBaseSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // With a fixed Step the ticks do not depend on size, so a resize is ignored unless
            // Step is zero.
            if (Step == 0)
            {
                UpdateTicks();
                UpdateLabels();
            }
        }
    }
}
