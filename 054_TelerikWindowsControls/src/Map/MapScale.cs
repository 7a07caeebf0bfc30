using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Implements a scale control.
    /// </summary>
    [TemplatePart(Name = ScaleTextBlockPartName, Type = typeof(Control))]
    [TemplatePart(Name = ScaleRectanglePartName, Type = typeof(Rectangle))]
    public class MapScale : MapBaseControl
    {
        private const string ScaleTextBlockPartName = "PART_TextBlock";
        private const string ScaleRectanglePartName = "PART_Rectangle";
        /// <summary>
        /// Candidate leading values, checked in descending order. GetLargestNiceDistance picks the
        /// first one the scaled distance exceeds.
        /// </summary>
        private static readonly double[] digitValues = new[] { 5d, 2.5, 2d };

        /// <summary>
        /// The distance unit used.
        /// </summary>
        public static readonly DependencyProperty DistanceUnitProperty = DependencyProperty.Register(
            "DistanceUnit",
            typeof(DistanceUnit),
            typeof(MapScale),
            new PropertyMetadata(DistanceUnit.Kilometer, UnitChanged));

        /// <summary>
        /// The max width of the control as a ratio from the surface.
        /// </summary>
        public static readonly DependencyProperty RelativeMaxWidthProperty = DependencyProperty.Register(
            "RelativeMaxWidth",
            typeof(double),
            typeof(MapScale),
            new PropertyMetadata(0.2, UnitChanged));

        /// <summary>
        /// The scale label background.
        /// </summary>
        public static readonly DependencyProperty ScaleLabelBackgroundProperty = DependencyProperty.Register(
            "ScaleLabelBackground",
            typeof(Brush),
            typeof(MapScale),
            new PropertyMetadata());

        /// <summary>
        /// The scale label border brush.
        /// </summary>
        public static readonly DependencyProperty ScaleLabelBorderBrushProperty = DependencyProperty.Register(
            "ScaleLabelBorderBrush",
            typeof(Brush),
            typeof(MapScale),
            new PropertyMetadata());

        /// <summary>
        /// The Stroke thickness property
        /// </summary>
        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register(
            "StrokeThickness",
            typeof(double),
            typeof(MapScale),
            new PropertyMetadata());

        /// <summary>
        /// Gets or sets the stroke thickness.
        /// </summary>
        /// <value>The stroke thickness.</value>
        public double StrokeThickness
        {
            get { return (double) GetValue(StrokeThicknessProperty); }
            set { SetValue(StrokeThicknessProperty, value); }
        }

        static MapScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(MapScale), new FrameworkPropertyMetadata(typeof(MapScale)));
        }

        private bool isTemplateApplied;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapScale"/> class.
        /// </summary>
        public MapScale()
        {
        }

        /// <summary>
        /// Gets or sets the distance unit.
        /// </summary>
        /// <value>The distance unit used.</value>
        public DistanceUnit DistanceUnit
        {
            get
            {
                return (DistanceUnit)this.GetValue(DistanceUnitProperty);
            }

            set
            {
                this.SetValue(DistanceUnitProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the max width of the control as a ratio from the surface.
        /// </summary>
        /// <value>The max width of the control as a ratio from the surface.</value>
        public double RelativeMaxWidth
        {
            get
            {
                return (double)this.GetValue(RelativeMaxWidthProperty);
            }

            set
            {
                this.SetValue(RelativeMaxWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the scale label background.
        /// </summary>
        /// <value>The scale label background.</value>
        public Brush ScaleLabelBackground
        {
            get
            {
                return (Brush)this.GetValue(ScaleLabelBackgroundProperty);
            }

            set
            {
                this.SetValue(ScaleLabelBackgroundProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the scale label border brush.
        /// </summary>
        /// <value>The scale label border brush.</value>
        public Brush ScaleLabelBorderBrush
        {
            get
            {
                return (Brush)this.GetValue(ScaleLabelBorderBrushProperty);
            }

            set
            {
                this.SetValue(ScaleLabelBorderBrushProperty, value);
            }
        }

        private TextBlock ScaleTextBlock
        {
            get { return this.GetTemplateChild(ScaleTextBlockPartName) as TextBlock; }
        }

        private Rectangle ScaleRectangle
        {
            get { return this.GetTemplateChild(ScaleRectanglePartName) as Rectangle; }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate" />. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        /// <remarks><para>Override <see cref="M:System.Windows.Controls.Control.OnApplyTemplate" /> in a derived class to perform some logic when a new visual tree is applied, including after the visual tree is re-created because the owning control <see cref="P:System.Windows.Controls.Control.Template" /> changes.</para>
        /// <para>Use the <see cref="M:System.Windows.Controls.Control.OnApplyTemplate" /> method to get access to elements created for the control template. A common use is to get the visual elements such as layout containers that might be needed if you are working with children programmatically. You use the <see cref="M:System.Windows.DependencyObject.GetValue(System.Windows.DependencyProperty)" /> method and visual tree methods to get these elements from the visual tree. If using <c>GetTemplateChild</c> in a custom control library, users may need to invoke the parent template again with <see cref="P:System.Windows.Controls.Control.Template" /> to get the fully constructed visual tree, because the implicit styles are invoked only after the control constructor has finished.</para>
        /// <para>For compositional imperatives, you should use <see cref="M:System.Windows.Controls.ControlTemplate.LoadContent" /> within the implementation of <see cref="M:System.Windows.Controls.Control.OnApplyTemplate" />.</para>
        /// <para>You should test all new control constructions (including visual styles and control templates) against the Microsoft Active Accessibility Software Development Kit. Additional guidelines and control design points can be found in the accessibility documentation.</para>
        /// </remarks>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Until this flag is set, map view events and updates are ignored, because the
            // template parts may not exist yet.
            this.isTemplateApplied = true;
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of layout. Updates the scale content before measuring.
        /// </summary>
        /// <param name="availableSize">The available size that this object can give to child objects. Infinity can be specified as a value to indicate that the object will size to whatever content is available.</param>
        /// <returns>The size that the object determines it needs during layout, based on its calculations of child object allotted sizes.</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The scale is recalculated on every measure pass, so a change in map width also
            // resizes the bar.
            this.UpdateScaleContent();
            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// This function is called whenever the MapControl property is Initialized. 
        /// (Please access map control elements inside this function) 
        /// </summary>
        /// <param name="oldMapControl">The old Map Control.</param>
        /// <param name="newMapControl">The new Map Control.</param>
        protected override void OnMapInitialize(RadMap oldMapControl, RadMap newMapControl)
        {
            // Handlers are detached from the old map so its view changes no longer update this
            // scale.
            if (oldMapControl != null)
            {
                oldMapControl.InitializeCompleted -= this.MapControlViewChanged;
                oldMapControl.ZoomChanged -= this.MapControlViewChanged;
                oldMapControl.CenterChanged -= this.MapControlViewChanged;
            }

            if (newMapControl != null)
            {
                newMapControl.InitializeCompleted += this.MapControlViewChanged;
                newMapControl.ZoomChanged += this.MapControlViewChanged;
                newMapControl.CenterChanged += this.MapControlViewChanged;
            }
        }

        /// <summary>
        /// Rounds down to a value of the form d × 10^n, with d being 5, 2.5, 2 or 1. Example: 3700
        /// gives exponent 1000 and a mantissa of 3.7. 3.7 is greater than 2.5, so the result is
        /// 2500. A mantissa of 1.5 matches no candidate and gives 1000. A mantissa of exactly 5 is
        /// not greater than 5, so it gives 2.5 × exponent.
        /// </summary>
        private static int GetLargestNiceDistance(double distance)
        {
            double exponent = Math.Pow(10, Math.Floor(Math.Log10(distance)));
            distance = distance / exponent;

            foreach (double digit in digitValues)
            {
                if (distance > digit)
                {
                    // The integer cast drops fractions, which is why callers scale small distances
                    // up before calling.
                    return (int)(digit * exponent);
                }
            }

            return (int)exponent;
        }

        private static void UnitChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapScale control = source as MapScale;

            if (control != null)
            {
                control.UpdateScaleContent();
            }
        }

        private double GetNiceDistance()
        {
            // Number of screen pixels that one map distance unit spans at the current zoom.
            double pixelsInMapUnit = this.MapControl.GetPixelsDistance(1);

            if (pixelsInMapUnit > 0)
            {
                // Map distance covered by the allowed fraction of the map width. Example: a width
                // of 1000 at 0.2 gives 200 px. At 50 px per unit, that is 4 units.
                double distance = (((this.MapControl.ActualWidth * this.RelativeMaxWidth) / pixelsInMapUnit));

                // Small distances are multiplied by 1000 before rounding, so the integer result
                // keeps three decimals. Example: 4 becomes 4000, then 2500, then 2.5.
                if (distance < 1000)
                {
                    distance = distance * 1000;
                    distance = GetLargestNiceDistance(distance);
                    distance = distance / 1000;
                }
                else
                {
                    distance = GetLargestNiceDistance(distance);
                }

                return distance;
            }

            // A zero or negative pixel size, for example before the map has a layout, yields a
            // distance of 0.
            return 0;
        }

        private void MapControlViewChanged(object sender, EventArgs e)
        {
            // View events can arrive before the template is applied. They are dropped, and the
            // next measure pass performs the update.
            if (this.ShouldDelayScaleContentUpdate())
            {
                return;
            }
            this.UpdateScaleContent();
        }

        private bool ShouldDelayScaleContentUpdate()
        {
            return !this.isTemplateApplied;
        }

        private void UpdateScaleContent()
        {
            // A missing map, a missing rectangle or an unapplied template leaves the current text
            // and width unchanged.
            if (this.MapControl == null || this.ScaleRectangle == null || this.isTemplateApplied == false)
            {
                return;
            }

            double distance = this.GetNiceDistance();

            switch (this.DistanceUnit)
            {
                case DistanceUnit.Kilometer:
                    // 1.609344 is the number of kilometres in a mile. When the map measures in
                    // miles, the kilometre value is converted, so the bar width matches the
                    // labelled distance.
                    this.ScaleRectangle.Width = this.MapControl.GetPixelsDistance(this.MapControl.DistanceUnit == DistanceUnit.Mile ? distance / 1.609344 : distance);
                    // Values of 1 km or less are shown in metres. Example: 0.5 becomes 500 m.
                    if (distance > 1)
                    {
                        this.ScaleTextBlock.Text = string.Format(LocalizationManager.GetString("MapMapScaleKilometerFormat"), distance);
                    }
                    else
                    {
                        this.ScaleTextBlock.Text = string.Format(LocalizationManager.GetString("MapMapScaleMeterFormat"), distance * 1000);
                    }
                    break;
                case DistanceUnit.Mile:
                    // When the map measures in kilometres, the mile value is converted to
                    // kilometres before the pixel width is computed.
                    this.ScaleRectangle.Width = this.MapControl.GetPixelsDistance(this.MapControl.DistanceUnit == DistanceUnit.Kilometer ? distance * 1.609344 : distance);
                    this.ScaleTextBlock.Text = string.Format(LocalizationManager.GetString("MapMapScaleMileFormat"), distance);
                    break;
            }
        }
    }
}
