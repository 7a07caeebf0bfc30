using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.DataBars;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a Data Bar - visual indicator, which utilizes the length of the bars in the bar as data representation.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    public sealed class RadDataBar : RadDataBarBase
    {
        /// <summary>
        /// Identifies the Value dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(double), typeof(RadDataBar), new PropertyMetadata(0.0d, ValuePropertyChanged));

        /// <summary>
        /// Identifies the BarLeftPercent dependency property.
        /// </summary>
        public static readonly DependencyProperty BarLeftPercentProperty;
        /// <summary>
        /// Read-only properties are set only through their keys by the private Set methods below;
        /// the public identifiers are filled in from the keys in the static constructor.
        /// </summary>
        private static readonly DependencyPropertyKey BarLeftPercentPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("BarLeftPercent", typeof(double), typeof(RadDataBar), new PropertyMetadata(0.0d));

        /// <summary>
        /// Identifies the BarRightPercent dependency property.
        /// </summary>
        public static readonly DependencyProperty BarRightPercentProperty;
        private static readonly DependencyPropertyKey BarRightPercentPropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("BarRightPercent", typeof(double), typeof(RadDataBar), new PropertyMetadata(0.0d));
        
        /// <summary>
        /// Identifies the LabelText dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTextProperty;
        private static readonly DependencyPropertyKey LabelTextPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("LabelText", typeof(string), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the AppliedLabelMargin dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedLabelMarginProperty;
        private static readonly DependencyPropertyKey AppliedLabelMarginPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("AppliedLabelMargin", typeof(Thickness), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifiers the LabelFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelFormatProperty =
            DependencyProperty.Register("LabelFormat", typeof(string), typeof(RadDataBar), new PropertyMetadata(LabelFormatPropertyChanged));

        /// <summary>
        /// Identifies the LabelVisibility dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelVisibilityProperty =
            DependencyProperty.Register("LabelVisibility", typeof(Visibility), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the LabelDistance dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelDistanceProperty =
            DependencyProperty.Register("LabelDistance", typeof(double), typeof(RadDataBar), new PropertyMetadata(2.0d, LabelDistancePropertyChanged));

        /// <summary>
        /// Identifies the LabelPosition dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty =
            DependencyProperty.Register("LabelPosition", typeof(DataBars.LabelPosition), typeof(RadDataBar), new PropertyMetadata(DataBars.LabelPosition.EndOfBarOutside, LabelPositionPropertyChanged));

        /// <summary>
        /// Identifies the LabelStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelStyleProperty =
            DependencyProperty.Register("LabelStyle", typeof(Style), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the ValueBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueBrushProperty =
            DependencyProperty.Register("ValueBrush", typeof(System.Windows.Media.Brush), typeof(RadDataBar), new PropertyMetadata(ValueBrushPropertyChanged));

        /// <summary>
        /// Identifies the ValueBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueBorderBrushProperty =
            DependencyProperty.Register("ValueBorderBrush", typeof(System.Windows.Media.Brush), typeof(RadDataBar), new PropertyMetadata(ValueBorderBrushPropertyChanged));

        /// <summary>
        /// Identifies the NegativeValueBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty NegativeValueBrushProperty =
            DependencyProperty.Register("NegativeValueBrush", typeof(System.Windows.Media.Brush), typeof(RadDataBar), new PropertyMetadata(NegativeValueBrushPropertyChanged));

        /// <summary>
        /// Identifies the NegativeValueBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty NegativeValueBorderBrushProperty =
            DependencyProperty.Register("NegativeValueBorderBrush", typeof(System.Windows.Media.Brush), typeof(RadDataBar), new PropertyMetadata(NegativeValueBorderBrushPropertyChanged));

        /// <summary>
        /// Identifies the ShowOutOfRangeIndicators dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowOutOfRangeIndicatorsProperty =
            DependencyProperty.Register("ShowOutOfRangeIndicators", typeof(bool), typeof(RadDataBar), new PropertyMetadata(true, ShowOutOfRangeIndicatorsPropertyChanged));

        /// <summary>
        /// Identifies the AppliedBarBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedBarBrushProperty;
        private static readonly DependencyPropertyKey AppliedBarBrushPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("AppliedBarBrush", typeof(Brush), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the AppliedBarBorderBrush dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedBarBorderBrushProperty;
        private static readonly DependencyPropertyKey AppliedBarBorderBrushPropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("AppliedBarBorderBrush", typeof(Brush), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the AppliedOutOfRangeTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedOutOfRangeTemplateProperty;
        private static readonly DependencyPropertyKey AppliedOutOfRangeTemplatePropertyKey =
            DependencyPropertyExtensions.RegisterReadOnly("AppliedOutOfRangeTemplate", typeof(DataTemplate), typeof(RadDataBar), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the AppliedOutOfRangeRule dependency property.
        /// </summary>
        public static readonly DependencyProperty AppliedOutOfRangeRuleProperty;
        private static readonly DependencyPropertyKey AppliedOutOfRangeRulePropertyKey = 
            DependencyPropertyExtensions.RegisterReadOnly("AppliedOutOfRangeRule", typeof(DataBars.OutOfRangeRule), typeof(RadDataBar), new PropertyMetadata());

        /// <summary>
        /// The public read-only identifiers are taken from their keys here. The keys are static
        /// field initializers, so they already exist when this body runs.
        /// </summary>
        static RadDataBar()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadDataBar), new FrameworkPropertyMetadata(typeof(RadDataBar)));
            AppliedBarBrushProperty = AppliedBarBrushPropertyKey.DependencyProperty;
            AppliedBarBorderBrushProperty = AppliedBarBorderBrushPropertyKey.DependencyProperty;
            LabelTextProperty = LabelTextPropertyKey.DependencyProperty;
            BarLeftPercentProperty = BarLeftPercentPropertyKey.DependencyProperty;
            BarRightPercentProperty = BarRightPercentPropertyKey.DependencyProperty;
            AppliedLabelMarginProperty = AppliedLabelMarginPropertyKey.DependencyProperty;
            AppliedOutOfRangeTemplateProperty = AppliedOutOfRangeTemplatePropertyKey.DependencyProperty;
            AppliedOutOfRangeRuleProperty = AppliedOutOfRangeRulePropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadDataBar"/> class.
        /// </summary>
        public RadDataBar()
        {
            // The label margin depends on ActualWidth, so it must be recomputed on every resize.
            this.SizeChanged += this.RadDataBarSizeChanged;
            // Computes the label for the default Value of 0 now, because the Value callback does
            // not run until Value actually changes.
            this.UpdateLabelText();
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [Description("Gets or sets the value.")]
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Gets the length of the left most part of the bar in percents from the larger [Minimum,Maximum] range if Minimum&lt;Maximum and Minimum, Maximum, OriginValue and Value are valid numbers.
        /// Zero if Minimum&gt;Maximum or if Minimim, Maximim or OriginValue are not valid numbers.
        /// </summary>
        public double BarLeftPercent
        {
            get { return (double)GetValue(BarLeftPercentProperty); }
        }

        /// <summary>
        /// Gets the length of the right most part of the bar in percents from the larger [Minimum,Maximum] range if Minimum&lt;Maximum and Minimum, Maximum, OriginValue and Value are valid numbers.
        /// Zero if Minimum&gt;Maximum or if Minimim, Maximim or OriginValue are not valid numbers.
        /// </summary>
        public double BarRightPercent
        {
            get { return (double)GetValue(BarRightPercentProperty); }
        }

        /// <summary>
        /// Gets the text that was generated from the value of Value and LabelFormat.
        /// </summary>
        public string LabelText
        {
            get { return (string)GetValue(LabelTextProperty); }
        }

        /// <summary>
        /// Gets the margin (left, top, right and bottom) of the label applied by the control.
        /// </summary>
        public Thickness AppliedLabelMargin
        {
            get { return (Thickness)GetValue(AppliedLabelMarginProperty); }
        }

        /// <summary>
        /// Gets or sets the string used for formatting the numeric value. For example "N2", "P3".
        /// </summary>
        [Description("Gets or sets the string used for formatting the numeric value.")]
        public string LabelFormat
        {
            get { return (string)GetValue(LabelFormatProperty); }
            set { SetValue(LabelFormatProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Visibility of the label.
        /// </summary> 
        [Description("Gets or sets the Visibility of the label.")]
        public Visibility LabelVisibility
        {
            get { return (Visibility)GetValue(LabelVisibilityProperty); }
            set { SetValue(LabelVisibilityProperty, value); }
        }

        /// <summary>
        /// Gets or sets the minimal distance between the label and the DataBarShape.
        /// </summary>
        [Description("Gets or sets the minimal distance between the label and the DataBarShape.")]
        public double LabelDistance
        {
            get { return (double)GetValue(LabelDistanceProperty); }
            set { SetValue(LabelDistanceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the position of the label - at the left hand side, right hand side or at the end of the DataBarShape.
        /// </summary>
        [Description("Gets or sets the position of the label - at the left hand side, right hand side or at the end of the DataBarShape.")]
        public DataBars.LabelPosition LabelPosition
        {
            get { return (DataBars.LabelPosition)GetValue(LabelPositionProperty); }
            set { SetValue(LabelPositionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the style that is applied to the label.
        /// </summary>
        [Description("Gets or sets the style that is applied to the label.")]
        public Style LabelStyle
        {
            get { return (Style)GetValue(LabelStyleProperty); }
            set { SetValue(LabelStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that is set to the Fill property of the DataBarShape when the Value is greater than the OriginValue.
        /// </summary>
        [Description("Gets or sets the brush that is set to the Fill property of the DataBarShape when the Value is greater than the OriginValue.")]
        public System.Windows.Media.Brush ValueBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(ValueBrushProperty); }
            set { SetValue(ValueBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that is set to the Stroke property of the DataBarShape when the Value is greater than the OriginValue.
        /// </summary>
        [Description("Gets or sets the brush that is set to the Stroke property of the DataBarShape when the Value is greater than the OriginValue.")]
        public System.Windows.Media.Brush ValueBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(ValueBorderBrushProperty); }
            set { SetValue(ValueBorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that is set to the Fill property of the DataBarShape when the Value is less than the OriginValue.
        /// </summary>
        [Description("Gets or sets the brush that is set to the Fill property of the DataBarShape when the Value is less than the OriginValue.")]
        public System.Windows.Media.Brush NegativeValueBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(NegativeValueBrushProperty); }
            set { SetValue(NegativeValueBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets the brush that is set to the Stroke property of the DataBarShape when the Value is less than the OriginValue.
        /// </summary>
        [Description("Gets or sets the brush that is set to the Stroke property of the DataBarShape when the Value is less than the OriginValue.")]
        public System.Windows.Media.Brush NegativeValueBorderBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(NegativeValueBorderBrushProperty); }
            set { SetValue(NegativeValueBorderBrushProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the out of range indicator should be shown when the Value is out of range.
        /// </summary>
        [Description("Gets or sets a value indicating whether the out of range indicator should be shown when the Value is out of range.")]
        public bool ShowOutOfRangeIndicators
        {
            get { return (bool)GetValue(ShowOutOfRangeIndicatorsProperty); }
            set { SetValue(ShowOutOfRangeIndicatorsProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating the Fill brush that is applied to the DataBarShape.
        /// </summary>
        public Brush AppliedBarBrush
        {
            get { return (Brush)GetValue(AppliedBarBrushProperty); }
        }

        /// <summary>
        /// Gets a value indicating the Stroke brush that is applied to the DataBarShape.
        /// </summary>
        public Brush AppliedBarBorderBrush
        {
            get { return (Brush)GetValue(AppliedBarBorderBrushProperty); }
        }

        /// <summary>
        /// Gets the DataTemplate that is applied to the OutOfRangeIndicator if Value is out of [Minimum,Maximum] range.
        /// </summary>
        public DataTemplate AppliedOutOfRangeTemplate
        {
            get { return (DataTemplate)GetValue(AppliedOutOfRangeTemplateProperty); }
        }

        /// <summary>
        /// Gets a value indicating where the OutOfRangeIndicator is placed at - left, right or none.
        /// </summary>
        public DataBars.OutOfRangeRule AppliedOutOfRangeRule
        {
            // Reads through the key's DependencyProperty, which is the same object as
            // AppliedOutOfRangeRuleProperty.
            get { return (DataBars.OutOfRangeRule)GetValue(AppliedOutOfRangeRulePropertyKey.DependencyProperty); }
        }
        
        /// <summary>
        /// Called before the underlying RadControl.Loaded event occurs.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
#pragma warning disable 618
            StyleManager.SetDefaultStyleKey(this, typeof(RadDataBar));
#pragma warning restore 618
        }

        /// <summary>
        /// Creates the automation peer of the control.
        /// </summary>
        /// <returns>A System.Windows.Automation.Peers.AutomationPeer for the RadDataBar object.</returns>
        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return new RadDataBarAutomationPeer(this);
        }

        /// <summary>
        /// Called when the value of <see cref="RadDataBarBase.Minimum"/> is changed.
        /// </summary>
        /// <param name="e">The event data that describes the property that changed, as well as old and new values.</param>
        protected override void OnMinimumPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // The margin follows the bar because the end-of-bar label positions use the normalized
            // value.
            this.UpdateBar();
            this.UpdateAppliedLabelMargin();
        }

        /// <summary>
        /// Called when the value of <see cref="RadDataBarBase.Maximum"/> is changed.
        /// </summary>
        /// <param name="e">The event data that describes the property that changed, as well as old and new values.</param>
        protected override void OnMaximumPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            this.UpdateBar();
            this.UpdateAppliedLabelMargin();
        }

        /// <summary>
        /// Called when the value of <see cref="RadDataBarBase.OriginValue"/> is changed.
        /// </summary>
        /// <param name="e">The event data that describes the property that changed, as well as old and new values.</param>
        protected override void OnOriginValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            // A NaN origin is rejected by throwing, so later comparisons against OriginValue
            // always see a number. The property has already changed when this callback runs.
            if (double.IsNaN((double)e.NewValue))
            {
                throw new InvalidOperationException("Origin value can not be a NaN.");
            }

            this.UpdateBar();
            // Moving the origin can flip Value from above to below it, so both brushes are chosen
            // again.
            this.UpdateBarBrush();
            this.UpdateBarBorderBrush();
            this.UpdateAppliedLabelMargin();
        }

        /// <summary>
        /// Updates the out of range templates.
        /// </summary>
        protected override void UpdateOutOfRangeTemplates()
        {
            // With an invalid or empty range, no value counts as out of range and the template is
            // cleared.
            if (!MathHelper.IsANumber(this.Minimum)
                || !MathHelper.IsANumber(this.Maximum)
                || this.Minimum >= this.Maximum)
            {
                this.SetAppliedOutOfRangeTemplate(null);
                return;
            }

            // A NaN Value fails both comparisons, so it falls through to the branch that clears
            // the template.
            if (this.Value < this.Minimum)
            {
                this.SetAppliedOutOfRangeTemplate(this.UnderflowTemplate);
                return;
            }
            else if (this.Value > this.Maximum)
            {
                this.SetAppliedOutOfRangeTemplate(this.OverflowTemplate);
                return;
            }
            else
            {
                this.SetAppliedOutOfRangeTemplate(null);
            }
        }

        /// <summary>
        /// Value affects geometry, colour, text, label placement and the out-of-range state.
        /// UpdateLabelText must run before UpdateAppliedLabelMargin, because the margin measures
        /// the new LabelText.
        /// </summary>
        private static void ValuePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDataBar dataBar = sender as RadDataBar;
            dataBar.UpdateBar();
            dataBar.UpdateBarBrush();
            dataBar.UpdateBarBorderBrush();
            dataBar.UpdateLabelText();
            dataBar.UpdateAppliedLabelMargin();
            dataBar.UpdateOutOfRangeTemplates();
        }

        private static void ValueBrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateBarBrush();
        }

        private static void ValueBorderBrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateBarBorderBrush();
        }

        private static void NegativeValueBorderBrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateBarBorderBrush();
        }

        private static void NegativeValueBrushPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateBarBrush();
        }

        private static void ShowOutOfRangeIndicatorsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateOutOfRangeIndicators();
        }

        private static void LabelFormatPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            RadDataBar dataBar = sender as RadDataBar;
            // The text is regenerated first, because the margin depends on its measured width.
            dataBar.UpdateLabelText();
            dataBar.UpdateAppliedLabelMargin();
        }

        private static void LabelDistancePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateAppliedLabelMargin();
        }

        private static void LabelPositionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as RadDataBar).UpdateAppliedLabelMargin();
        }

        private void RadDataBarSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateAppliedLabelMargin();
        }

        /// <summary>
        /// An invalid range or Minimum &gt;= Maximum gives a zero-length bar, so neither end is
        /// ever computed from a bad range.
        /// </summary>
        private void UpdateBar()
        {
            if (!MathHelper.IsANumber(this.Minimum)
                || !MathHelper.IsANumber(this.Maximum)
                || this.Minimum >= this.Maximum)
            {
                this.SetBarLeftPercent(0.0d);
                this.SetBarRightPercent(0.0d);
            }
            else
            {
                // The bar spans between origin and value whichever is larger, so a value below the
                // origin grows leftward from it.
                double originValuePercent = this.NormalizeAndCoerceValue(this.OriginValue);
                double valuePercent = this.NormalizeAndCoerceValue(this.Value);
                // For example, with an origin at 0.5 and a value at 0.2, Left = 0.2 and Right =
                // 0.5.
                this.SetBarLeftPercent(Math.Min(originValuePercent, valuePercent));
                this.SetBarRightPercent(Math.Max(originValuePercent, valuePercent));
            }

            // Indicators are refreshed here because Minimum and Maximum changes reach only
            // UpdateBar, not UpdateOutOfRangeTemplates.
            this.UpdateOutOfRangeIndicators();
        }

        private void UpdateBarBrush()
        {
            // A value equal to the origin uses the positive brush. A NaN Value compares false, so
            // it gets the negative brush.
            if (this.Value >= this.OriginValue)
            {
                this.SetAppliedBarBrush(this.ValueBrush);
            }
            else 
            {
                this.SetAppliedBarBrush(this.NegativeValueBrush);
            }
        }

        private void UpdateBarBorderBrush()
        {
            if (this.Value >= this.OriginValue)
            {
                this.SetAppliedBarBorderBrush(this.ValueBorderBrush);
            }
            else
            {
                this.SetAppliedBarBorderBrush(this.NegativeValueBorderBrush);
            }
        }

        private void UpdateLabelText()
        {
            // The value is formatted with the current culture. A null or empty LabelFormat gives
            // the default double text.
            this.SetLabelText(this.Value.ToString(this.LabelFormat));
        }

        private void UpdateAppliedLabelMargin()
        {
            // Matches the range check in UpdateBar, so the label sits at the left edge whenever
            // the bar is empty.
            if (!MathHelper.IsANumber(this.Minimum)
                || !MathHelper.IsANumber(this.Maximum)
                || this.Minimum >= this.Maximum)
            {
                this.SetAppliedLabelMargin(new Thickness(0, 0, 0, 0));
                return;
            }

            double margin;
            // Left places the label LabelDistance from the left edge. Right measures the text and
            // aligns it against the right edge inside the borders.
            if (this.LabelPosition == DataBars.LabelPosition.Left)
            {
                margin = this.LabelDistance;
            }
            else
            {
                double labelWidth = this.MeasureLabelTextWidth(this.LabelText);
                if (this.LabelPosition == DataBars.LabelPosition.Right)
                {
                    margin = this.ActualWidth - labelWidth - this.LabelDistance - this.BorderThickness.Left - this.BorderThickness.Right;
                }
                else
                {
                    // DataBars.LabelPosition.EndOfBarOutside and DataBars.LabelPosition.EndOfBarInside
                    double mathValue = this.Value;
                    // A NaN Value places the label at the origin, so the normalized width is
                    // computed from a real number.
                    if (double.IsNaN(this.Value))
                    {
                        mathValue = this.OriginValue;
                    }

                    // This is the x position of the bar's value end inside the borders. With a
                    // width of 200, borders of 1 each and a normalized value of 0.5, it is 0.5 *
                    // 198 = 99.
                    double deraRectangleWidth = this.NormalizeAndCoerceValue(mathValue) * (this.ActualWidth - this.BorderThickness.Left - this.BorderThickness.Right);
                    // Outside and below the origin, the label goes left of the bar end, but never
                    // closer than LabelDistance to the left edge.
                    if (mathValue < this.OriginValue && this.LabelPosition == DataBars.LabelPosition.EndOfBarOutside)
                    {
                        double leftMargin = deraRectangleWidth - labelWidth - this.LabelDistance;
                        double rightMargin = this.LabelDistance;
                        margin = Math.Max(rightMargin, leftMargin);
                    }
                    else if (this.OriginValue <= mathValue && this.LabelPosition == DataBars.LabelPosition.EndOfBarOutside)
                    {
                        // Outside and at or above the origin, the label goes right of the bar end,
                        // capped so it stays inside. For example, with a label width of 30 and a
                        // distance of 2: min(99+2, 200-30-2-2) = min(101, 166) = 101.
                        double leftMargin = deraRectangleWidth + this.LabelDistance;
                        double rightMargin = this.ActualWidth - labelWidth - this.LabelDistance - this.BorderThickness.Left - this.BorderThickness.Right;
                        margin = Math.Min(leftMargin, rightMargin);
                    }
                    else if (mathValue < this.OriginValue && this.LabelPosition == DataBars.LabelPosition.EndOfBarInside)
                    {
                        double leftMargin = deraRectangleWidth + this.LabelDistance;
                        double rightMargin = this.ActualWidth - labelWidth - this.LabelDistance - this.BorderThickness.Left - this.BorderThickness.Right;
                        margin = Math.Min(leftMargin, rightMargin);
                    }
                    else if (this.OriginValue <= mathValue && this.LabelPosition == DataBars.LabelPosition.EndOfBarInside)
                    {
                        // Inside and at or above the origin, the label ends LabelDistance before
                        // the bar end, but not past the left edge.
                        double leftMargin = deraRectangleWidth - labelWidth - this.LabelDistance;
                        double rightMargin = this.LabelDistance;
                        margin = Math.Max(rightMargin, leftMargin);
                    }
                    else
                    {
                        // This is reached when a comparison involves NaN or LabelPosition has a
                        // value not handled above.
                        margin = 0;
                    }
                }
            }

            // Only the left margin is used to place the label; top, right and bottom stay 0.
            this.SetAppliedLabelMargin(new Thickness(margin, 0, 0, 0));
        }

        private void UpdateOutOfRangeIndicators()
        {
            // Turning indicators off always resets the rule to None, whatever the range.
            if (!this.ShowOutOfRangeIndicators)
            {
                this.SetAppliedOutOfRangeRule(DataBars.OutOfRangeRule.None);
                return;
            }

            if (!MathHelper.IsANumber(this.Minimum)
                || !MathHelper.IsANumber(this.Maximum)
                || this.Minimum >= this.Maximum)
            {
                // With an invalid range, the previous rule is left unchanged rather than reset.
                return;
            }

            if (this.Value < this.Minimum)
            {
                this.SetAppliedOutOfRangeRule(DataBars.OutOfRangeRule.Left);
                return;
            }
            else if (this.Value > this.Maximum)
            {
                this.SetAppliedOutOfRangeRule(DataBars.OutOfRangeRule.Right);
                return;
            }
            else
            {
                this.SetAppliedOutOfRangeRule(DataBars.OutOfRangeRule.None);
            }
        }

        private double MeasureLabelTextWidth(string textToMeasure)
        {
            // A detached TextBlock is measured with the control's font and the label style, so its
            // width approximates the rendered label.
            TextBlock txt = new TextBlock();
            if (this.FontFamily != null)
            {
                txt.FontFamily = this.FontFamily;
            }

            txt.FontSize = this.FontSize;
            txt.Style = this.LabelStyle;
            txt.Text = textToMeasure;
            double textWidth = txt.ActualWidth;
            // Measuring with unlimited space gives the natural single-line width; ActualWidth read
            // just before is overwritten, since it stays 0 until layout.
            txt.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            textWidth = txt.DesiredSize.Width;
            return textWidth;
        }

        private void SetBarLeftPercent(double value)
        {
            this.SetValue(BarLeftPercentPropertyKey, value);
        }

        private void SetBarRightPercent(double value)
        {
            this.SetValue(BarRightPercentPropertyKey, value);
        }

        private void SetAppliedBarBrush(System.Windows.Media.Brush value)
        {
            this.SetValue(AppliedBarBrushPropertyKey, value);
        }

        private void SetAppliedBarBorderBrush(System.Windows.Media.Brush value)
        {
            this.SetValue(AppliedBarBorderBrushPropertyKey, value);
        }

        private void SetLabelText(string value)
        {
            this.SetValue(LabelTextPropertyKey, value);
        }

        private void SetAppliedLabelMargin(Thickness value)
        {
            this.SetValue(AppliedLabelMarginPropertyKey, value);
        }

        private void SetAppliedOutOfRangeTemplate(DataTemplate value)
        {
            this.SetValue(AppliedOutOfRangeTemplatePropertyKey, value);
        }

        private void SetAppliedOutOfRangeRule(DataBars.OutOfRangeRule value)
        {
            this.SetValue(AppliedOutOfRangeRulePropertyKey, value);
        }
    }
}
