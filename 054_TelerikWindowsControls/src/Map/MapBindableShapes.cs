using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides abstract base class for wrappers, using CommonMapShape as their shape data.
    /// </summary>
    public abstract class MapShapeBindableWrapper : Control
    {
        /// <summary>
        /// Identifies the HighlightFill dependency property.
        /// </summary>
        public static readonly DependencyProperty HighlightFillProperty = DependencyProperty.Register("HighlightFill", typeof(MapShapeFill), typeof(MapShapeBindableWrapper), new PropertyMetadata(HighlightFillChangedHandler));

        /// <summary> Identifies the ShapeFill dependency property.</summary>
        public static readonly DependencyProperty ShapeFillProperty = DependencyProperty.Register("ShapeFill", typeof(MapShapeFill), typeof(MapShapeBindableWrapper), new PropertyMetadata(ShapeFillChangedHandler));

        /// <summary>
        /// Identifies the SelectedFill dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedFillProperty = DependencyProperty.Register("SelectedFill", typeof(MapShapeFill), typeof(MapShapeBindableWrapper), new PropertyMetadata(null, SelectedFillChangedHandler));

        /// <summary>
        /// Gets ShapeData.
        /// </summary>
        public MapShapeData ShapeData { get; protected set; }

        /// <summary>
        /// Gets or sets value of ExtendedData object that contains additional user-defined data.
        /// </summary>
        public ExtendedData ExtendedData { get; set; }

        /// <summary>
        /// Gets or sets MapShapeFill object used during shape presentation on MapShape intersection.
        /// </summary>
        public MapShapeFill HighlightFill
        {
            get { return (MapShapeFill)this.GetValue(HighlightFillProperty); }
            set { this.SetValue(HighlightFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets MapShapeFill object used during shape presentation.
        /// </summary>
        public MapShapeFill ShapeFill
        {
            get { return (MapShapeFill)this.GetValue(ShapeFillProperty); }
            set { this.SetValue(ShapeFillProperty, value); }
        }

        /// <summary>
        /// Gets or sets MapShapeFill object used during shape presentation if selected.
        /// </summary>
        public MapShapeFill SelectedFill
        {
            get { return (MapShapeFill)this.GetValue(SelectedFillProperty); }
            set { this.SetValue(SelectedFillProperty, value); }
        }

        /// <summary>
        /// Updates underlying shape data with inner state.
        /// </summary>
        internal virtual void UpdateShapeData()
        {
            // Every subclass sets ShapeData in its constructor, so this runs with ShapeData
            // non-null; a subclass that skips that step fails here with a null reference.
            MapShapeData data = this.ShapeData;
            data.ShapeFill = this.ShapeFill;
            data.HighlightFill = this.HighlightFill;
            data.SelectedFill = this.SelectedFill;
        }

        /// <summary>
        /// A fill set before ShapeData exists is skipped here and reaches the shape data only when
        /// UpdateShapeData copies the current values across.
        /// </summary>
        private static void HighlightFillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapShapeBindableWrapper;
            if (wrapper != null && wrapper.ShapeData != null)
            {
                wrapper.ShapeData.HighlightFill = (MapShapeFill)eventArgs.NewValue;
            }
        }

        private static void ShapeFillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapShapeBindableWrapper;
            if (wrapper != null && wrapper.ShapeData != null)
            {
                wrapper.ShapeData.ShapeFill = (MapShapeFill)eventArgs.NewValue;
            }
        }

        private static void SelectedFillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapShapeBindableWrapper;
            if (wrapper != null && wrapper.ShapeData != null)
            {
                wrapper.ShapeData.SelectedFill = (MapShapeFill)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents a wrapper, using EllipseData as its shape data.
    /// </summary>
    public class MapEllipseView : MapShapeBindableWrapper
    {
        /// <summary>
        /// Identifies the HeightListenerProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HeightListenerProperty = PropertyChangedRegistrar.RegisterListener("Height", typeof(MapEllipseView), HeightChangedHandler);

        /// <summary>
        /// Identifies the LocationProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(Location), typeof(MapEllipseView), new PropertyMetadata(LocationChangedHandler));

        /// <summary>
        /// Identifies the WidthListenerProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthListenerProperty = PropertyChangedRegistrar.RegisterListener("Width", typeof(MapEllipseView), WidthChangedHandler);

        /// <summary>
        /// Initializes a new instance of the <see cref="MapEllipseView"/> class.
        /// </summary>
        public MapEllipseView()
        {
            // ShapeData must exist before the listeners are registered, because the Width and
            // Height handlers cast and write to it without a null check.
            this.ShapeData = new EllipseData();
            // The back reference lets the shape data find the view that declared it.
            this.ShapeData.Wrapper = this;
            // Width and Height are inherited FrameworkElement properties, so they cannot take a
            // changed callback here; a listener property bound to each one forwards its changes to
            // the shape data instead.
            PropertyChangedRegistrar.RegisterForNotification(this, "Width", WidthListenerProperty);
            PropertyChangedRegistrar.RegisterForNotification(this, "Height", HeightListenerProperty);
        }

        /// <summary>
        /// Gets or sets Location,  center of bounding rectangle.
        /// </summary>
        public Location Location
        {
            get { return (Location)this.GetValue(LocationProperty); }
            set { this.SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// BeginInit and EndInit enclose the whole copy so the shape data takes the fill, size and
        /// location as one update rather than one change per property. The base call comes inside
        /// the pair so the fills are part of the same batch.
        /// </summary>
        internal override void UpdateShapeData()
        {
            EllipseData data = this.ShapeData as EllipseData;
            data.BeginInit();
            base.UpdateShapeData();
            // Width and Height come from FrameworkElement and are NaN while unset, so NaN may be
            // passed on as the size.
            data.Width = this.Width;
            data.Height = this.Height;
            data.Location = this.Location;
            data.EndInit();
        }

        /// <summary>
        /// Each handler relies on ShapeData being EllipseData, which the constructor sets before
        /// any property can change; a subclass that puts in another type of data makes the cast
        /// return null and the write fail.
        /// </summary>
        private static void HeightChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapEllipseView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as EllipseData;
                // The listener property mirrors Height, so its new value is always a double and
                // the unboxing cast holds.
                data.Height = (double)eventArgs.NewValue;
            }
        }

        private static void LocationChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapEllipseView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as EllipseData;
                // Location is a value type with no default given, so a cleared binding arrives as
                // default(Location), not null.
                data.Location = (Location)eventArgs.NewValue;
            }
        }

        private static void WidthChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapEllipseView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as EllipseData;
                data.Width = (double)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents a wrapper, using LineData as its shape data.
    /// </summary>
    public class MapLineView : MapShapeBindableWrapper
    {
        /// <summary>
        /// Identifies the Point1Property dependency property.
        /// </summary>
        public static readonly DependencyProperty Point1Property = DependencyProperty.Register("Point1", typeof(Location), typeof(MapLineView), new PropertyMetadata(Point1ChangedHandler));

        /// <summary>
        /// Identifies the Point2Property dependency property.
        /// </summary>
        public static readonly DependencyProperty Point2Property = DependencyProperty.Register("Point2", typeof(Location), typeof(MapLineView), new PropertyMetadata(Point2ChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapLineView"/> class.
        /// </summary>
        public MapLineView()
        {
            this.ShapeData = new LineData();
            this.ShapeData.Wrapper = this;
        }

        /// <summary>
        /// Gets or sets start point of the line.
        /// </summary>
        public Location Point1
        {
            get
            {
                return (Location)this.GetValue(Point1Property);
            }
            set
            {
                this.SetValue(Point1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets end point of the line.
        /// </summary>
        public Location Point2
        {
            get
            {
                return (Location)this.GetValue(Point2Property);
            }
            set
            {
                this.SetValue(Point2Property, value);
            }
        }

        /// <summary>
        /// The fills and both end points are copied inside one BeginInit/EndInit pair, so the line
        /// is updated once and never shown with only one end moved.
        /// </summary>
        internal override void UpdateShapeData()
        {
            LineData data = this.ShapeData as LineData;
            data.BeginInit();
            base.UpdateShapeData();
            data.Point1 = this.Point1;
            data.Point2 = this.Point2;
            data.EndInit();
        }

        /// <summary>
        /// Point1 and Point2 are forwarded one at a time. Moving a whole line through bindings can
        /// therefore briefly draw the line with one new end and one old end.
        /// </summary>
        private static void Point1ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapLineView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as LineData;
                data.Point1 = (Location)eventArgs.NewValue;
            }
        }

        private static void Point2ChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapLineView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as LineData;
                data.Point2 = (Location)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Represents as wrapper, using PathData as its shape data.
    /// </summary>
    public class MapPathView : MapShapeBindableWrapper
    {
        /// <summary>
        /// Identifies the DataProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(MapGeometryView), typeof(MapPathView), new PropertyMetadata(null, DataChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPathView"/> class.
        /// </summary>
        public MapPathView()
        {
            this.ShapeData = new PathData();
            this.ShapeData.Wrapper = this;
        }

        /// <summary>
        /// Gets or sets shape draw data as MapGeometryView, same as System.Windows.Media.Geometry
        /// </summary>
        public MapGeometryView Data
        {
            get
            {
                return (MapGeometryView)this.GetValue(DataProperty);
            }
            set
            {
                this.SetValue(DataProperty, value);
            }
        }

        /// <summary>
        /// A null Data clears the path data instead of keeping the previous geometry.
        /// </summary>
        internal override void UpdateShapeData()
        {
            PathData data = this.ShapeData as PathData;
            data.BeginInit();
            base.UpdateShapeData();
            if (this.Data != null)
            {
                // Only the GeometryData of the view object is passed on; the MapGeometryView
                // itself is not held by the shape data.
                data.Data = this.Data.GeometryData;
            }
            else
            {
                data.Data = null;
            }
            data.EndInit();
        }

        private static void DataChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapPathView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as PathData;
                // An 'as' cast is used, so a value that is not a MapGeometryView clears the path
                // in the same way as null.
                var underlyingGeometry = eventArgs.NewValue as MapGeometryView;
                if (underlyingGeometry != null)
                {
                    data.Data = underlyingGeometry.GeometryData;
                }
                else
                {
                    data.Data = null;
                }
            }
        }
    }

    /// <summary>
    /// Provides class representing a wrapper, using PolylineData as its shape data.
    /// </summary>
    public class MapPolylineView : MapShapeBindableWrapper
    {
        /// <summary>
        /// Identifies the FillRuleProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty FillRuleProperty = DependencyProperty.Register("FillRule", typeof(FillRule), typeof(MapPolylineView), new PropertyMetadata(FillRuleChangedHandler));

        /// <summary>
        /// Identifies the PointsProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points", typeof(LocationCollection), typeof(MapPolylineView), new PropertyMetadata(PointsChangedHandler));

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolylineView"/> class.
        /// </summary>
        public MapPolylineView()
        {
            this.ShapeData = new PolylineData();
            this.ShapeData.Wrapper = this;
        }

        /// <summary>
        /// Gets or sets System.Windows.Media.FillRule enumeration that specifies how the shape's
        /// interior is determined.
        /// </summary>
        public FillRule FillRule
        {
            get
            {
                return (FillRule)this.GetValue(FillRuleProperty);
            }
            set
            {
                this.SetValue(FillRuleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets LocationCollection that specifies the vertex points of a polyline.
        /// </summary>
        public LocationCollection Points
        {
            get
            {
                return (LocationCollection)this.GetValue(PointsProperty);
            }
            set
            {
                this.SetValue(PointsProperty, value);
            }
        }

        internal override void UpdateShapeData()
        {
            // MapPolygonView reuses this override. Its PolygonData must therefore derive from
            // PolylineData, or this cast returns null and BeginInit throws.
            PolylineData data = this.ShapeData as PolylineData;
            data.BeginInit();
            base.UpdateShapeData();
            data.FillRule = this.FillRule;
            // The collection reference is passed on, not copied, so the view and the shape data
            // share one LocationCollection.
            data.Points = this.Points;
            data.EndInit();
        }

        private static void FillRuleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapPolylineView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as PolylineData;
                data.FillRule = (FillRule)eventArgs.NewValue;
            }
        }

        private static void PointsChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapPolylineView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as PolylineData;
                // A replaced collection reaches the shape data here. Edits made inside the same
                // collection raise no property change and are not forwarded by this handler.
                data.Points = (LocationCollection)eventArgs.NewValue;
            }
        }
    }

    /// <summary>
    /// Provides class representing a wrapper, using PolygonData as its shape data.
    /// </summary>
    public class MapPolygonView : MapPolylineView
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MapPolygonView"/> class.
        /// </summary>
        public MapPolygonView()
        {
            // The base constructor has already created a PolylineData; it is replaced here before
            // any property can be set, so every handler and UpdateShapeData work on the
            // PolygonData.
            this.ShapeData = new PolygonData();
            this.ShapeData.Wrapper = this;
        }
    }

    /// <summary>
    /// Provides class representing a wrapper, using RectangleData as its shape data.
    /// </summary>
    public class MapRectangleView : MapShapeBindableWrapper
    {
        /// <summary>
        /// Identifies the HeightListenerProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty HeightListenerProperty = PropertyChangedRegistrar.RegisterListener("Height", typeof(MapRectangleView), HeightChangedHandler);

        /// <summary>
        /// Identifies the LocationProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty = DependencyProperty.Register("Location", typeof(Location), typeof(MapRectangleView), new PropertyMetadata(LocationChangedHandler));

        /// <summary>
        /// Identifies the RadiusXProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusXProperty = DependencyProperty.Register("RadiusX", typeof(double), typeof(MapRectangleView), new PropertyMetadata(0.0, RadiusXChangedHandler));

        /// <summary>
        /// Identifies the RadiusYProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty RadiusYProperty = DependencyProperty.Register("RadiusY", typeof(double), typeof(MapRectangleView), new PropertyMetadata(0.0, RadiusYChangedHandler));

        /// <summary>
        /// Identifies the WidthListenerProperty dependency property.
        /// </summary>
        public static readonly DependencyProperty WidthListenerProperty = PropertyChangedRegistrar.RegisterListener("Width", typeof(MapRectangleView), WidthChangedHandler);

        /// <summary>
        /// Initializes a new instance of the <see cref="MapRectangleView"/> class.
        /// </summary>
        public MapRectangleView()
        {
            // ShapeData must be assigned before the Width and Height listeners are registered,
            // because their handlers write to it without a null check.
            this.ShapeData = new RectangleData();
            this.ShapeData.Wrapper = this;
            PropertyChangedRegistrar.RegisterForNotification(this, "Width", WidthListenerProperty);
            PropertyChangedRegistrar.RegisterForNotification(this, "Height", HeightListenerProperty);
        }

        /// <summary>
        /// Gets or sets the value for bounding rectangle, representing the outer bound of the shape on map.
        /// </summary>
        public Location Location
        {
            get { return (Location)this.GetValue(LocationProperty); }
            set { this.SetValue(LocationProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RadiusX for the ellipse that describes the rounded corners of a rectangle.
        /// </summary>
        public double RadiusX
        {
            get { return (double)this.GetValue(RadiusXProperty); }
            set { this.SetValue(RadiusXProperty, value); }
        }

        /// <summary>
        /// Gets or sets the RadiusY for the ellipse that describes the rounded corners of a rectangle.
        /// </summary>
        public double RadiusY
        {
            get { return (double)this.GetValue(RadiusYProperty); }
            set { this.SetValue(RadiusYProperty, value); }
        }

        /// <summary>
        /// All geometry, including the corner radii, is set inside one BeginInit/EndInit pair, so
        /// the shape data is updated once for the whole rectangle.
        /// </summary>
        internal override void UpdateShapeData()
        {
            RectangleData data = this.ShapeData as RectangleData;
            data.BeginInit();
            base.UpdateShapeData();
            data.Width = this.Width;
            data.Height = this.Height;
            data.Location = this.Location;
            // RadiusX and RadiusY default to 0.0, giving square corners until they are set.
            data.RadiusX = this.RadiusX;
            data.RadiusY = this.RadiusY;
            data.EndInit();
        }

        private static void HeightChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapRectangleView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as RectangleData;
                data.Height = (double)eventArgs.NewValue;
            }
        }

        private static void LocationChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapRectangleView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as RectangleData;
                data.Location = (Location)eventArgs.NewValue;
            }
        }

        private static void RadiusXChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapRectangleView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as RectangleData;
                data.RadiusX = (double)eventArgs.NewValue;
            }
        }

        private static void RadiusYChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapRectangleView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as RectangleData;
                data.RadiusY = (double)eventArgs.NewValue;
            }
        }

        private static void WidthChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var wrapper = source as MapRectangleView;
            if (wrapper != null)
            {
                var data = wrapper.ShapeData as RectangleData;
                data.Width = (double)eventArgs.NewValue;
            }
        }
    }
}
