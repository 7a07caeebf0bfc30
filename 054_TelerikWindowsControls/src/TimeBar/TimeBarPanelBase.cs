using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.TimeBar;

namespace Telerik.Windows.Controls.TimeBar
{
    /// <summary>
    /// Serves as a base class for classes implementing panel for RadTimeBar that show a range of time.
    /// </summary>
    public abstract class TimeBarPanelBase : Panel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TimeBarPanelBase"/> class.
        /// </summary>
        protected TimeBarPanelBase()
        {
            // The clip follows the panel size, so children drawn outside the panel are hidden.
            this.SizeChanged += this.OnSizeChanged;
        }

        /// <summary>
        /// Gets or sets the start of the period that the control visualizes.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the start of the period that the control visualizes.")]
        public DateTime PeriodStart { get; protected set; }

        /// <summary>
        /// Gets or sets the end of the period that the control visualizes.
        /// The PeriodEnd value itself is excluded from the period.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the end of the period that the control visualizes. The PeriodEnd value itself is excluded from the period.")]
        public DateTime PeriodEnd { get; protected set; }

        /// <summary>
        /// Identifies the <see cref="Slider"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderProperty =
            DependencyProperty.Register("Slider", typeof(RadSlider), typeof(TimeBarPanelBase),
                                        new PropertyMetadata(OnSliderChanged));

        /// <summary>
        /// Gets or sets the RadSlider used to control the zooming and scrolling in this <TimeBarPanelBase.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the RadSlider used to control the zooming and scrolling in this <TimeBarPanelBase.")]
        public RadSlider Slider
        {
            get
            {
                return (RadSlider)this.GetValue(SliderProperty);
            }
            set
            {
                this.SetValue(SliderProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SliderMinimum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderMinimumProperty =
            DependencyProperty.Register("SliderMinimum", typeof(double), typeof(TimeBarPanelBase),
                                        new PropertyMetadata(OnSliderRangeChanged));

        /// <summary>
        /// Gets or sets the RangeBase.Minimum of the Slider.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the RangeBase.Minimum of the Slider.")]
        public double SliderMinimum
        {
            get
            {
                return (double)this.GetValue(SliderMinimumProperty);
            }
            set
            {
                this.SetValue(SliderMinimumProperty, value);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SliderMaximum"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SliderMaximumProperty =
            DependencyProperty.Register("SliderMaximum", typeof(double), typeof(TimeBarPanelBase),
                                        new PropertyMetadata(OnSliderRangeChanged));

        /// <summary>
        /// Gets or sets the RangeBase.Maximum of the Slider.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the RangeBase.Maximum of the Slider.")]
        public double SliderMaximum
        {
            get
            {
                return (double)this.GetValue(SliderMaximumProperty);
            }
            set
            {
                this.SetValue(SliderMaximumProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the start of the visible period.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the start of the visible period.")]
        public DateTime VisiblePeriodStart { get; protected set; }

        /// <summary>
        /// Gets or sets the end of the visible period.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the end of the visible period.")]
        public DateTime VisiblePeriodEnd { get; protected set; }

        /// <summary>
        /// Gets or sets how many pixels correspond to one tick of timespan.
        /// </summary>
        protected double PixelsPerTick { get; set; }

        /// <summary>
        /// Returns the available size with safe handling of infinities.
        /// </summary>
        /// <param name="availableSize">The inputted size.</param>
        /// <returns>Number which is safe to perform calculations on.</returns>
        protected static Size CalculateAvailableSize(Size availableSize)
        {
            // Infinite sizes, as given during unconstrained measure, count as zero so that pixel
            // math stays finite.
            var width = double.IsInfinity(availableSize.Width) ? 0d : availableSize.Width;
            var height = double.IsInfinity(availableSize.Height) ? 0d : availableSize.Height;
            return new Size(width, height);
        }

        /// <summary>
        /// Calculates the width which corresponds to the specified amount of ticks.
        /// </summary>
        /// <param name="size">The total visualizable width of the TimeBar.</param>
        /// <param name="ticks">The total number of ticks corresponding to the specified size.</param>
        /// <returns>The distance in pixels corresponding for 1 tick.</returns>
        protected static double CalculatePixelsPerTick(double size, long ticks)
        {
            // A tick count of zero gives Infinity or NaN, which is reported as 0 pixels per tick.
            var pixelsPerTick = size / ticks;
            if (double.IsInfinity(pixelsPerTick) || double.IsNaN(pixelsPerTick))
            {
                pixelsPerTick = 0;
            }

            return pixelsPerTick;
        }

        /// <summary>
        /// Calculates the size of the item which corresponds to the specified amount of ticks.
        /// </summary>
        /// <param name="ticks">The total number of ticks corresponding to the specified size.</param>
        /// <returns>The size in pixels corresponding for the specified amount of ticks.</returns>
        protected virtual double CalculateItemSize(long ticks)
        {
            return ticks * this.PixelsPerTick;
        }

        protected virtual double CalculatePixelsPerTick(double size)
        {
            // Pixels per tick is based on the visible period, not the whole period.
            return CalculatePixelsPerTick(size, this.VisiblePeriodEnd.Ticks - this.VisiblePeriodStart.Ticks);
        }

        /// <summary>
        /// Updates the Scroll of the Slider.
        /// </summary>
        /// <param name="size">The total visualizable size of the TimeBar.</param>
        protected virtual void UpdateScroll(Size size)
        {
            // Without a slider the periods keep their last values, but the scale is still
            // recomputed from the new width.
            if (this.Slider != null)
            {
                this.PeriodStart = this.Slider.Minimum.ToDateTime();
                this.PeriodEnd = this.Slider.Maximum.ToDateTime();

                this.VisiblePeriodStart = this.Slider.Selection.Start.ToDateTime();
                this.VisiblePeriodEnd = this.Slider.Selection.End.ToDateTime();
            }

            this.PixelsPerTick = this.CalculatePixelsPerTick(size.Width);
        }

        /// <summary>
        /// The handler moves from the old slider to the new one, so only the current slider can
        /// trigger remeasures.
        /// </summary>
        private static void OnSliderChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as TimeBarPanelBase;
            var oldSlider = e.OldValue as RadSlider;
            var slider = e.NewValue as RadSlider;

            if (oldSlider != null)
            {
                oldSlider.SelectionChanged -= timeBar.OnSliderSelectionChanged;
            }

            if (slider != null)
            {
                slider.SelectionChanged += timeBar.OnSliderSelectionChanged;
            }

            // Any slider change forces a remeasure, which is where UpdateScroll is expected to
            // run.
            timeBar.InvalidateMeasure();
        }

        private static void OnSliderRangeChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var timeBar = sender as TimeBarPanelBase;
            timeBar.InvalidateMeasure();
        }

        private void OnSliderSelectionChanged(object sender, Telerik.Windows.RadRoutedEventArgs e)
        {
            this.InvalidateMeasure();
        }

        protected virtual void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.UpdateClip(e.NewSize);
        }

        private void UpdateClip(Size panelSize)
        {
            var geometry = new RectangleGeometry();
            geometry.Rect = new Rect(new Point(0.0, 0.0), panelSize);
            this.Clip = geometry;
        }
    }
}
