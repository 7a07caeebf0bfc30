/*
 * Describes a hot spot as a point given by X and Y values, each in its own unit, plus an optional
 * element name and a coordinate system, all held as dependency properties. Parse builds one from a
 * comma-separated string, filling properties by how many fields there are and whether each field
 * reads as a number. GetShift picks a calculation by CoordinateSystem. Both calculations locate
 * one element relative to another, turn X and Y into a pixel offset inside the hot spot element,
 * and return that offset less the element's origin, along with a relative transform origin. The
 * Kml calculation differs from the default only in how Y is measured for Fraction and Pixels
 * units.
 */
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Associates HotSpotConverter as the type converter, the mechanism the framework uses when a
    /// HotSpot value is given as text, such as an attribute in markup.
    /// </summary>
    [System.ComponentModel.TypeConverterAttribute(typeof(HotSpotConverter))]
    public class HotSpot : System.Windows.DependencyObject
    {
        public static readonly System.Windows.DependencyProperty CoordinateSystemProperty;

        public static readonly System.Windows.DependencyProperty ElementNameProperty;

        public static readonly System.Windows.DependencyProperty XProperty;

        public static readonly System.Windows.DependencyProperty XUnitsProperty;

        public static readonly System.Windows.DependencyProperty YProperty;

        public static readonly System.Windows.DependencyProperty YUnitsProperty;

        /// <summary>
        /// Registers all six properties on HotSpot with the same changed callback. The defaults are
        /// CoordinateSystem RadMap, ElementName null, X and Y 0.5, and XUnits and YUnits Fraction,
        /// so an unconfigured hot spot is the centre of the element.
        /// </summary>
        static HotSpot()
        {
            CoordinateSystemProperty = System.Windows.DependencyProperty.Register(
                "CoordinateSystem",
                typeof(Telerik.Windows.Controls.HotspotCoordinateSystem),
                typeof(Telerik.Windows.Controls.HotSpot),
                new System.Windows.PropertyMetadata(Telerik.Windows.Controls.HotspotCoordinateSystem.RadMap, new System.Windows.PropertyChangedCallback(HotSpotChangedHandler)));

            ElementNameProperty = System.Windows.DependencyProperty.Register(
                "ElementName",
                typeof(string),
                typeof(Telerik.Windows.Controls.HotSpot),
                new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(HotSpotChangedHandler)));

            XProperty = System.Windows.DependencyProperty.Register(
                "X",
                typeof(double),
                typeof(Telerik.Windows.Controls.HotSpot),
                new System.Windows.PropertyMetadata(0.5, new System.Windows.PropertyChangedCallback(HotSpotChangedHandler)));

            XUnitsProperty = System.Windows.DependencyProperty.Register(
                "XUnits",
                typeof(Telerik.Windows.Controls.HotSpotUnit),
                typeof(Telerik.Windows.Controls.HotSpot),
                new System.Windows.PropertyMetadata(Telerik.Windows.Controls.HotSpotUnit.Fraction, new System.Windows.PropertyChangedCallback(HotSpotChangedHandler)));

            YProperty = System.Windows.DependencyProperty.Register(
                "Y",
                typeof(double),
                typeof(Telerik.Windows.Controls.HotSpot),
                new System.Windows.PropertyMetadata(0.5, new System.Windows.PropertyChangedCallback(HotSpotChangedHandler)));

            YUnitsProperty = System.Windows.DependencyProperty.Register(
                "YUnits",
                typeof(Telerik.Windows.Controls.HotSpotUnit),
                typeof(Telerik.Windows.Controls.HotSpot),
                new System.Windows.PropertyMetadata(Telerik.Windows.Controls.HotSpotUnit.Fraction, new System.Windows.PropertyChangedCallback(HotSpotChangedHandler)));
        }
        public HotSpot()
        {
        }
        public Telerik.Windows.Controls.HotspotCoordinateSystem CoordinateSystem
        {
            get { return (Telerik.Windows.Controls.HotspotCoordinateSystem)this.GetValue(CoordinateSystemProperty); }
            set { this.SetValue(CoordinateSystemProperty, value); }
        }
        public string ElementName
        {
            get { return (string)this.GetValue(ElementNameProperty); }
            set { this.SetValue(ElementNameProperty, value); }
        }
        public double X
        {
            get { return (double)this.GetValue(XProperty); }
            set { this.SetValue(XProperty, value); }
        }
        public Telerik.Windows.Controls.HotSpotUnit XUnits
        {
            get { return (Telerik.Windows.Controls.HotSpotUnit)this.GetValue(XUnitsProperty); }
            set { this.SetValue(XUnitsProperty, value); }
        }
        public double Y
        {
            get { return (double)this.GetValue(YProperty); }
            set { this.SetValue(YProperty, value); }
        }
        public Telerik.Windows.Controls.HotSpotUnit YUnits
        {
            get { return (Telerik.Windows.Controls.HotSpotUnit)this.GetValue(YUnitsProperty); }
            set { this.SetValue(YUnitsProperty, value); }
        }
        /// <summary>
        /// Reads a comma-separated string by field count. One field sets X. With two fields, the
        /// second is Y if it parses as a number, otherwise an XUnits name. With three fields, the
        /// second is read the same way; after a Y, the third is ElementName; after XUnits, the
        /// third is Y if numeric, otherwise ElementName. Four or more fields follow the fixed order
        /// X, XUnits, Y, YUnits, ElementName, CoordinateSystem, and fields past the sixth are
        /// ignored. Properties not given keep their defaults.
        /// </summary>
        public static Telerik.Windows.Controls.HotSpot Parse(string source)
        {
            // Null and empty input both raise ArgumentNullException. This check sits outside the
            // try block, so it is not turned into a FormatException.
            if (string.IsNullOrEmpty(source))
            {
                throw new System.ArgumentNullException("source");
            }

            try
            {
                Telerik.Windows.Controls.HotSpot hotSpot = new Telerik.Windows.Controls.HotSpot();
                // Example: "0.5,Fraction,1,Pixels,Pin" yields X 0.5, XUnits Fraction, Y 1, YUnits
                // Pixels and ElementName Pin.
                string[] parts = source.Split(',');
                // Invariant culture makes the period the decimal separator whatever the thread
                // culture is, which also keeps decimals from clashing with the comma used to split
                // fields.
                System.IFormatProvider culture = System.Globalization.CultureInfo.InvariantCulture;

                // The first field is always X and must be numeric; a failure here surfaces as the
                // FormatException from the catch block.
                hotSpot.X = double.Parse(parts[0], culture);

                // Example: "10,20" sets X 10 and Y 20, while "10,Pixels" sets X 10 and XUnits
                // Pixels, leaving Y at 0.5.
                if (parts.Length == 2)
                {
                    double y;
                    if (double.TryParse(parts[1], System.Globalization.NumberStyles.Number, culture, out y))
                    {
                        hotSpot.Y = y;
                    }
                    else
                    {
                        // Enum names are matched case-sensitively; an unknown name throws, and the
                        // catch block rewraps it.
                        hotSpot.XUnits = (Telerik.Windows.Controls.HotSpotUnit)System.Enum.Parse(typeof(Telerik.Windows.Controls.HotSpotUnit), parts[1], false);
                    }
                }
                else if (parts.Length == 3)
                {
                    double y;
                    if (double.TryParse(parts[1], System.Globalization.NumberStyles.Number, culture, out y))
                    {
                        hotSpot.Y = y;
                    }
                    else
                    {
                        hotSpot.XUnits = (Telerik.Windows.Controls.HotSpotUnit)System.Enum.Parse(typeof(Telerik.Windows.Controls.HotSpotUnit), parts[1], false);
                        // NaN marks that Y has not been read yet, so the check below tries the
                        // third field as Y. Example: "5,Pixels,8" gives X 5, XUnits Pixels and Y
                        // 8, while "5,Pixels,Pin" gives ElementName Pin instead.
                        y = double.NaN;
                    }

                    if (double.IsNaN(y))
                    {
                        if (double.TryParse(parts[2], System.Globalization.NumberStyles.Number, culture, out y))
                        {
                            hotSpot.Y = y;
                        }
                        else
                        {
                            hotSpot.ElementName = parts[2];
                        }
                    }
                    else
                    {
                        // The second field was Y, so the third is stored as ElementName as is,
                        // without the space trimming the long form applies. Example: "0.5,1,Pin".
                        hotSpot.ElementName = parts[2];
                    }
                }
                else
                {
                    // Four or more fields. Unlike the shorter forms, here the second field must be
                    // a unit name and the third must be numeric.
                    if (parts.Length > 1)
                    {
                        hotSpot.XUnits = (Telerik.Windows.Controls.HotSpotUnit)System.Enum.Parse(typeof(Telerik.Windows.Controls.HotSpotUnit), parts[1], false);
                    }

                    if (parts.Length > 2)
                    {
                        hotSpot.Y = double.Parse(parts[2], culture);
                    }

                    if (parts.Length > 3)
                    {
                        hotSpot.YUnits = (Telerik.Windows.Controls.HotSpotUnit)System.Enum.Parse(typeof(Telerik.Windows.Controls.HotSpotUnit), parts[3], false);
                    }

                    if (parts.Length > 4)
                    {
                        // Only space characters are trimmed from the name; other whitespace stays.
                        hotSpot.ElementName = parts[4].Trim(' ');
                    }

                    if (parts.Length > 5)
                    {
                        // CoordinateSystem is read only from the sixth field, so every shorter
                        // form keeps the RadMap default.
                        hotSpot.CoordinateSystem = (Telerik.Windows.Controls.HotspotCoordinateSystem)System.Enum.Parse(typeof(Telerik.Windows.Controls.HotspotCoordinateSystem), parts[5], false);
                    }
                }

                return hotSpot;
            }
            catch (System.Exception ex)
            {
                // Any failure inside the try block, such as a non-numeric X or an unknown enum
                // name, is rewrapped as FormatException with the original exception kept as the
                // inner exception.
                throw new System.FormatException("Input string was not in a correct format.", ex);
            }
        }
        /// <summary>
        /// Chooses the calculation by CoordinateSystem. Any value other than RadMap or Kml returns
        /// the initial shift unchanged: a zero decrement and a centred transform origin of (0.5,
        /// 0.5).
        /// </summary>
        internal Telerik.Windows.Controls.HotspotShift GetShift(System.Windows.FrameworkElement element, System.Windows.FrameworkElement hotSpotElement)
        {
            Telerik.Windows.Controls.HotspotShift shift = new Telerik.Windows.Controls.HotspotShift()
            {
                Decrement = new System.Windows.Point(0, 0),
                TransformOrigin = new System.Windows.Point(0.5, 0.5)
            };

            switch (this.CoordinateSystem)
            {
                case Telerik.Windows.Controls.HotspotCoordinateSystem.RadMap:
                    shift = this.CalculateDefaultShift(element, hotSpotElement);
                    break;

                case Telerik.Windows.Controls.HotspotCoordinateSystem.Kml:
                    shift = this.CalculateKmlShift(element, hotSpotElement);
                    break;
            }

            return shift;
        }
        private static void HotSpotChangedHandler(System.Windows.DependencyObject source, System.Windows.DependencyPropertyChangedEventArgs eventArgs)
        {
        }
        /// <summary>
        /// Finds element's top-left corner in hotSpotElement's coordinates and converts X and Y to
        /// a pixel offset inside hotSpotElement. It returns Decrement as offset minus that origin,
        /// and TransformOrigin as the same distance divided by element's size. Each size comes from
        /// the explicit Width or Height when positive, then the actual size, then the desired size.
        /// An unset Width is NaN, which fails the &gt; 0 test. If all three sizes are zero, the
        /// double division gives infinity or NaN rather than an exception.
        /// </summary>
        private Telerik.Windows.Controls.HotspotShift CalculateDefaultShift(System.Windows.FrameworkElement element, System.Windows.FrameworkElement hotSpotElement)
        {
            System.Windows.Media.GeneralTransform transform = element.TransformToVisual(hotSpotElement);
            // Mapping (0,0) through the transform gives the position of element's top-left corner
            // in hotSpotElement's coordinates. When both arguments are the same element, this is
            // (0,0).
            System.Windows.Point origin = transform.Transform(new System.Windows.Point(0, 0));
            // When hotSpotElement is a separate element, its own RenderTransform is applied on
            // top, so origin also reflects that transform.
            if (hotSpotElement != element && hotSpotElement.RenderTransform != null)
            {
                origin = hotSpotElement.RenderTransform.Transform(origin);
            }

            System.Windows.Point offset = new System.Windows.Point(0, 0);
            System.Windows.Point transformOrigin = new System.Windows.Point(0.5, 0.5);

            switch (this.XUnits)
            {
                // Example: X 0.5, hotSpotElement width 20, and the same element, so origin 0. This
                // gives offset.X 10, transformOrigin.X 10 / 20 = 0.5, and Decrement.X 10.
                case Telerik.Windows.Controls.HotSpotUnit.Fraction:
                    if (hotSpotElement.Width > 0)
                    {
                        offset.X = hotSpotElement.Width * this.X;
                    }
                    else if (hotSpotElement.ActualWidth > 0)
                    {
                        offset.X = hotSpotElement.ActualWidth * this.X;
                    }
                    else
                    {
                        offset.X = hotSpotElement.DesiredSize.Width * this.X;
                    }

                    if (element.Width > 0)
                    {
                        transformOrigin.X = (-origin.X + offset.X) / element.Width;
                    }
                    else if (element.ActualWidth > 0)
                    {
                        transformOrigin.X = (-origin.X + offset.X) / element.ActualWidth;
                    }
                    else
                    {
                        transformOrigin.X = (-origin.X + offset.X) / element.DesiredSize.Width;
                    }
                    break;

                // Pixels takes X directly as the offset and sets the horizontal transform origin
                // to the left edge.
                case Telerik.Windows.Controls.HotSpotUnit.Pixels:
                    offset.X = this.X;
                    transformOrigin.X = 0;
                    break;

                // InsetPixels measures the offset back from the right edge, while transformOrigin
                // is computed from X itself. Example: width 20, X 4, origin 0 gives offset.X 16
                // and Decrement.X 16, with transformOrigin.X 4 / 20 = 0.2.
                case Telerik.Windows.Controls.HotSpotUnit.InsetPixels:
                    if (hotSpotElement.Width > 0)
                    {
                        offset.X = hotSpotElement.Width - this.X;
                    }
                    else if (hotSpotElement.ActualWidth > 0)
                    {
                        offset.X = hotSpotElement.ActualWidth - this.X;
                    }
                    else
                    {
                        offset.X = hotSpotElement.DesiredSize.Width - this.X;
                    }

                    if (element.Width > 0)
                    {
                        transformOrigin.X = (-origin.X + this.X) / element.Width;
                    }
                    else if (element.ActualWidth > 0)
                    {
                        transformOrigin.X = (-origin.X + this.X) / element.ActualWidth;
                    }
                    else
                    {
                        transformOrigin.X = (-origin.X + this.X) / element.DesiredSize.Width;
                    }
                    break;
            }

            // Y follows the same rules as X, except that InsetPixels takes Y directly as the
            // offset instead of subtracting it from the height.
            switch (this.YUnits)
            {
                case Telerik.Windows.Controls.HotSpotUnit.Fraction:
                    if (hotSpotElement.Height > 0)
                    {
                        offset.Y = hotSpotElement.Height * this.Y;
                    }
                    else if (hotSpotElement.ActualHeight > 0)
                    {
                        offset.Y = hotSpotElement.ActualHeight * this.Y;
                    }
                    else
                    {
                        offset.Y = hotSpotElement.DesiredSize.Height * this.Y;
                    }

                    if (element.Height > 0)
                    {
                        transformOrigin.Y = (-origin.Y + offset.Y) / element.Height;
                    }
                    else if (element.ActualHeight > 0)
                    {
                        transformOrigin.Y = (-origin.Y + offset.Y) / element.ActualHeight;
                    }
                    else
                    {
                        transformOrigin.Y = (-origin.Y + offset.Y) / element.DesiredSize.Height;
                    }
                    break;

                case Telerik.Windows.Controls.HotSpotUnit.Pixels:
                    offset.Y = this.Y;
                    transformOrigin.Y = 0;
                    break;

                case Telerik.Windows.Controls.HotSpotUnit.InsetPixels:
                    offset.Y = this.Y;
                    if (element.Height > 0)
                    {
                        transformOrigin.Y = (-origin.Y + this.Y) / element.Height;
                    }
                    else if (element.ActualHeight > 0)
                    {
                        transformOrigin.Y = (-origin.Y + this.Y) / element.ActualHeight;
                    }
                    else
                    {
                        transformOrigin.Y = (-origin.Y + this.Y) / element.DesiredSize.Height;
                    }
                    break;
            }

            // On each axis, Decrement is the offset less the origin. Example: origin (5, 0) and
            // offset (10, 10) give (5, 10).
            return new Telerik.Windows.Controls.HotspotShift()
            {
                Decrement = new System.Windows.Point(-origin.X + offset.X, -origin.Y + offset.Y),
                TransformOrigin = transformOrigin
            };
        }
        /// <summary>
        /// Locates origin the same way as CalculateDefaultShift and handles X identically. Only the
        /// Fraction and Pixels cases for Y differ: they measure Y up from the bottom edge of
        /// hotSpotElement.
        /// </summary>
        private Telerik.Windows.Controls.HotspotShift CalculateKmlShift(System.Windows.FrameworkElement element, System.Windows.FrameworkElement hotSpotElement)
        {
            System.Windows.Media.GeneralTransform transform = element.TransformToVisual(hotSpotElement);
            System.Windows.Point origin = transform.Transform(new System.Windows.Point(0, 0));
            if (hotSpotElement != element && hotSpotElement.RenderTransform != null)
            {
                origin = hotSpotElement.RenderTransform.Transform(origin);
            }

            System.Windows.Point offset = new System.Windows.Point(0, 0);
            System.Windows.Point transformOrigin = new System.Windows.Point(0.5, 0.5);

            switch (this.XUnits)
            {
                case Telerik.Windows.Controls.HotSpotUnit.Fraction:
                    if (hotSpotElement.Width > 0)
                    {
                        offset.X = hotSpotElement.Width * this.X;
                    }
                    else if (hotSpotElement.ActualWidth > 0)
                    {
                        offset.X = hotSpotElement.ActualWidth * this.X;
                    }
                    else
                    {
                        offset.X = hotSpotElement.DesiredSize.Width * this.X;
                    }

                    if (element.Width > 0)
                    {
                        transformOrigin.X = (-origin.X + offset.X) / element.Width;
                    }
                    else if (element.ActualWidth > 0)
                    {
                        transformOrigin.X = (-origin.X + offset.X) / element.ActualWidth;
                    }
                    else
                    {
                        transformOrigin.X = (-origin.X + offset.X) / element.DesiredSize.Width;
                    }
                    break;

                case Telerik.Windows.Controls.HotSpotUnit.Pixels:
                    offset.X = this.X;
                    transformOrigin.X = 0;
                    break;

                case Telerik.Windows.Controls.HotSpotUnit.InsetPixels:
                    if (hotSpotElement.Width > 0)
                    {
                        offset.X = hotSpotElement.Width - this.X;
                    }
                    else if (hotSpotElement.ActualWidth > 0)
                    {
                        offset.X = hotSpotElement.ActualWidth - this.X;
                    }
                    else
                    {
                        offset.X = hotSpotElement.DesiredSize.Width - this.X;
                    }

                    if (element.Width > 0)
                    {
                        transformOrigin.X = (-origin.X + this.X) / element.Width;
                    }
                    else if (element.ActualWidth > 0)
                    {
                        transformOrigin.X = (-origin.X + this.X) / element.ActualWidth;
                    }
                    else
                    {
                        transformOrigin.X = (-origin.X + this.X) / element.DesiredSize.Width;
                    }
                    break;
            }

            switch (this.YUnits)
            {
                // Fraction Y is flipped with 1 - Y. Example: Y 0.25 with height 40 gives offset.Y
                // 30, which is 10 pixels above the bottom edge.
                case Telerik.Windows.Controls.HotSpotUnit.Fraction:
                    if (hotSpotElement.Height > 0)
                    {
                        offset.Y = hotSpotElement.Height * (1 - this.Y);
                    }
                    else if (hotSpotElement.ActualHeight > 0)
                    {
                        offset.Y = hotSpotElement.ActualHeight * (1 - this.Y);
                    }
                    else
                    {
                        offset.Y = hotSpotElement.DesiredSize.Height * (1 - this.Y);
                    }

                    if (element.Height > 0)
                    {
                        transformOrigin.Y = (-origin.Y + offset.Y) / element.Height;
                    }
                    else if (element.ActualHeight > 0)
                    {
                        transformOrigin.Y = (-origin.Y + offset.Y) / element.ActualHeight;
                    }
                    else
                    {
                        transformOrigin.Y = (-origin.Y + offset.Y) / element.DesiredSize.Height;
                    }
                    break;

                // Pixels Y counts from the bottom: height 40 and Y 10 give offset.Y 30. The
                // vertical transform origin is set to the top edge, as in the default calculation.
                case Telerik.Windows.Controls.HotSpotUnit.Pixels:
                    if (hotSpotElement.Height > 0)
                    {
                        offset.Y = hotSpotElement.Height - this.Y;
                    }
                    else if (hotSpotElement.ActualHeight > 0)
                    {
                        offset.Y = hotSpotElement.ActualHeight - this.Y;
                    }
                    else
                    {
                        offset.Y = hotSpotElement.DesiredSize.Height - this.Y;
                    }

                    transformOrigin.Y = 0;
                    break;

                // InsetPixels Y is handled exactly as in CalculateDefaultShift.
                case Telerik.Windows.Controls.HotSpotUnit.InsetPixels:
                    offset.Y = this.Y;
                    if (element.Height > 0)
                    {
                        transformOrigin.Y = (-origin.Y + this.Y) / element.Height;
                    }
                    else if (element.ActualHeight > 0)
                    {
                        transformOrigin.Y = (-origin.Y + this.Y) / element.ActualHeight;
                    }
                    else
                    {
                        transformOrigin.Y = (-origin.Y + this.Y) / element.DesiredSize.Height;
                    }
                    break;
            }

            // Combined the same way as in the default calculation, with Decrement equal to offset
            // minus origin.
            return new Telerik.Windows.Controls.HotspotShift()
            {
                Decrement = new System.Windows.Point(-origin.X + offset.X, -origin.Y + offset.Y),
                TransformOrigin = transformOrigin
            };
        }
    }
}
