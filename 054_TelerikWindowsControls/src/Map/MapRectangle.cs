using System.Windows;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Map;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a rectangle based geo shape.
    /// </summary>
    public class MapRectangle:MapShape
    {
        /// <summary>
        /// Handles changes to DegreeHeight, DegreeWidth, Width and Height. Nothing happens until
        /// the shape has a MapControl. UpdateLocation runs before PrepareShape so that GeoSize and
        /// ShapeBasePoint are current before the screen size is worked out again.
        /// </summary>
        private static void SizeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangle rectangle = source as MapRectangle;
            if (rectangle != null && rectangle.MapControl != null)
            {
                rectangle.UpdateLocation();
                rectangle.PrepareShape();
            }
        }

        /// <summary>
        /// Does the same steps as SizeChangedHandler but takes no change event args.
        /// </summary>
        private static void GeoSizeChangedHandler(DependencyObject source)
        {
            MapRectangle rectangle = source as MapRectangle;
            if (rectangle != null && rectangle.MapControl != null)
            {
                rectangle.UpdateLocation();
                rectangle.PrepareShape();
            }
        }

        /// <summary>
        /// Gets or sets the degree bases height of the MapRectangle.
        /// </summary>
        /// <value>The degree bases height of the MapRectangle.</value>
        public double DegreeHeight
        {
            get
            {
                return (double)this.GetValue(DegreeHeightProperty);
            }
            set
            {
                this.SetValue(DegreeHeightProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the degree bases width of the MapRectangle.
        /// </summary>
        /// <value>The degree bases width of the MapRectangle.</value>
        public double DegreeWidth
        {
            get
            {
                return (double)this.GetValue(DegreeWidthProperty);
            }
            set
            {
                this.SetValue(DegreeWidthProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the value of the <see cref="Location"/> attached property. 
        /// This is the location of the shape.
        /// </summary>
        /// <example>
        /// The following example demonstrates how to set the
        /// <see cref="Location"/> property.
        /// <code language="XAML">
        /// <![CDATA[
        /// <telerikMap:MapRectangle Location="-60, 60"/>
        /// ]]>
        /// </code>
        /// <code language="CSHARP">
        /// MapRectangle shape = new MapRectangle();
        /// shape.Location = new Location(50, 30);
        /// </code>
        /// </example>
        /// <value>The location.</value>
        public Location Location
        {
            get
            {
                return MapLayer.GetLocation(this);
            }
            set
            {
                MapLayer.SetLocation(this, value);
            }
        }
        /// <summary>
        /// Gets or sets the X radius of the MapRectangle.
        /// </summary>
        /// <value>The X radius.</value>
        /// <example>
        /// The following example demonstrates the use of the 
        /// <see cref="RadiusX"/> property.
        /// <code language="XAML">
        /// <![CDATA[
        ///  <telerikMap:MapRectangle RadiusX="100"/>
        /// ]]>
        /// </code>
        /// <code language="CSHARP">
        /// MapRectangle shape = new MapRectangle();
        /// shape.RadiusX = 100.0;
        /// </code>
        /// </example>
        public double RadiusX
        {
            get
            {
                return (double)this.GetValue(RadiusXProperty);
            }
            set
            {
                this.SetValue(RadiusXProperty, value);
            }
        }
        /// <summary>
        /// Gets or sets the Y radius of the MapRectangle.
        /// </summary>
        /// <value>The Y radius.</value>
        /// <example>
        /// The following example demonstrates the use of the 
        /// <see cref="RadiusY"/> property.
        /// <code language="XAML">
        /// <![CDATA[
        ///  <telerikMap:MapRectangle RadiusY="90"/>
        /// ]]>
        /// </code>
        /// <code language="CSHARP">
        /// MapRectangle shape = new MapRectangle();
        /// shape.RadiusY = 90.0;
        /// </code>
        /// </example>
        public double RadiusY
        {
            get
            {
                return (double)this.GetValue(RadiusYProperty);
            }
            set
            {
                this.SetValue(RadiusYProperty, value);
            }
        }
        /// <summary>
        /// Gets the bounding rectangle of this geo shape in screen coordinates.
        /// </summary>
        /// <value>The screen bounds.</value>
        public override Rect ScreenBounds
        {
            get
            {
                Point screenPoint = new Point();
                Size screenSize = new Size();
                // With no MapControl the bounds stay a zero-size rectangle at (0,0). With a
                // MapControl but no MapCanvas, only the point is computed and the size stays zero.
                if (this.MapControl != null)
                {
                    screenPoint = this.Location.GetPoint(this.MapControl);
                    if (this.MapCanvas != null)
                    {
                        // Both degree sizes default to NaN. If either one is still NaN, the pixel
                        // Width and Height are used, so setting only DegreeWidth leaves the shape
                        // sized in pixels.
                        if (double.IsNaN(this.DegreeHeight) || double.IsNaN(this.DegreeWidth))
                        {
                            screenSize = this.MapCanvas.GetPixelSize(this.Location, this.Width, this.Height);
                        }
                        else
                        {
                            screenSize = this.MapCanvas.GetPixelSizeFromDegrees(this.Location, this.DegreeWidth, this.DegreeHeight);
                        }
                    }
                }
                return new Rect(screenPoint, screenSize);
            }
        }
        /// <summary>
        /// Changes the location of the <see cref="MapShape"/>.
        /// </summary>
        /// <param name="location">The new location</param>
        /// <example>
        /// The following example shows how to change the current location 
        /// of a <see cref="MapRectangle"/> to "10, 20" using XAML and C# syntaxes.
        /// <code language="XAML">
        /// <![CDATA[
        ///     <telerikMap:MapRectangle Location="1, 2"/>
        /// 	<Button Click="Button_Click"/>
        /// ]]>
        /// </code>
        /// <code language="CSHARP">
        ///<![CDATA[
        /// private void Button_Click(object sender, RoutedEventArgs e)
        ///  {
        ///      shape.MoveTo(new Location(10, 20));
        ///  }
        /// ]]>
        /// </code>
        /// </example>
        public override void MoveTo(Location location)
        {
            this.Location = location;
        }
        /// <summary>
        /// Updates the location.
        /// </summary>
        internal override void UpdateLocation()
        {
            // Uses the same NaN rule as ScreenBounds, and GeoSize ends up in degrees either way.
            // MapControl must not be null here, because the pixel branch calls into it.
            if (double.IsNaN(this.DegreeHeight) || double.IsNaN(this.DegreeWidth))
            {
                this.GeoSize = this.MapControl.GetLatitudeLongitudeSize(this.Location, this.Width, this.Height);
            }
            else
            {
                this.GeoSize = new Size(this.DegreeWidth, this.DegreeHeight);
            }
            this.ShapeBasePoint = this.Location;
        }
        /// <summary>
        /// Prepares the shape.
        /// </summary>
        /// <returns>The actual size of the shape.</returns>
        protected override Size PrepareShape()
        {
            // Corner radii depend only on Location and RadiusX/RadiusY, so they can be set before
            // the size.
            this.SetShapeParameters();

            Rect rc = this.ScreenBounds;
            double width = rc.Width;
            double height = rc.Height;
            // Shape is the Rectangle created in the constructor. If Shape were replaced by another
            // shape type, this cast would give null.
            System.Windows.Shapes.Rectangle rectangle = this.Shape as System.Windows.Shapes.Rectangle;
            // NaN also fails this test. If either value is negative or NaN, both are set to 0, so
            // the Rectangle never gets an invalid size.
            if (width >= 0 && height >= 0)
            {
                rectangle.Width = width;
                rectangle.Height = height;
            }
            else
            {
                rectangle.Width = 0;
                rectangle.Height = 0;
            }
            this.PreprocessTransformation();
            this.SetShapeFillStroke();

            // Returns the size just assigned, after any reset to zero.
            return new Size(this.Shape.Width, this.Shape.Height);
        }
        /// <summary>
        /// A radius change only updates the corner radii. Position and size are left as they are.
        /// </summary>
        private static void PropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapRectangle rectangle = source as MapRectangle;
            if (rectangle != null && rectangle.MapControl != null)
            {
                rectangle.SetShapeParameters();
            }
        }

        private void SetShapeParameters()
        {
            if (this.MapControl != null && this.MapCanvas != null)
            {
                System.Windows.Shapes.Rectangle rectangle = this.Shape as System.Windows.Shapes.Rectangle;
                // RadiusX and RadiusY are treated as a size at Location and converted to pixels,
                // the same conversion ScreenBounds uses for Width and Height.
                Size r = this.MapCanvas.GetPixelSize(this.Location, this.RadiusX, this.RadiusY);

                // Each axis is checked on its own. A NaN or infinite result keeps the Rectangle's
                // previous radius for that axis.
                if (!double.IsNaN(r.Width) && !double.IsInfinity(r.Width))
                {
                    rectangle.RadiusX = r.Width;
                }

                if (!double.IsNaN(r.Height) && !double.IsInfinity(r.Height))
                {
                    rectangle.RadiusY = r.Height;
                }
            }
        }

        #region Dependency property registration

        /// <summary>
        /// Identifies the <see cref="DegreeHeight"/> dependency property.
        /// </summary>
        /// <value>The degree height property.</value>
        public static readonly DependencyProperty DegreeHeightProperty = DependencyProperty.Register(
            "DegreeHeight", typeof(double), typeof(MapRectangle),
            new PropertyMetadata(double.NaN, new PropertyChangedCallback(SizeChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="DegreeWidth"/> dependency property.
        /// </summary>
        /// <value>The degree width property.</value>
        public static readonly DependencyProperty DegreeWidthProperty = DependencyProperty.Register(
            "DegreeWidth", typeof(double), typeof(MapRectangle),
            new PropertyMetadata(double.NaN, new PropertyChangedCallback(SizeChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="RadiusX"/> dependency property.
        /// </summary>
        /// <value>The radius X property.</value>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register(
            "RadiusX", typeof(double), typeof(MapRectangle),
            new PropertyMetadata(0.0, new PropertyChangedCallback(PropertyChangedHandler)));

        /// <summary>
        /// Identifies the <see cref="RadiusY"/> dependency property.
        /// </summary>
        /// <value>The radius Y property.</value>
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register(
            "RadiusY", typeof(double), typeof(MapRectangle),
            new PropertyMetadata(0.0, new PropertyChangedCallback(PropertyChangedHandler)));
        /// <summary>
        /// Idetifies the <see cref="MapShape.Width"/> property listener.
        /// </summary>
        public static readonly DependencyProperty WidthListenerProperty =
            PropertyChangedRegistrar.RegisterListener(
            "Width", typeof(MapRectangle),
            new PropertyChangedCallback(SizeChangedHandler));
        /// <summary>
        /// Idetifies the <see cref="MapShape.Height"/> property listener.
        /// </summary>
        public static readonly DependencyProperty HeightListenerProperty =
            PropertyChangedRegistrar.RegisterListener(
            "Height", typeof(MapRectangle),
            new PropertyChangedCallback(SizeChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapRectangle"/> class.
        /// </summary>
        public MapRectangle()
        {
            //Setting up the dependency properties bindings
            PropertyChangedRegistrar.RegisterForNotification(
                this, "Width", MapRectangle.WidthListenerProperty);
            // Together with the Width call above, this sends changes to the inherited Width and
            // Height properties to SizeChangedHandler through the listener properties.
            PropertyChangedRegistrar.RegisterForNotification(
                this, "Height", MapRectangle.HeightListenerProperty);
            // PrepareShape and SetShapeParameters cast Shape back to Rectangle, so it must be a
            // Rectangle.
            this.Shape = new System.Windows.Shapes.Rectangle();
            this.SetupEvents();
        }
        #endregion
    }
}
