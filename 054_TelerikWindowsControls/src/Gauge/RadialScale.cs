/*
 * Lays a gauge scale along a circular arc. Values map to angles from StartAngle across SweepAngle,
 * in degrees and in screen coordinates where Y grows downward, so angles run clockwise. Radii come
 * from a RadialScaleGeometry that UpdateScaleBar rebuilds on resize and when Center, Radius,
 * StartAngle or SweepAngle change. GetObjectPosition combines an angle, a location-dependent
 * radius and the element's RotationMode into a point and a RenderTransform, and GetValueByPoint
 * turns a point back into a value by measuring its angle from the arc's start.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
    public class RadialScale : GraphicScale
    {
        /// <summary>
        /// Registers the Center DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty CenterProperty = DependencyProperty.Register(
            "Center", typeof(Point),
            typeof(RadialScale), new PropertyMetadata(new Point(0.5, 0.5), AppearancePropertyHandler));

        /// <summary>
        /// Registers the LabelRotationMode DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty LabelRotationModeProperty = DependencyProperty.Register(
            "LabelRotationMode", typeof(RotationMode),
            typeof(RadialScale), new PropertyMetadata(RotationMode.Automatic));

        /// <summary>
        /// Registers the Radius DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty = DependencyProperty.Register(
            "Radius", typeof(double),
            typeof(RadialScale), new PropertyMetadata(1.0, AppearancePropertyHandler));

        /// <summary>
        /// Registers the RotationMode DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RotationModeProperty = DependencyProperty.RegisterAttached(
            "RotationMode",
            typeof(RotationMode), typeof(RadialScale),
            new PropertyMetadata(RotationMode.None, RotationModeChangedHandler));

        /// <summary>
        /// Registers the StartAngle DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty StartAngleProperty = DependencyProperty.Register(
            "StartAngle", typeof(double),
            typeof(RadialScale), new PropertyMetadata((double)120, AppearancePropertyHandler));

        /// <summary>
        /// Registers the SweepAngle DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SweepAngleProperty = DependencyProperty.Register(
            "SweepAngle", typeof(double),
            typeof(RadialScale), new PropertyMetadata((double)300, AppearancePropertyHandler));

        /// <summary>
        /// Latest geometry from UpdateScaleBar, null until a ScalePath exists. While it is null,
        /// GetValueByPoint returns NaN and the radius lookups fall back to CellSize.Width.
        /// </summary>
        private RadialScaleGeometry geometry;

        static RadialScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadialScale), new FrameworkPropertyMetadata(typeof(RadialScale)));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RadialScale"/> class.
        /// </summary>
        public RadialScale()
        {
            // Resizes rebuild the arc; AppearancePropertyHandler calls the same handler directly.
            this.SizeChanged += this.RadialScale_SizeChanged;
        }

        /// <summary>
        /// Gets or sets the Center property.
        /// </summary>
        [SRCategory("Layout")]
        public Point Center
        {
            get
            {
                return (Point)this.GetValue(RadialScale.CenterProperty);
            }
            set
            {
                this.SetValue(RadialScale.CenterProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the LabelRotationMode property.
        /// </summary>
        [SRCategory("Layout")]
        public RotationMode LabelRotationMode
        {
            get
            {
                return (RotationMode)this.GetValue(RadialScale.LabelRotationModeProperty);
            }
            set
            {
                this.SetValue(RadialScale.LabelRotationModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Radius property.
        /// </summary>
        [SRCategory("Layout")]
        public double Radius
        {
            get
            {
                return (double)this.GetValue(RadialScale.RadiusProperty);
            }
            set
            {
                this.SetValue(RadialScale.RadiusProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the StartAngle property.
        /// </summary>
        [SRCategory("Layout")]
        public double StartAngle
        {
            get
            {
                return (double)this.GetValue(RadialScale.StartAngleProperty);
            }
            set
            {
                this.SetValue(RadialScale.StartAngleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the SweepAngle property.
        /// </summary>
        [SRCategory("Layout")]
        public double SweepAngle
        {
            get
            {
                return (double)this.GetValue(RadialScale.SweepAngleProperty);
            }
            set
            {
                this.SetValue(RadialScale.SweepAngleProperty, value);
            }
        }

        /// <summary>
        /// Gets the RotationMode to a specified element
        /// </summary>
        /// <param name="element">Element to get the RotationMode property from.</param>
        /// <returns>Value of the property.</returns>
        public static RotationMode GetRotationMode(DependencyObject element)
        {
            return (RotationMode)element.GetValue(RadialScale.RotationModeProperty);
        }

        /// <summary>
        /// Sets the value of RotationMode attached property to a specified element.
        /// </summary>
        /// <param name="element">Element to add the attached property to.</param>
        /// <param name="value">Value to set to the attached property.</param>
        public static void SetRotationMode(DependencyObject element, RotationMode value)
        {
            element.SetValue(RadialScale.RotationModeProperty, value);
        }

        /// <summary>
        /// Returns the value corresponding to a specified point in the scale.
        /// </summary>
        /// <param name="point">Point corresponding to a specified value.</param>
        /// <returns>The scale value at the point.</returns>
        public override double GetValueByPoint(Point point)
        {
            double value = double.NaN;
            if (this.geometry != null)
            {
                // The angle is measured from the end where Min lies: StartAngle, or the far end
                // when reversed. For example, StartAngle 120 and SweepAngle 300 reversed give
                // (120+300)%360 = 60 degrees.
                double startAngle = (this.IsReversed ? (this.StartAngle + this.SweepAngle) % 360 : this.StartAngle) * Math.PI / 180;
                // Only this vector's direction matters, because its length cancels in the cosine
                // below.
                Point start = new Point(this.geometry.StartOuterRadius * Math.Cos(startAngle), this.geometry.StartOuterRadius * Math.Sin(startAngle));
                Point end = new Point(point.X - this.geometry.Center.X, point.Y - this.geometry.Center.Y);
                // The dot product divided by both lengths is the cosine of the angle between the
                // start direction and the point, so Acos yields 0..180 degrees.
                double temp = (start.X * end.X + start.Y * end.Y) / (Math.Sqrt(start.X * start.X + start.Y * start.Y) * Math.Sqrt(end.X * end.X + end.Y * end.Y));
                double angle = Math.Acos(temp) * 180 / Math.PI;
                // The cross product's sign shows the side. A negative value means
                // counter-clockwise on screen, so the angle becomes 360 minus itself, giving a
                // clockwise angle from the start in 0..360.
                double o2 = start.X * end.Y - end.X * start.Y;
                if (o2 < 0)
                {
                    angle = 360 - angle;
                }

                value = this.GetValueByAngle(angle);
                // Points in the gap outside the arc give values beyond Min..Max and snap to the
                // nearer end, split at the middle of the gap. Example: SweepAngle 300 unreversed
                // leaves a gap of 300..360 with its middle at 330, so 310 snaps to Max and 350 to
                // Min. Reversed, the gap is 0..60 with its middle at 30, and angles above 30 snap
                // to Max.
                if (value < this.Min || value > this.Max)
                {
                    double inBetweenAngle = 180 + (this.IsReversed ? -1 : 1) * this.SweepAngle / 2;
                    value = ((this.IsReversed && angle > inBetweenAngle) || (!this.IsReversed && angle < inBetweenAngle)) ? this.Max : this.Min;
                }
            }

            return value;
        }

        /// <summary>
        /// Maps a value to its angle: StartAngle plus the Distribution fraction of SweepAngle,
        /// counted from the far end when reversed; with no Distribution every value gets
        /// StartAngle. Example: StartAngle 120, SweepAngle 300 and fraction 0.25 give 195
        /// unreversed and 120 + 225 = 345 reversed.
        /// </summary>
        internal double GetAngleByValue(double value)
        {
            double angle = this.StartAngle;
            if (this.Distribution != null)
            {
                double relativeValue = this.Distribution.GetRelativeValue(this.Min, this.Max, value);
                if (this.IsReversed)
                {
                    angle = this.StartAngle + this.SweepAngle * (1 - relativeValue);
                }
                else
                {
                    angle = this.StartAngle + this.SweepAngle * relativeValue;
                }
            }
            
            return angle;
        }

        /// <summary>
        /// Radius for a Needle, built from the arc's outer radius, the radius at the value
        /// (InnerMinRadius when the value is NaN) and an offset that is absolute or a fraction of
        /// CellSize.Width. Unlike GetObjectRadius, it never adds the element's height; without
        /// geometry it returns CellSize.Width.
        /// </summary>
        internal double GetNeedleRadius(ScaleObjectLocation objectLocation, GaugeMeasure relativeOffset, double value)
        {
            double dimensional;
            Size size = this.CellSize;
            dimensional = size.Width;
            if (this.geometry != null)
            {
                dimensional = this.geometry.StartOuterRadius;
                double offset = relativeOffset.IsAbsolute ? relativeOffset.Value : this.CellSize.Width * relativeOffset.Value;
                double baseAxis = double.IsNaN(value) ? this.geometry.InnerMinRadius : this.geometry.GetRadius(this.Min, this.Max, value);
                // The Center and OverCenter cases use the midpoint of the band between the outer
                // radius and baseAxis.
                switch (objectLocation)
                {
                    case ScaleObjectLocation.CenterInside:
                        dimensional = (this.geometry.StartOuterRadius + baseAxis) / 2 - offset;
                        break;
                    case ScaleObjectLocation.CenterOutside:
                        dimensional = (this.geometry.StartOuterRadius + baseAxis) / 2 + offset;
                        break;
                    case ScaleObjectLocation.Outside:
                        dimensional = this.geometry.StartOuterRadius + offset;
                        break;
                    case ScaleObjectLocation.OverOutside:
                        dimensional = this.geometry.StartOuterRadius - offset;
                        break;
                    case ScaleObjectLocation.OverCenter:
                        dimensional = (this.geometry.StartOuterRadius + baseAxis) / 2;
                        break;
                    case ScaleObjectLocation.OverInside:
                        dimensional = baseAxis + offset;
                        break;
                    case ScaleObjectLocation.Inside:
                        dimensional = baseAxis - offset;
                        break;
                    default:
                        break;
                }
            }

            return dimensional;
        }

        /// <summary>
        /// Radius for all other elements. GetObjectPositionAndRotation later subtracts half the
        /// element's height, so the height added here decides which edge of the element lands at
        /// which radius.
        /// </summary>
        internal double GetObjectRadius(ScaleObjectLocation objectLocation, GaugeMeasure relativeOffset, double value, double objectHeight)
        {
            double dimensional;
            Size size = this.CellSize;
            dimensional = size.Width;
            if (this.geometry != null)
            {
                dimensional = this.geometry.StartOuterRadius;
                double offset = relativeOffset.IsAbsolute ? relativeOffset.Value : this.CellSize.Width * relativeOffset.Value;
                double baseAxis = double.IsNaN(value) ? this.geometry.InnerMinRadius : this.geometry.GetRadius(this.Min, this.Max, value);
                // Example: outer radius 100, height 10 and offset 4 make Outside give 114; after
                // the half-height subtraction the element's center is at 109 and it spans
                // 104..114, starting 4 beyond the arc. Inside gives baseAxis - 4, putting the
                // element's outer edge 4 inside baseAxis, and OverCenter centers the element on
                // the middle of the band.
                switch (objectLocation)
                {
                    case ScaleObjectLocation.Outside:
                        dimensional = this.geometry.StartOuterRadius + objectHeight + offset;
                        break;
                    case ScaleObjectLocation.OverOutside:
                        dimensional = this.geometry.StartOuterRadius + offset;
                        break;
                    case ScaleObjectLocation.OverCenter:
                        dimensional = (this.geometry.StartOuterRadius + baseAxis + objectHeight) / 2;
                        break;
                    case ScaleObjectLocation.OverInside:
                        dimensional = baseAxis + objectHeight - offset;
                        break;
                    case ScaleObjectLocation.CenterInside:
                        dimensional = (this.geometry.StartOuterRadius + baseAxis) / 2 - offset;
                        break;
                    case ScaleObjectLocation.CenterOutside:
                        dimensional = (this.geometry.StartOuterRadius + baseAxis) / 2 + offset + objectHeight;
                        break;
                    case ScaleObjectLocation.Inside:
                        dimensional = baseAxis - offset;
                        break;
                    default:
                        break;
                }
            }

            return dimensional;
        }

        /// <summary>
        /// Gets the position of an object coorresponding to a specified scale value.
        /// </summary>
        /// <param name="element">Element to calculate the position for.</param>
        /// <param name="location">Location of the element to the scale.</param>
        /// <param name="offset">Distance from the element to the scale.</param>
        /// <param name="value">Value corresponding to the element.</param>
        /// <returns>The position of the element.</returns>
        protected override Point GetObjectPosition(FrameworkElement element, ScaleObjectLocation location, GaugeMeasure offset, double value)
        {
            // Needles take their radius from GetNeedleRadius; every other element uses
            // GetObjectRadius with its own height.
            var size = ScaleBase.GetFrameworkElementSize(element);
            ScaleObjectArrangeParams arrangeParams = new ScaleObjectArrangeParams()
            {
                Angle = this.GetAngleByValue(value),
                Height = size.Height,
                IsInverted = RadialScale.GetInvertedState(element),
                Radius = element is Needle ? this.GetNeedleRadius(location, offset, value) : this.GetObjectRadius(location, offset, value, size.Height),
                Width = size.Width
            };
            return this.GetObjectPositionAndRotation(element, arrangeParams);
        }
        
        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.Initialize"/> method has been called.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadialScale));
        }

        /// <summary>
        /// Updates the geometry of the scale.
        /// </summary>
        protected internal override void UpdateScaleBar()
        {
            if (this.ScalePath != null)
            {
                this.geometry = new RadialScaleGeometry(this);
                this.ScalePath.Data = this.geometry.GetGeometry(this.Min, this.Max);
            }
        }

        /// <summary>
        /// Returns the optimal size of a cell based on scale props and MaxWidth/MaxHeight.
        /// </summary>
        /// <returns>Size of a cell in the scale.</returns>
        protected override Size CalculateCellSize()
        {
            // When the base size is not empty, it is reduced to a square whose side is half the
            // smaller dimension, so 300x200 becomes 100x100 and acts as the unit radius.
            Size size = base.CalculateCellSize();

            if (!size.IsEmpty)
            {
                double radius = Math.Min(size.Height, size.Width) / 2;
                size = new Size(radius, radius);
            }
            
            return size;
        }

        /// <summary>
        /// Tick marks hosted in a ContentPresenter and graphic indicators count as not inverted,
        /// while any other element counts as inverted; this changes how Automatic rotation treats
        /// the element.
        /// </summary>
        private static bool GetInvertedState(FrameworkElement element)
        {
            ContentPresenter presenter = element as ContentPresenter;
            if ((presenter != null && presenter.Content is TickMark) || element is GraphicIndicator)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Change callback for Center, Radius, StartAngle and SweepAngle. It first moves pinpoints
        /// to the new Center, then rebuilds the arc through the size handler with null arguments,
        /// and finally invalidates measure. LabelRotationMode has no callback, so changing it
        /// triggers none of this.
        /// </summary>
        private static void AppearancePropertyHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var scale = source as RadialScale;
            if (scale != null)
            {
                scale.PositionPinpoints();
                scale.RadialScale_SizeChanged(source, null);
                scale.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Runs when an element's attached RotationMode changes. The element's owning scale
        /// positions it again; an element without an owner is left alone.
        /// </summary>
        private static void RotationModeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var scale = ScaleObject.GetOwner(source);
            if (scale != null)
            {
                scale.PositionObject(source);
            }
        }

        private Point GetObjectPositionAndRotation(FrameworkElement element, ScaleObjectArrangeParams arrangeParams)
        {
            Size size = this.CellSize;
            // Without geometry, the center comes straight from the relative Center applied to
            // CellSize.
            Point center = this.geometry == null ? new Point(size.Width * this.Center.X, size.Height * this.Center.Y) : this.geometry.Center;
            RotationMode rotationMode = RadialScale.GetRotationMode(element);
            double rotationAngle = 0;
            // 270 + angle turns the element so its top faces the center, and 90 + angle so its top
            // faces outward. SurroundIn always uses the first and SurroundOut the second.
            // Automatic uses the first for non-inverted elements; inverted elements switch to the
            // second when angle % 360 is above 180, the upper half on screen. Other modes keep a
            // rotation of 0.
            if (rotationMode == RotationMode.Automatic)
            {
                if (arrangeParams.IsInverted)
                {
                    rotationAngle = ((arrangeParams.Angle % 360) > 180) ? (90 + arrangeParams.Angle) : (270 + arrangeParams.Angle);
                }
                else
                {
                    rotationAngle = (270 + arrangeParams.Angle) % 360;
                }
            }
            else if (rotationMode == RotationMode.SurroundIn)
            {
                rotationAngle = (270 + arrangeParams.Angle) % 360;
            }
            else if (rotationMode == RotationMode.SurroundOut)
            {
                rotationAngle = (90 + arrangeParams.Angle) % 360;
            }
            
            // The element's center goes Radius - Height/2 from the arc center along the angle.
            // Example: center (100,100), Radius 114, Height 10 and angle 90 give (100, 209).
            double left = center.X + ((arrangeParams.Radius - (arrangeParams.Height / 2)) * Math.Cos((Math.PI * arrangeParams.Angle) / 180));
            double top = center.Y + ((arrangeParams.Radius - (arrangeParams.Height / 2)) * Math.Sin((Math.PI * arrangeParams.Angle) / 180));

            TransformGroup transformGroup = new TransformGroup();

            RotateTransform rotation = new RotateTransform();
            rotation.Angle = rotationAngle;
            rotation.CenterX = arrangeParams.Width / 2;
            rotation.CenterY = arrangeParams.Height / 2;
            transformGroup.Children.Add(rotation);

            // The rotation pivots on the element's center, and shifting by half its size makes the
            // returned point land on that center. For this reason the transform is set even when
            // the rotation is 0.
            TranslateTransform translate = new TranslateTransform();
            translate.X = -arrangeParams.Width / 2;
            translate.Y = -arrangeParams.Height / 2;
            transformGroup.Children.Add(translate);

            element.RenderTransform = transformGroup;

            return new Point(left, top);
        }
        
        /// <summary>
        /// Copies Center into RelativeX and RelativeY of each Pinpoint indicator so pinpoints
        /// follow the arc center; other indicators are left unchanged.
        /// </summary>
        private void PositionPinpoints()
        {
            foreach (DependencyObject element in this.Indicators)
            {
                if (element is Pinpoint)
                {
                    var pinpoint = element as Pinpoint;
                    ScaleObject.SetRelativeX(pinpoint, this.Center.X);
                    ScaleObject.SetRelativeY(pinpoint, this.Center.Y);
                }
            }
        }

        /// <summary>
        /// The arguments are ignored, and nothing happens until a ScalePath exists.
        /// </summary>
        private void RadialScale_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ScalePath != null)
            {
                this.UpdateScaleBar();
                this.DefaultIndicatorGroup.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Converts a clockwise angle from the arc's start into a value: angle / SweepAngle, or
        /// (360 - angle) / SweepAngle when reversed, passed through Distribution. A zero sweep
        /// gives NaN. Example: SweepAngle 300 and angle 150 give 0.5.
        /// </summary>
        private double GetValueByAngle(double angle)
        {
            if (this.SweepAngle == 0)
            {
                return double.NaN;
            }

            double value = this.Min;
            if (this.IsReversed)
            {
                value = (360 - angle) / this.SweepAngle;
            }
            else
            {
                value = angle / this.SweepAngle;
            }

            value = this.Distribution.GetAbsoluteValue(this.Min, this.Max, value);
            return value;
        }

        /// <summary>
        /// Carries what GetObjectPosition works out for one element: the angle in degrees, the
        /// radius before the half-height adjustment, the element's size, and whether it counts as
        /// inverted.
        /// </summary>
        private class ScaleObjectArrangeParams
        {
            public double Angle { get; set; }

            public double Height { get; set; }

            public bool IsInverted { get; set; }

            public double Radius { get; set; }

            public double Width { get; set; }
        }
    }
}
