/*
 * Lays out a straight gauge scale, horizontal or vertical, inside its cell. Relative position and
 * length properties, all fractions of CellSize, fix where the bar starts and how long it is.
 * GetObjectValuePosition maps a value to a coordinate along the bar, GetObjectScalePosition maps
 * it to a coordinate across the bar, and GetObjectPosition combines the two for each placed
 * element. UpdateScaleBar rebuilds a LinearScaleGeometry on resize and on layout-property changes
 * once a ScalePath exists; that geometry feeds both the drawn path and the across-bar offsets.
 * GetValueByPoint runs the along-bar mapping in reverse.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Gauge
{
    /// <summary>
    /// Represent a basic class for linear type scales.
    /// </summary>
    public class LinearScale : GraphicScale
    {
        /// <summary>
        /// Registers the Orientation DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation),
            typeof(LinearScale), new PropertyMetadata(Orientation.Vertical, AppearancePropertyHandler));

        /// <summary>
        /// Registers the RelativeHeight DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RelativeHeightProperty = DependencyProperty.Register(
            "RelativeHeight", typeof(double), typeof(LinearScale),
            new PropertyMetadata(0.9, AppearancePropertyHandler));

        /// <summary>
        /// Registers the RelativeWidth DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RelativeWidthProperty = DependencyProperty.Register(
            "RelativeWidth", typeof(double), typeof(LinearScale),
            new PropertyMetadata(0.9, AppearancePropertyHandler));

        /// <summary>
        /// Registers the RelativeX DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RelativeXProperty = DependencyProperty.Register(
            "RelativeX", typeof(double), typeof(LinearScale),
            new PropertyMetadata(0.05, AppearancePropertyHandler));

        /// <summary>
        /// Registers the RelativeY DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RelativeYProperty = DependencyProperty.Register(
            "RelativeY", typeof(double), typeof(LinearScale),
            new PropertyMetadata(0.5, AppearancePropertyHandler));

        /// <summary>
        /// Registers the RotateForVertical DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty RotateForVerticalProperty = DependencyProperty.RegisterAttached(
            "RotateForVertical",
            typeof(bool), typeof(LinearScale),
            new PropertyMetadata(false, RotateForVerticalChangedHandler));

        /// <summary>
        /// Geometry from the latest UpdateScaleBar call, replaced on each rebuild. It stays null
        /// until a ScalePath exists, and while it is null GetObjectScalePosition treats the bar as
        /// having zero thickness.
        /// </summary>
        private LinearBarGeometry geometry;

        static LinearScale()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(LinearScale), new FrameworkPropertyMetadata(typeof(LinearScale)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LinearScale"/> class.
        /// </summary>
        public LinearScale()
        {
            // Resizes rebuild the bar through LinearScale_SizeChanged; AppearancePropertyHandler
            // calls the same handler directly.
            this.SizeChanged += this.LinearScale_SizeChanged;
        }

        /// <summary>
        /// Gets or sets the Orientation property.
        /// </summary>
        [SRCategory("Layout")]
        public Orientation Orientation
        {
            get
            {
                return (Orientation)this.GetValue(LinearScale.OrientationProperty);
            }
            set
            {
                this.SetValue(LinearScale.OrientationProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RelativeHeight property.
        /// </summary>
        [SRCategory("Layout")]
        public double RelativeHeight
        {
            get
            {
                return (double)this.GetValue(LinearScale.RelativeHeightProperty);
            }
            set
            {
                this.SetValue(LinearScale.RelativeHeightProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RelativeWidth property.
        /// </summary>
        [SRCategory("Layout")]
        public double RelativeWidth
        {
            get
            {
                return (double)this.GetValue(LinearScale.RelativeWidthProperty);
            }
            set
            {
                this.SetValue(LinearScale.RelativeWidthProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RelativeX property.
        /// </summary>
        [SRCategory("Layout")]
        public double RelativeX
        {
            get
            {
                return (double)this.GetValue(LinearScale.RelativeXProperty);
            }
            set
            {
                this.SetValue(LinearScale.RelativeXProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the RelativeY property.
        /// </summary>
        [SRCategory("Layout")]
        public double RelativeY
        {
            get
            {
                return (double)this.GetValue(LinearScale.RelativeYProperty);
            }
            set
            {
                this.SetValue(LinearScale.RelativeYProperty, value);
            }
        }

        /// <summary>
        /// Gets the value of RotateForVertical attached property for a specified object.
        /// </summary>
        /// <param name="element">Element to read the property value from.</param>
        /// <returns>Property value of the element.</returns>
        public static bool GetRotateForVertical(DependencyObject element)
        {
            return (bool)element.GetValue(LinearScale.RotateForVerticalProperty);
        }

        /// <summary>
        /// Sets the value of RotateForVertical attached property to a specified element.
        /// </summary>
        /// <param name="element">Element to add the attached property to.</param>
        /// <param name="value">Value to set to the attached property.</param>
        public static void SetRotateForVertical(DependencyObject element, bool value)
        {
            element.SetValue(LinearScale.RotateForVerticalProperty, value);
        }

        /// <summary>
        /// Returns the value corresponding to a specified point in the scale.
        /// </summary>
        /// <param name="point">Point corresponding to a specified value.</param>
        /// <returns>The scale value at the point.</returns>
        public override double GetValueByPoint(Point point)
        {
            double value = double.NaN;
            // A zero relative size would make the divisor zero, so the result stays NaN. Both
            // sizes are checked whatever the Orientation.
            if (this.RelativeHeight != 0 && this.RelativeWidth != 0)
            {
                double dimensional;
                double axial;
                // A vertical scale flips this flag because screen Y grows downward while,
                // unreversed, Min sits at the bottom; a horizontal scale keeps Min at the left.
                var reverse = this.IsReversed;
                if (this.Orientation == Orientation.Horizontal)
                {
                    // Horizontal example: CellSize.Width 200, RelativeX 0.05 and RelativeWidth 0.9
                    // give axial 180 and a bar starting at 10, so point.X 100 gives dimensional 90
                    // and a fraction of 0.5.
                    axial = this.CellSize.Width * this.RelativeWidth;
                    dimensional = point.X - (this.CellSize.Width * this.RelativeX);
                }
                else
                {
                    axial = this.CellSize.Height * this.RelativeHeight;
                    dimensional = point.Y - (this.CellSize.Height * this.RelativeY);
                    reverse = !reverse;
                }

                // Vertical example: CellSize.Height 200, RelativeY 0.05, RelativeHeight 0.9 and
                // point.Y 55 give dimensional 45, and unreversed 1 - 45/180 = 0.75, three quarters
                // of the way from Min.
                if (reverse)
                {
                    value = 1d - (dimensional / axial);
                }
                else
                {
                    value = dimensional / axial;
                }
                // Distribution turns the fraction into a scale value. Points beyond the bar give
                // fractions outside 0..1, which is why the result is clamped to Min..Max next.
                value = this.Distribution.GetAbsoluteValue(this.Min, this.Max, value);
                if (value < this.Min)
                {
                    value = this.Min;
                }
                else if (value > this.Max)
                {
                    value = this.Max;
                }
            }

            return value;
        }

        /// <summary>
        /// Returns the coordinate across the bar (Y for horizontal, X for vertical) where an
        /// element of objectSize starts. It works from the bar's center line, the bar's
        /// half-thickness at the value and the requested location.
        /// </summary>
        internal double GetObjectScalePosition(ScaleObjectLocation objectLocation, GaugeMeasure relativeOffset, double value, double objectSize)
        {
            double dimensional = 0;
            Size size = this.CellSize;
            // axial is the cell's cross dimension; it sets both the center line and the size of
            // relative offsets.
            double axial = this.Orientation == Orientation.Horizontal ? size.Height : size.Width;
            // Distance from the center line to either bar edge at this value, the same quantity
            // LinearScaleGeometry adds and subtracts for its corners. It is 0 before any geometry
            // exists.
            double baseAxis = this.geometry != null ? this.geometry.GetScaleAxisOffset(this.Min, this.Max, value) : 0;
            // A relative offset is a fraction of the cross dimension; an absolute offset is used
            // as is.
            double offset = relativeOffset.IsAbsolute ? relativeOffset.Value : axial * relativeOffset.Value;
            
            dimensional = axial * (this.Orientation == Orientation.Horizontal ? this.RelativeY : this.RelativeX);
            // Example, horizontal: cell height 100 and RelativeY 0.5 give a center line at 50;
            // with baseAxis 5, objectSize 10 and relative offset 0.02 (that is, 2), Outside yields
            // 50-5-10-2 = 33, so the element ends 2 before the bar edge. Inside yields 57, and
            // OverCenter yields 45, centered on the line with no offset.
            switch (objectLocation)
            {
                case ScaleObjectLocation.Outside:
                    dimensional += -baseAxis - objectSize - offset;
                    break;
                case ScaleObjectLocation.CenterOutside:
                    // The Center cases measure from the center line and ignore the bar thickness.
                    dimensional += -objectSize - offset;
                    break;
                case ScaleObjectLocation.OverOutside:
                    // Starts offset past the smaller-coordinate edge and extends over the bar.
                    dimensional += -baseAxis + offset;
                    break;
                case ScaleObjectLocation.OverCenter:
                    dimensional += -objectSize / 2;
                    break;
                case ScaleObjectLocation.CenterInside:
                    dimensional += offset;
                    break;
                case ScaleObjectLocation.OverInside:
                    // Ends offset short of the larger-coordinate edge, so the element overlaps the
                    // bar from that side.
                    dimensional += baseAxis - offset - objectSize;
                    break;
                case ScaleObjectLocation.Inside:
                    dimensional += baseAxis + offset;
                    break;
                default:
                    break;
            }

            return dimensional;
        }

        /// <summary>
        /// Maps a value to the coordinate along the bar (X for horizontal, Y for vertical): the
        /// start coordinate plus the Distribution fraction times the bar length. Vertical
        /// unreversed and horizontal reversed count from the far end.
        /// </summary>
        internal double GetObjectValuePosition(double value)
        {
            Size cellSize = this.CellSize;
            double axis = this.Orientation == Orientation.Horizontal ? cellSize.Width : cellSize.Height;
            // With no Distribution this start coordinate is returned unchanged, so every value
            // lands at the bar's start.
            double direction = axis * (this.Orientation == Orientation.Horizontal ? this.RelativeX : this.RelativeY);
            double length = axis * (this.Orientation == Orientation.Horizontal ? this.RelativeWidth : this.RelativeHeight);
            
            if (this.Distribution != null)
            {
                // Example: width 200, RelativeX 0.05 and RelativeWidth 0.9 give start 10 and
                // length 180. A fraction of 0.25 lands at 55 unreversed and at 10 + 135 = 145
                // reversed.
                double relativeValue = this.Distribution.GetRelativeValue(this.Min, this.Max, value);
                if (this.IsReversed)
                {
                    if (this.Orientation == Orientation.Vertical)
                    {
                        direction += length * relativeValue;
                    }
                    else
                    {
                        direction += length * (1 - relativeValue);
                    }
                }
                else
                {
                    if (this.Orientation == Orientation.Vertical)
                    {
                        // Counting from the bottom puts Min at the larger Y and Max at the top.
                        direction += length * (1 - relativeValue);
                    }
                    else
                    {
                        direction += length * relativeValue;
                    }
                }
            }

            return direction;
        }

        /// <summary>
        /// Updates the geometry of the scale.
        /// </summary>
        protected internal override void UpdateScaleBar()
        {
            // Without a ScalePath nothing is rebuilt and the geometry field keeps its previous
            // value.
            if (this.ScalePath != null)
            {
                // A new geometry is built each time because LinearScaleGeometry copies Min, Max,
                // StartWidth and EndWidth when it is constructed.
                this.geometry = new LinearScaleGeometry(this);
                this.ScalePath.Data = this.geometry.GetGeometry(this.Min, this.Max);
            }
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
            Point point = new Point();
            Size elementSize = ScaleBase.GetFrameworkElementSize(element);
            if (this.Orientation == Orientation.Vertical)
            {
                // On a vertical scale, X is the across-bar position (sized by the element's width)
                // and Y is the value position moved up by half the height, which centers the
                // element on its value. A horizontal scale swaps the two roles.
                point = new Point(
                    this.GetObjectScalePosition(location, offset, value, elementSize.Width),
                    this.GetObjectValuePosition(value) - (elementSize.Height / 2));
            }
            else
            {
                point = new Point(
                    this.GetObjectValuePosition(value) - (elementSize.Width / 2),
                    this.GetObjectScalePosition(location, offset, value, elementSize.Height));
            }

            // The flag is read from the element, where it is set as an attached property. When it
            // is false, the element's RenderTransform is not touched.
            bool rotateForVertical = LinearScale.GetRotateForVertical(element);
            if (rotateForVertical)
            {
                if (this.Orientation == Orientation.Vertical)
                {
                    // The element turns -90 degrees about its own center. Its layout box does not
                    // change, so the X above was computed from the unrotated width.
                    var group = new TransformGroup();
                    RotateTransform rT = new RotateTransform();
                    rT.Angle = -90;
                    rT.CenterX = elementSize.Width / 2;
                    rT.CenterY = elementSize.Height / 2;
                    group.Children.Add(rT);

                    // The shift slides the rotated element back against the side its location
                    // anchors. Example: a 40x10 element placed Outside spans X..X+40, but once
                    // rotated it covers only X+15..X+25; shifting by (40-10)/2 = 15 moves it to
                    // X+30..X+40, keeping its bar-facing edge in place.
                    Point offsetPoint = GetTranslateByLocation(location, elementSize);
                    TranslateTransform tT = new TranslateTransform();
                    tT.X = offsetPoint.X;
                    tT.Y = offsetPoint.Y;
                    group.Children.Add(tT);

                    element.RenderTransform = group;
                }
                else
                {
                    // On a horizontal scale the flag clears the RenderTransform instead of
                    // rotating the element.
                    element.RenderTransform = null;
                }
            }

            return point;
        }

        /// <summary>
        /// Called after the <see cref="M:System.Windows.FrameworkElement.Initialize"/> method has been called.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs"/> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(LinearScale));
        }

        /// <summary>
        /// Change callback for the layout properties. It rebuilds the bar through the size handler,
        /// passing null arguments that the handler ignores, and then invalidates measure.
        /// </summary>
        private static void AppearancePropertyHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var linearScale = source as LinearScale;
            if (linearScale != null)
            {
                linearScale.LinearScale_SizeChanged(source, null);
                linearScale.InvalidateMeasure();
            }
        }

        /// <summary>
        /// Gives the X shift that keeps an element rotated -90 degrees flush with the edge its
        /// location anchors. Right-anchored locations (Outside, CenterOutside, OverInside) shift by
        /// (width-height)/2, left-anchored ones (Inside, CenterInside, OverOutside) by the negative
        /// of that, and OverCenter does not shift.
        /// </summary>
        private static Point GetTranslateByLocation(ScaleObjectLocation objectLocation, Size size)
        {
            Point point = new Point();
            // Y stays 0 because the element is already centered on its value along the bar.
            switch (objectLocation)
            {
                case ScaleObjectLocation.CenterOutside:
                case ScaleObjectLocation.Outside:
                case ScaleObjectLocation.OverInside:
                    point = new Point((size.Width - size.Height) / 2, 0);
                    break;
                case ScaleObjectLocation.Inside:
                case ScaleObjectLocation.CenterInside:
                case ScaleObjectLocation.OverOutside:
                    point = new Point((size.Height - size.Width) / 2, 0);
                    break;
                case ScaleObjectLocation.OverCenter:
                    point = new Point(0, 0);
                    break;
                default:
                    break;
            }

            return point;
        }

        /// <summary>
        /// Runs when the attached flag changes on an element. The element's owner, found through
        /// ScaleObject.GetOwner, positions it again; an element without an owner is left alone.
        /// </summary>
        private static void RotateForVerticalChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var scale = ScaleObject.GetOwner(source);
            if (scale != null)
            {
                scale.PositionObject(source);
            }
        }
        
        /// <summary>
        /// The arguments are ignored, and nothing happens until a ScalePath exists.
        /// </summary>
        private void LinearScale_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ScalePath != null)
            {
                this.UpdateScaleBar();
                // After the bar changes, the default indicator group is asked to measure again as
                // well.
                this.DefaultIndicatorGroup.InvalidateMeasure();
            }
        }
    }
}
