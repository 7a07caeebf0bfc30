using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Shapes;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a geographical <see cref="MapShape">Shape</see> in the shape of an ellipse.
    /// </summary>
    public class MapEllipse : MapShape
    {
        /// <summary>
        /// Identifies the WidthListener read-only attached dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthListenerProperty;

        /// <summary>
        /// Identifies the HeightListener read-only attached dependency property.
        /// </summary>
        public static readonly DependencyProperty HeightListenerProperty;

        /// <summary>
        /// Set only by UpdateLocation; stays null until the ellipse has been placed on a map at
        /// least once.
        /// </summary>
        private Location center;

        static MapEllipse()
        {
            // The listeners are registered against MapRectangle as owner type, but the handler
            // only acts on MapEllipse sources.
            WidthListenerProperty = PropertyChangedRegistrar.RegisterListener("Width", typeof(MapRectangle), SizeChangedHandler);
            HeightListenerProperty = PropertyChangedRegistrar.RegisterListener("Height", typeof(MapRectangle), SizeChangedHandler);
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapEllipse), new FrameworkPropertyMetadata(typeof(MapEllipse)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapEllipse"/> class.
        /// </summary>
        public MapEllipse()
        {
            // Width and Height changes reach SizeChangedHandler only through these per-instance
            // notifications.
            PropertyChangedRegistrar.RegisterForNotification(this, "Width", WidthListenerProperty);
            PropertyChangedRegistrar.RegisterForNotification(this, "Height", HeightListenerProperty);
            Shape = new Ellipse();
            this.SetupEvents();
        }

        /// <summary>
        /// Gets a location that represents the center of the ellipse.
        /// </summary>
        public Location Center
        {
            get
            {
                return this.center;
            }
        }

        /// <summary>
        /// Gets or sets the value of <see cref="MapLayer.Location"/> attached property.
        /// </summary>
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
        /// Gets a rectangle that represents the bounds of the shape in screen coordinates.
        /// </summary>
        public override Rect ScreenBounds
        {
            get
            {
                // Location is the top-left corner of the bounds, not the center.
                Point p = this.Location.GetPoint(this.MapControl);
                Size boundsSize = new Size();
                if (this.MapCanvas != null)
                {
                    // Without a canvas the size stays 0 by 0, so the bounds collapse to a point.
                    boundsSize = this.MapCanvas.GetPixelSize(this.Location, this.Width, this.Height);
                }

                return new Rect(p, boundsSize);
            }
        }

        /// <summary>
        /// Moves the <see cref="MapShape"/> to the specified location.
        /// </summary>
        /// <param name="location">The new location of the map shape.</param>
        public override void MoveTo(Location location)
        {
            this.Location = location;
        }

        internal override void UpdateLocation()
        {
            // GeoSize is the width and height in degrees that the pixel Width and Height cover at
            // this location on the current map.
            this.GeoSize = this.MapControl.GetLatitudeLongitudeSize(this.Location, this.Width, this.Height);
            this.ShapeBasePoint = this.Location;
            // Location is the north-west corner, so the center lies half a height south and half a
            // width east. For example, at 10, 20 with a GeoSize of 4 by 2, the center is 9, 22.
            this.center = new Location(this.Location.Latitude - (this.GeoSize.Height / 2), this.Location.Longitude + (this.GeoSize.Width / 2));
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override Size PrepareShape()
        {
            Rect bounds = this.ScreenBounds;
            double width = bounds.Width;
            double height = bounds.Height;
            // A zero, negative or empty size hides the shape; the returned size still carries the
            // raw values.
            if (width > 0 && height > 0)
            {
                this.Shape.Width = width;
                this.Shape.Height = height;
            }
            else
            {
                this.Shape.Width = 0;
                this.Shape.Height = 0;
            }

            this.PreprocessTransformation();
            this.SetShapeFillStroke();
            return new Size(width, height);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(MapEllipse));
        }

        private static void SizeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapEllipse ellipse = source as MapEllipse;
            // Without a map there is no scale to turn pixels into degrees, so size changes before
            // attachment are ignored.
            if (ellipse != null && ellipse.MapControl != null)
            {
                ellipse.UpdateLocation();
                ellipse.PrepareShape();
            }
        }
    }
}
