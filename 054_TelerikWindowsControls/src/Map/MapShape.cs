/*
 * Defines an abstract map element that wraps an inner WPF Shape and keeps that shape in step with
 * the element's own fill, stroke, visibility, tooltip and transform. Fill and stroke values set on
 * the element are gathered into a ShapeFill object, and changes to it are pushed into the inner
 * shape. Mouse entry swaps in HighlightFill and mouse exit restores ShapeFill. The element holds
 * its map and canvas through weak references and measures itself only when both are present,
 * calling the subclass's UpdateLocation and then PrepareShape. Render transforms given in degrees
 * are rebuilt in pixels relative to the shape's base point, and the geographic bounds take that
 * transform into account.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Shapes;

    /// <summary>
    /// Most members here act on the inner Shape and do nothing while it is null. A subclass
    /// therefore has to assign Shape before SetupEvents, SetShapeFillStroke, the fill methods or
    /// the mouse forwarding have any effect.
    /// </summary>
    public abstract class MapShape : Control, IExtendedData, IColorable, IGeoSizeProvider
    {
        #region Dependency Properties

        public static readonly DependencyProperty CaptionLocationProperty = DependencyProperty.Register("CaptionLocation", typeof(Location), typeof(MapShape), new PropertyMetadata(Location.Empty));

        public static readonly DependencyProperty CaptionTemplateProperty = DependencyProperty.Register("CaptionTemplate", typeof(DataTemplate), typeof(MapShape), new PropertyMetadata(null));

        /// <summary>
        /// Fill and each Stroke property below never touch the inner shape directly. Their change
        /// callbacks copy the new value into ShapeFill, creating one on first use, and ShapeFill is
        /// what reaches the shape.
        /// </summary>
        public static readonly DependencyProperty FillProperty = DependencyProperty.Register("Fill", typeof(Brush), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(FillChangedHandler)));

        /// <summary>
        /// HighlightFill has no change callback, so replacing it only takes effect at the next
        /// UseHighlightFill call, such as the next mouse entry.
        /// </summary>
        public static readonly DependencyProperty HighlightFillProperty = DependencyProperty.Register("HighlightFill", typeof(MapShapeFill), typeof(MapShape), new PropertyMetadata(null));
        /// <summary>
        /// ShapeFill's callback moves the PropertyChanged subscription from the old fill object to
        /// the new one and then reapplies the regular fill.
        /// </summary>
        public static readonly DependencyProperty ShapeFillProperty = DependencyProperty.Register("ShapeFill", typeof(MapShapeFill), typeof(MapShape), new PropertyMetadata(null, new PropertyChangedCallback(ShapeFillChangedHandler)));
        public static readonly DependencyProperty StrokeDashArrayProperty = DependencyProperty.Register("StrokeDashArray", typeof(DoubleCollection), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeDashArrayChangedHandler)));

        public static readonly DependencyProperty StrokeDashCapProperty = DependencyProperty.Register("StrokeDashCap", typeof(PenLineCap), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeDashCapChangedHandler)));

        public static readonly DependencyProperty StrokeDashOffsetProperty = DependencyProperty.Register("StrokeDashOffset", typeof(double), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeDashOffsetChangedHandler)));

        public static readonly DependencyProperty StrokeEndLineCapProperty = DependencyProperty.Register("StrokeEndLineCap", typeof(PenLineCap), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeEndLineCapChangedHandler)));

        public static readonly DependencyProperty StrokeLineJoinProperty = DependencyProperty.Register("StrokeLineJoin", typeof(PenLineJoin), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeLineJoinChangedHandler)));
        public static readonly DependencyProperty StrokeMiterLimitProperty = DependencyProperty.Register("StrokeMiterLimit", typeof(double), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeMiterLimitChangedHandler)));

        public static readonly DependencyProperty StrokeProperty = DependencyProperty.Register("Stroke", typeof(Brush), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeChangedHandler)));

        public static readonly DependencyProperty StrokeStartLineCapProperty = DependencyProperty.Register("StrokeStartLineCap", typeof(PenLineCap), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeStartLineCapChangedHandler)));

        public static readonly DependencyProperty StrokeThicknessProperty = DependencyProperty.Register("StrokeThickness", typeof(double), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(StrokeThicknessChangedHandler)));

        /// <summary>
        /// This is not a plain value property. It is registered through PropertyChangedRegistrar as
        /// a listener on Visibility, and the constructor registers it per instance so that
        /// VisibilityPropertyChanged runs when this element's Visibility changes.
        /// </summary>
        public static readonly DependencyProperty VisibilityListenerProperty = PropertyChangedRegistrar.RegisterListener("Visibility", typeof(MapShape), new PropertyChangedCallback(VisibilityPropertyChanged));

        /// <summary>
        /// These two internal properties are bound to RenderTransform and RenderTransformOrigin in
        /// SetupEvents. Their shared callback is how a transform change on this element reaches
        /// PreprocessTransformation and the inner shape.
        /// </summary>
        internal static readonly DependencyProperty InternalRenderTransformProperty = DependencyProperty.Register("InternalRenderTransform", typeof(Transform), typeof(MapShape), new PropertyMetadata(null, new PropertyChangedCallback(InternalRenderTransformPropertyChanged)));
        internal static readonly DependencyProperty InternalRenderTransformOriginProperty = DependencyProperty.Register("InternalRenderTransformOrigin", typeof(Point), typeof(MapShape), new PropertyMetadata(new PropertyChangedCallback(InternalRenderTransformPropertyChanged)));

        #endregion

        #region Fields

        /// <summary>
        /// Extent in degrees: GeographicalBounds uses Width as a span of longitude and Height as a
        /// span of latitude. Size.Empty means the shape has no extent yet.
        /// </summary>
        private Size geoSize = Size.Empty;
        /// <summary>
        /// Geographic anchor, used both as the attached MapLayer location and as the reference
        /// point when transform degrees are converted to pixels.
        /// </summary>
        private Location shapeBasePoint = Location.Empty;

        /// <summary>
        /// Weak references, so this shape does not keep the map or canvas alive. The getters return
        /// null once the target has been collected.
        /// </summary>
        private WeakReference mapControl;
        private WeakReference mapCanvas;
        /// <summary>
        /// Set after Opacity, OpacityMask and Tag have first been bound onto the inner shape, so
        /// SetShapeFillStroke binds them only once.
        /// </summary>
        private bool propertiesAreBound;

        #endregion

        #region Events

        /// <summary>
        /// Occures when the mouse enter the MapShape.
        /// </summary>
        public event MouseEventHandler MouseEnter;

        /// <summary>
        /// Occures when the mouse leave the MapShape.
        /// </summary>
        public event MouseEventHandler MouseLeave;

        /// <summary>
        /// Occures when the left mouse button is pressed down over the MapShape.
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonDown;

        /// <summary>
        /// Occures when the left mouse button is realesed over the MapShape.
        /// </summary>
        public event MouseButtonEventHandler MouseLeftButtonUp;

        /// <summary>
        /// Occures when the mouse move over the MapShape.
        /// </summary>
        public event MouseEventHandler MouseMove;

        /// <summary>
        /// Occures when the right mouse button is pressed down over the MapShape.
        /// </summary>
        public event MouseButtonEventHandler MouseRightButtonDown;

        /// <summary>
        /// Occures when the right mouse button is realesed over the MapShape.
        /// </summary>
        public event MouseButtonEventHandler MouseRightButtonUp;

        /// <summary>
        /// Occures when the mouse scroll over the MapShape.
        /// </summary>
        public event MouseWheelEventHandler MouseWheel;

        #endregion

        #region Public Properites

        public abstract Rect ScreenBounds
        {
            get;
        }

        public Location CaptionLocation
        {
            get { return (Location)this.GetValue(CaptionLocationProperty); }
            set { this.SetValue(CaptionLocationProperty, value); }
        }

        public DataTemplate CaptionTemplate
        {
            get { return (DataTemplate)this.GetValue(CaptionTemplateProperty); }
            set { this.SetValue(CaptionTemplateProperty, value); }
        }

        public ExtendedData ExtendedData { get; set; }

        public Brush Fill
        {
            get { return (Brush)this.GetValue(FillProperty); }
            set { this.SetValue(FillProperty, value); }
        }

        /// <summary>
        /// Alias of GeographicalBounds.
        /// </summary>
        public LocationRect GeoBounds
        {
            get { return this.GeographicalBounds; }
        }

        /// <summary>
        /// Takes the attached MapLayer location as the north-west corner. The south-east corner
        /// subtracts GeoSize.Height from the latitude and adds GeoSize.Width to the longitude. For
        /// example, a location of (50, 10) with a size 2 wide and 1 high gives a south-east corner
        /// of (49, 12). With an empty size, both corners are the same point.
        /// </summary>
        public LocationRect GeographicalBounds
        {
            get
            {
                Location northWest = MapLayer.GetLocation(this);
                Location southEast = this.GeoSize.IsEmpty ? northWest : new Location(northWest.Latitude - this.GeoSize.Height, northWest.Longitude + this.GeoSize.Width);
                // The transform can only be measured in pixels when a map and a canvas are
                // attached and the shape has an extent.
                if (!this.GeoSize.IsEmpty && this.RenderTransform != null && this.MapControl != null && this.MapCanvas != null)
                {
                    // An identity MatrixTransform leaves the bounds as they are. Any other
                    // transform, including a non-matrix one, goes through the pixel round trip
                    // below.
                    MatrixTransform matrixTransform = this.RenderTransform as MatrixTransform;
                    if (matrixTransform == null || !matrixTransform.Matrix.IsIdentity)
                    {
                        // Both corners are projected to pixels on the map. A NaN coordinate from
                        // the projection leaves the untransformed bounds in place.
                        Point nw = northWest.GetPoint(this.MapControl);
                        Point se = southEast.GetPoint(this.MapControl);

                        if (!double.IsNaN(nw.X) && !double.IsNaN(nw.Y) && !double.IsNaN(se.X) && !double.IsNaN(se.Y))
                        {
                            // The signs of the pixel differences are kept, with zero treated as
                            // positive, so the transformed box is laid out from nw in the same
                            // direction as the original corners. The size handed to the transform
                            // is made non-negative with Math.Abs.
                            double w = se.X - nw.X;
                            int xSign = Math.Sign(w);
                            xSign = xSign == 0 ? 1 : xSign;

                            double h = se.Y - nw.Y;
                            int ySign = Math.Sign(h);
                            ySign = ySign == 0 ? 1 : ySign;

                            var sizeAtNW = new Size(Math.Abs(w), Math.Abs(h));

                            if (!double.IsNaN(sizeAtNW.Width) && !double.IsNaN(sizeAtNW.Height))
                            {
                                // The transform is rebuilt in pixels with this size, so rotation,
                                // scale and skew centers also get the RenderTransformOrigin offset
                                // scaled by the shape's pixel size.
                                var transform = this.PreprocessTransform(this.RenderTransform, sizeAtNW);

                                // TransformBounds gives the axis-aligned box of the transformed
                                // rectangle placed at the origin. Its X and Y shift the north-west
                                // corner, and its width and height, with the signs above, place
                                // the south-east corner. For example, nw at (100, 200), a 40 by 20
                                // size and bounds of (-5, -5, 50, 30) give nw (95, 195) and se
                                // (145, 225).
                                var bounds = transform.TransformBounds(new Rect(new Point(0, 0), sizeAtNW));

                                nw = new Point(nw.X + bounds.X, nw.Y + bounds.Y);
                                se = new Point(nw.X + bounds.Width * xSign, nw.Y + bounds.Height * ySign);

                                // Both shifted pixel corners are converted back to geographic
                                // coordinates on the same map.
                                northWest = Location.GetCoordinates(this.MapControl, nw);
                                southEast = Location.GetCoordinates(this.MapControl, se);
                            }
                        }
                    }
                }

                // The map reference is attached to the returned rectangle; it is null when the map
                // is missing or has been collected.
                return new LocationRect(northWest, southEast) { MapControl = MapControl };
            }
        }

        public Size GeoSize
        {
            get
            {
                return this.geoSize;
            }
            internal set
            {
                // OnShapeBoundsChanged(false) recomputes the layer region rather than moving the
                // shape. It also runs when the value is unchanged but the attached location is
                // still empty.
                Size oldValue = this.geoSize;
                this.geoSize = value;

                Location currentLocation = MapLayer.GetLocation(this);
                if (oldValue != value || currentLocation.IsEmpty)
                {
                    OnShapeBoundsChanged(false);
                }
            }
        }

        public MapShapeFill HighlightFill
        {
            get { return (MapShapeFill)this.GetValue(HighlightFillProperty); }
            set { this.SetValue(HighlightFillProperty, value); }
        }

        public MapShapeFill ShapeFill
        {
            get { return (MapShapeFill)this.GetValue(ShapeFillProperty); }
            set { this.SetValue(ShapeFillProperty, value); }
        }

        public Brush Stroke
        {
            get { return (Brush)GetValue(StrokeProperty); }
            set { SetValue(StrokeProperty, value); }
        }

        public DoubleCollection StrokeDashArray
        {
            get { return (DoubleCollection)this.GetValue(StrokeDashArrayProperty); }
            set { this.SetValue(StrokeDashArrayProperty, value); }
        }

        public PenLineCap StrokeDashCap
        {
            get { return (PenLineCap)this.GetValue(StrokeDashCapProperty); }
            set { this.SetValue(StrokeDashCapProperty, value); }
        }

        public double StrokeDashOffset
        {
            get { return (double)this.GetValue(StrokeDashOffsetProperty); }
            set { this.SetValue(StrokeDashOffsetProperty, value); }
        }

        public PenLineCap StrokeEndLineCap
        {
            get { return (PenLineCap)this.GetValue(StrokeEndLineCapProperty); }
            set { this.SetValue(StrokeEndLineCapProperty, value); }
        }

        public PenLineJoin StrokeLineJoin
        {
            get { return (PenLineJoin)this.GetValue(StrokeLineJoinProperty); }
            set { this.SetValue(StrokeLineJoinProperty, value); }
        }

        public double StrokeMiterLimit
        {
            get { return (double)this.GetValue(StrokeMiterLimitProperty); }
            set { this.SetValue(StrokeMiterLimitProperty, value); }
        }

        public PenLineCap StrokeStartLineCap
        {
            get { return (PenLineCap)this.GetValue(StrokeStartLineCapProperty); }
            set { this.SetValue(StrokeStartLineCapProperty, value); }
        }

        public double StrokeThickness
        {
            get { return (double)this.GetValue(StrokeThicknessProperty); }
            set { this.SetValue(StrokeThicknessProperty, value); }
        }

        #endregion

        #region Internal Properties

        /// <summary>
        /// The setter passes the previous canvas, or null if it was already collected, to
        /// OnMapCanvasChanged. That method does nothing here unless a subclass overrides it.
        /// </summary>
        internal MapCanvas MapCanvas
        {
            get
            {
                if (this.mapCanvas != null && this.mapCanvas.IsAlive)
                {
                    return this.mapCanvas.Target as MapCanvas;
                }

                return null;
            }

            set
            {
                MapCanvas oldCanvas = null;

                if (this.mapCanvas != null && this.mapCanvas.IsAlive)
                {
                    oldCanvas = this.mapCanvas.Target as MapCanvas;
                }

                this.mapCanvas = value != null ? new WeakReference(value) : null;

                this.OnMapCanvasChanged(oldCanvas, value);
            }
        }

        /// <summary>
        /// Assigning the map calls OnMapControlChanged, which measures the shape when a different,
        /// non-null map arrives. Assigning null clears the reference without measuring.
        /// </summary>
        internal RadMap MapControl
        {
            get
            {
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    return this.mapControl.Target as RadMap;
                }

                return null;
            }

            set
            {
                RadMap oldMap = null;
                
                if (this.mapControl != null && this.mapControl.IsAlive)
                {
                    oldMap = this.mapControl.Target as RadMap;
                }

                this.mapControl = value != null ? new WeakReference(value) : null;

                this.OnMapControlChanged(oldMap, value);
            }
        }

        /// <summary>
        /// The inner WPF shape that is actually drawn and hit-tested. The public mouse, capture,
        /// fill and visibility members of this class act on it.
        /// </summary>
        internal Shape Shape
        {
            get;
            set;
        }

        internal int LocationZoomLevel
        {
            get;
            set;
        }

        /// <summary>
        /// Changing the base point writes it to the attached MapLayer location. This also happens
        /// when the value is unchanged but no location is set yet.
        /// </summary>
        internal Location ShapeBasePoint
        {
            get
            {
                return this.shapeBasePoint;
            }
            set
            {
                Location oldValue = this.shapeBasePoint;

                this.shapeBasePoint = value;

                Location currentLocation = MapLayer.GetLocation(this);
                if (oldValue != this.shapeBasePoint || currentLocation.IsEmpty)
                {
                    OnShapeBoundsChanged(true);
                }
            }
        }

        protected bool NeedUpdateLocation { get; set; }

        #endregion

        protected MapShape()
        {
            this.NeedUpdateLocation = true;
            // Hooks the Visibility listener for this instance. Without it, hiding this element
            // would leave the inner shape's visibility untouched.
            PropertyChangedRegistrar.RegisterForNotification(this, "Visibility", VisibilityListenerProperty);
        }

        #region Public Methods

        public abstract void MoveTo(Location location);

        [Description("Sets mouse capture to a System.Windows.UIElement")]
        public bool CaptureMouse()
        {
            // Returns false when there is no inner shape. Capture goes to the inner shape, not to
            // this control.
            return this.Shape != null && this.Shape.CaptureMouse();
        }

        /// <summary>
        /// The routed event is raised on the inner shape and routes from there. With no inner
        /// shape, the call does nothing.
        /// </summary>
        public void RaiseEvent(RoutedEventArgs args)
        {
            if (this.Shape != null)
            {
                this.Shape.RaiseEvent(args);
            }
        }

        [Description("Removes mouse capture from a System.Windows.UIElement. After this call, typically no object holds mouse capture.")]
        public void ReleaseMouseCapture()
        {
            if (this.Shape != null)
            {
                this.Shape.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Copies all ten visual values from HighlightFill onto the inner shape. It does nothing
        /// when either the shape or HighlightFill is missing, so the shape keeps its current look.
        /// </summary>
        public void UseHighlightFill()
        {
            if (this.Shape != null && this.HighlightFill != null)
            {
                this.Shape.Fill = this.HighlightFill.Fill;

                this.Shape.StrokeDashArray = this.HighlightFill.StrokeDashArray;
                this.Shape.StrokeDashCap = this.HighlightFill.StrokeDashCap;
                this.Shape.StrokeDashOffset = this.HighlightFill.StrokeDashOffset;
                this.Shape.StrokeEndLineCap = this.HighlightFill.StrokeEndLineCap;
                this.Shape.StrokeLineJoin = this.HighlightFill.StrokeLineJoin;
                this.Shape.StrokeMiterLimit = this.HighlightFill.StrokeMiterLimit;
                this.Shape.Stroke = this.HighlightFill.Stroke;
                this.Shape.StrokeStartLineCap = this.HighlightFill.StrokeStartLineCap;
                this.Shape.StrokeThickness = this.HighlightFill.StrokeThickness;
            }
        }

        /// <summary>
        /// Mirror of UseHighlightFill that copies from ShapeFill. Mouse exit and SetShapeFillStroke
        /// use it to restore the normal look.
        /// </summary>
        public void UseRegularFill()
        {
            if (this.Shape != null && this.ShapeFill != null)
            {
                this.Shape.Fill = this.ShapeFill.Fill;

                this.Shape.StrokeDashArray = this.ShapeFill.StrokeDashArray;
                this.Shape.StrokeDashCap = this.ShapeFill.StrokeDashCap;
                this.Shape.StrokeDashOffset = this.ShapeFill.StrokeDashOffset;
                this.Shape.StrokeEndLineCap = this.ShapeFill.StrokeEndLineCap;
                this.Shape.StrokeLineJoin = this.ShapeFill.StrokeLineJoin;
                this.Shape.StrokeMiterLimit = this.ShapeFill.StrokeMiterLimit;
                this.Shape.Stroke = this.ShapeFill.Stroke;
                this.Shape.StrokeStartLineCap = this.ShapeFill.StrokeStartLineCap;
                this.Shape.StrokeThickness = this.ShapeFill.StrokeThickness;
            }
        }

        #endregion

        #region Internal Methods

        internal abstract void UpdateLocation();

        /// <summary>
        /// Returns zero when the map or canvas is missing, and also when PrepareShape yields NaN or
        /// infinite dimensions, so the result is always a finite size.
        /// </summary>
        internal Size MeasureShape()
        {
            if (this.MapControl != null && this.MapCanvas != null)
            {
                // UpdateLocation runs first so that PrepareShape works from the current location.
                this.UpdateLocation();

                Size size = this.PrepareShape();

                if (!double.IsNaN(size.Width) && !double.IsNaN(size.Height) && !double.IsInfinity(size.Width) && !double.IsInfinity(size.Height))
                {
                    return size;
                }
                else
                {
                    return new Size(0, 0);
                }
            }
            else
            {
                return new Size(0, 0);
            }
        }

        internal virtual void Dispose()
        {

        }

        internal virtual void Transform(Transform transform)
        {
            
        }

        #endregion

        #region Protected Methods

        protected abstract Size PrepareShape();

        protected virtual void OnMapCanvasChanged(MapCanvas oldCanvas, MapCanvas newCanvas)
        {

        }

        /// <summary>
        /// Measuring is skipped when the new map is null or is the same instance as before.
        /// </summary>
        protected virtual void OnMapControlChanged(RadMap oldMap, RadMap newMap)
        {
            if (newMap != null && oldMap != newMap)
            {
                this.MeasureShape();
            }
        }

        /// <summary>
        /// Gives the inner shape a pixel version of this element's RenderTransform. An identity
        /// MatrixTransform is copied as a fresh identity without needing a map. Any other transform
        /// needs both map and canvas, because the conversion reads pixel sizes from the canvas;
        /// without them, the inner shape keeps its previous transform.
        /// </summary>
        protected void PreprocessTransformation()
        {
            if (this.Shape != null && this.RenderTransform != null)
            {
                var matrixTransform = this.RenderTransform as MatrixTransform;
                if (matrixTransform != null)
                {
                    if (matrixTransform.Matrix.IsIdentity)
                    {
                        this.Shape.RenderTransform = new MatrixTransform() { Matrix = Matrix.Identity };
                        return;
                    }
                }

                if (this.MapControl != null && this.MapCanvas != null)
                {
                    // The origin is copied unchanged, and PreprocessTransform is called with
                    // Size.Empty, so centers get no extra origin offset here; the inner shape
                    // applies RenderTransformOrigin itself.
                    this.Shape.RenderTransformOrigin = this.RenderTransformOrigin;
                    this.Shape.RenderTransform = this.PreprocessTransform(this.RenderTransform);
                }
            }
        }

        /// <summary>
        /// Requires ShapeFill. If no fill or stroke value was ever set and no ShapeFill was
        /// assigned, this does nothing, including skipping the bindings and the tooltip copy.
        /// </summary>
        protected void SetShapeFillStroke()
        {
            if (this.Shape != null && this.ShapeFill != null)
            {
                if (!this.propertiesAreBound)
                {
                    this.SetShapeBinding("Opacity", OpacityProperty);
                    this.SetShapeBinding("OpacityMask", OpacityMaskProperty);
                    this.SetShapeBinding("Tag", TagProperty);

                    this.propertiesAreBound = true;
                }

                // The tooltip is copied on every call, unlike the one-time bindings above; mouse
                // entry resyncs it as well.
                ToolTipService.SetToolTip(this.Shape, ToolTipService.GetToolTip(this));

                this.UseRegularFill();
            }
        }

        /// <summary>
        /// Forwards the inner shape's mouse events through this element's own events and turns on
        /// hit testing. The two bindings feed RenderTransform and RenderTransformOrigin into the
        /// internal properties, so later changes to either run PreprocessTransformation. Each call
        /// adds another set of handlers.
        /// </summary>
        protected void SetupEvents()
        {
            if (this.Shape != null)
            {
                this.Shape.MouseEnter += new MouseEventHandler(Shape_MouseEnter);
                this.Shape.MouseLeave += new MouseEventHandler(Shape_MouseLeave);
                this.Shape.MouseLeftButtonDown += new MouseButtonEventHandler(Shape_MouseLeftButtonDown);
                this.Shape.MouseLeftButtonUp += new MouseButtonEventHandler(Shape_MouseLeftButtonUp);
                this.Shape.MouseRightButtonDown += new MouseButtonEventHandler(Shape_MouseRightButtonDown);
                this.Shape.MouseRightButtonUp += new MouseButtonEventHandler(Shape_MouseRightButtonUp);
                this.Shape.MouseMove += new MouseEventHandler(Shape_MouseMove);
                this.Shape.MouseWheel += new MouseWheelEventHandler(Shape_MouseWheel);
                this.Shape.IsHitTestVisible = true;
                
                Binding binding = new Binding("RenderTransform");
                binding.Source = this;
                this.SetBinding(InternalRenderTransformProperty, binding);

                binding = new Binding("RenderTransformOrigin");
                binding.Source = this;
                this.SetBinding(InternalRenderTransformOriginProperty, binding);
            }
        }

        #endregion

        #region DependencyPropertyChangedHandlers

        private static void ShapeFillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                MapShapeFill oldValue = eventArgs.OldValue as MapShapeFill;
                if (oldValue != null)
                {
                    // Unsubscribing stops the old fill object's later changes from reaching this
                    // shape.
                    oldValue.PropertyChanged -= mapShape.ShapeFillPropertyChanged;
                }

                MapShapeFill newValue = eventArgs.NewValue as MapShapeFill;
                if (newValue != null)
                {
                    newValue.PropertyChanged += mapShape.ShapeFillPropertyChanged;
                }

                // A null new fill makes UseRegularFill a no-op, so the shape keeps the look it
                // already has.
                mapShape.UseRegularFill();
            }
        }

        /// <summary>
        /// Creating ShapeFill here runs ShapeFillChangedHandler, which subscribes to the new object
        /// before Fill is written. The write then reaches the inner shape through
        /// ShapeFillPropertyChanged if the fill object reports it. Each stroke handler below
        /// follows the same pattern.
        /// </summary>
        private static void FillChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.Fill = eventArgs.NewValue as Brush;
            }
        }

        /// <summary>
        /// Reached through the bindings set up in SetupEvents whenever RenderTransform or
        /// RenderTransformOrigin changes on this element.
        /// </summary>
        private static void InternalRenderTransformPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var mapShape = source as MapShape;

            if (mapShape != null)
            {
                mapShape.PreprocessTransformation();
            }
        }

        private static void StrokeDashArrayChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                // A null or non-collection value is passed through as null.
                mapShape.ShapeFill.StrokeDashArray = eventArgs.NewValue as DoubleCollection;
            }
        }

        private static void StrokeDashCapChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                // Value-typed new values are unboxed directly; each of these handlers is
                // registered only on a property of the matching type.
                mapShape.ShapeFill.StrokeDashCap = (PenLineCap)eventArgs.NewValue;
            }
        }

        private static void StrokeDashOffsetChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.StrokeDashOffset = (double)eventArgs.NewValue;
            }
        }

        private static void StrokeEndLineCapChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.StrokeEndLineCap = (PenLineCap)eventArgs.NewValue;
            }
        }

        private static void StrokeLineJoinChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.StrokeLineJoin = (PenLineJoin)eventArgs.NewValue;
            }
        }

        private static void StrokeMiterLimitChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.StrokeMiterLimit = (double)eventArgs.NewValue;
            }
        }

        private static void StrokeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.Stroke = eventArgs.NewValue as Brush;
            }
        }

        private static void StrokeStartLineCapChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                mapShape.ShapeFill.StrokeStartLineCap = (PenLineCap)eventArgs.NewValue;
            }
        }

        private static void StrokeThicknessChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                if (mapShape.ShapeFill == null)
                {
                    mapShape.ShapeFill = new MapShapeFill();
                }

                // Thickness reaches the shape through ShapeFillPropertyChanged, where the
                // thickness case also reassigns the stroke brush.
                mapShape.ShapeFill.StrokeThickness = (double)eventArgs.NewValue;
            }
        }

        #endregion

        #region OtherEventHandlers

        /// <summary>
        /// Mirrors the new Visibility onto the inner shape. When the shape does not exist yet, the
        /// value is not stored, and a shape created later keeps its own visibility.
        /// </summary>
        private static void VisibilityPropertyChanged(object source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShape mapShape = source as MapShape;

            if (mapShape != null)
            {
                Visibility newVisibility = (Visibility)eventArgs.NewValue;
                if (mapShape.Shape != null)
                {
                    mapShape.Shape.Visibility = newVisibility;
                }
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// With locationChanged, only the attached MapLayer location is updated from
        /// ShapeBasePoint. Otherwise, when a canvas with a layer exists, the layer recomputes its
        /// region from its items and rearranges this shape. The canvas measure is invalidated
        /// directly only when the recomputed region equals the old one. Without a canvas or a
        /// layer, a size change has no effect here.
        /// </summary>
        private void OnShapeBoundsChanged(bool locationChanged)
        {
            if (locationChanged)
            {
                MapLayer.SetLocation(this, this.ShapeBasePoint);
            }
            else
            {
                if (this.MapCanvas != null && this.MapCanvas.Layer != null)
                {
                    LocationRect oldRegion = this.MapCanvas.Layer.Region;
                    this.MapCanvas.Layer.SetRegionFromItems();
                    this.MapCanvas.Layer.ArrangeItem(this);

                    if (oldRegion == this.MapCanvas.Layer.Region)
                    {
                        this.MapCanvas.InvalidateMeasure();
                    }
                }
            }
        }

        /// <summary>
        /// Uses an empty size, so rotation, scale and skew centers get no RenderTransformOrigin
        /// offset.
        /// </summary>
        private Transform PreprocessTransform(Transform transform)
        {
            return this.PreprocessTransform(transform, Size.Empty);
        }

        /// <summary>
        /// Dispatches on the transform type and returns a new pixel-based transform without
        /// modifying the input. An identity MatrixTransform returns a fresh identity. A type not
        /// handled here returns null, which a TransformGroup skips.
        /// </summary>
        private Transform PreprocessTransform(Transform transform, Size size)
        {
            Transform result = null;

            MatrixTransform matrixTransform = transform as MatrixTransform;
            if (matrixTransform != null)
            {
                if (matrixTransform.Matrix.IsIdentity)
                {
                    result = new MatrixTransform() { Matrix = Matrix.Identity };
                    return result;
                }
            }

            if (matrixTransform != null)
            {
                result = this.PreprocessMatrixTransform(matrixTransform);
                return result;
            }

            RotateTransform rotateTransform = transform as RotateTransform;
            if (rotateTransform != null)
            {
                result = this.PreprocessRotateTransform(rotateTransform, size);
                return result;
            }

            ScaleTransform scaleTransform = transform as ScaleTransform;
            if (scaleTransform != null)
            {
                result = this.PreprocessScaleTransform(scaleTransform, size);
                return result;
            }

            SkewTransform skewTransform = transform as SkewTransform;
            if (skewTransform != null)
            {
                result = this.PreprocessSkewTransform(skewTransform, size);
                return result;
            }

            TransformGroup transformGroup = transform as TransformGroup;
            if (transformGroup != null)
            {
                result = this.PreprocessTransformGroup(transformGroup, size);
                return result;
            }

            TranslateTransform translateTransform = transform as TranslateTransform;
            if (translateTransform != null)
            {
                result = this.PreprocessTranslateTransform(translateTransform);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Converts a transform center given in degrees to pixels at ShapeBasePoint. Each
        /// coordinate keeps its sign, with zero counted as positive. With a non-empty size, the
        /// RenderTransformOrigin share of the size is added before the sign is applied. For
        /// example, a centerX of -0.5 degrees that the canvas converts to 40 pixels, with origin X
        /// 0.5 and width 100, gives X = -1 * (40 + 50) = -90. The parameters take Y before X.
        /// </summary>
        private Point PreprocessCenter(double centerY, double centerX, Size size)
        {
            Point result = new Point();

            int xSign = Math.Sign(centerX);
            xSign = xSign == 0 ? 1 : xSign;

            int ySign = Math.Sign(centerY);
            ySign = ySign == 0 ? 1 : ySign;

            // GetPixelSizeFromDegrees is given magnitudes, which is why the signs are split off
            // above and reapplied below.
            Size p = this.MapCanvas.GetPixelSizeFromDegrees(this.ShapeBasePoint, Math.Abs(centerX), Math.Abs(centerY));

            Point originPoint = new Point(0, 0);
            if (!size.IsEmpty)
            {
                originPoint.X = this.RenderTransformOrigin.X * size.Width;
                originPoint.Y = this.RenderTransformOrigin.Y * size.Height;
            }

            result.X = xSign * (p.Width + originPoint.X);
            result.Y = ySign * (p.Height + originPoint.Y);

            return result;
        }

        /// <summary>
        /// Keeps the four linear terms of the matrix and converts only the offsets from degrees to
        /// pixels. The Y offset is negated, so a positive offset moves the shape up on screen,
        /// where Y grows downward. Math.Sign returns zero here, so a zero offset stays zero. For
        /// example, an OffsetX of -2 that converts to 60 pixels gives -60.
        /// </summary>
        private Transform PreprocessMatrixTransform(MatrixTransform matrixTransform)
        {
            int xSign, ySign;
            xSign = Math.Sign(matrixTransform.Matrix.OffsetX);
            ySign = Math.Sign(matrixTransform.Matrix.OffsetY);
            Size p = this.MapCanvas.GetPixelSizeFromDegrees(this.ShapeBasePoint, Math.Abs(matrixTransform.Matrix.OffsetX), Math.Abs(matrixTransform.Matrix.OffsetY));
            
            MatrixTransform result = new MatrixTransform() { Matrix = new Matrix(matrixTransform.Matrix.M11, matrixTransform.Matrix.M12, matrixTransform.Matrix.M21, matrixTransform.Matrix.M22, p.Width * xSign, -p.Height * ySign) };

            return result;
        }

        /// <summary>
        /// Only the center goes through PreprocessCenter; the rotation angle is copied as is.
        /// </summary>
        private Transform PreprocessRotateTransform(RotateTransform rotateTransform, Size size)
        {
            Point p = this.PreprocessCenter(rotateTransform.CenterY, rotateTransform.CenterX, size);

            RotateTransform result = new RotateTransform() { CenterX = p.X, CenterY = p.Y, Angle = rotateTransform.Angle };

            return result;
        }

        /// <summary>
        /// The scale factors are unitless and are copied; only the center is converted to pixels.
        /// </summary>
        private Transform PreprocessScaleTransform(ScaleTransform scaleTransform, Size size)
        {
            Point p = this.PreprocessCenter(scaleTransform.CenterY, scaleTransform.CenterX, size);

            ScaleTransform result = new ScaleTransform() { CenterX = p.X, CenterY = p.Y, ScaleX = scaleTransform.ScaleX, ScaleY = scaleTransform.ScaleY };

            return result;
        }

        /// <summary>
        /// The skew angles are copied; only the center is converted.
        /// </summary>
        private Transform PreprocessSkewTransform(SkewTransform skewTransform, Size size)
        {
            Point p = this.PreprocessCenter(skewTransform.CenterY, skewTransform.CenterX, size);

            SkewTransform result = new SkewTransform() { CenterX = p.X, CenterY = p.Y, AngleX = skewTransform.AngleX, AngleY = skewTransform.AngleY };

            return result;
        }

        /// <summary>
        /// Each child is converted with the same size and added in its original order, which keeps
        /// the group's composition order. Nested groups recurse, and children that convert to null
        /// are dropped.
        /// </summary>
        private Transform PreprocessTransformGroup(TransformGroup transformGroup, Size size)
        {
            TransformGroup result = new TransformGroup();

            Transform childTransform;
            foreach (var tr in transformGroup.Children)
            {
                childTransform = this.PreprocessTransform(tr, size);
                if (childTransform != null)
                {
                    result.Children.Add(childTransform);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the offset from degrees to pixels with the same sign handling as the matrix
        /// offsets: Y is negated and zero stays zero. For example, X 1 and Y 1 that convert to 30
        /// and 25 pixels give (30, -25).
        /// </summary>
        private Transform PreprocessTranslateTransform(TranslateTransform translateTransform)
        {
            int xSign, ySign;
            xSign = Math.Sign(translateTransform.X);
            ySign = Math.Sign(translateTransform.Y);

            Size p = this.MapCanvas.GetPixelSizeFromDegrees(this.ShapeBasePoint, Math.Abs(translateTransform.X), Math.Abs(translateTransform.Y));

            TranslateTransform result = new TranslateTransform() { X = p.Width * xSign, Y = -p.Height * ySign };

            return result;
        }

        /// <summary>
        /// Binds a property of the inner shape to the same-named property of this element, so later
        /// changes here follow automatically. Callers pass a name and a dependency property that
        /// refer to the same property.
        /// </summary>
        private void SetShapeBinding(string propertyName, DependencyProperty valueProperty)
        {
            Binding binding;
            binding = new Binding(propertyName);
            binding.Source = this;

            this.Shape.SetBinding(valueProperty, binding);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Raises this element's MouseLeave with this element as sender, then restores the regular
        /// fill even when no handler is attached.
        /// </summary>
        private void Shape_MouseLeave(object sender, MouseEventArgs e)
        {
            if (this.MouseLeave != null)
            {
                this.MouseLeave(this, e);
            }

            this.UseRegularFill();
        }

        /// <summary>
        /// If the tooltip on this element changed since it was last copied, it is copied again.
        /// MouseEnter is then raised, and the highlight fill is applied last.
        /// </summary>
        private void Shape_MouseEnter(object sender, MouseEventArgs e)
        {
            if (this.Shape != null)
            {
                object childToolTip = ToolTipService.GetToolTip(this);
                object shapeToolTip = ToolTipService.GetToolTip(this.Shape);

                if (childToolTip != shapeToolTip)
                {
                    ToolTipService.SetToolTip(this.Shape, childToolTip);
                }
            }

            if (this.MouseEnter != null)
            {
                this.MouseEnter(this, e);
            }

            this.UseHighlightFill();
        }

        /// <summary>
        /// The remaining handlers forward the inner shape's event with this element as sender. The
        /// same argument object is passed, so setting Handled affects the inner shape's routing.
        /// </summary>
        private void Shape_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.MouseLeftButtonDown != null)
            {
                this.MouseLeftButtonDown(this, e);
            }
        }

        private void Shape_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.MouseLeftButtonUp != null)
            {
                this.MouseLeftButtonUp(this, e);
            }
        }

        private void Shape_MouseMove(object sender, MouseEventArgs e)
        {
            if (this.MouseMove != null)
            {
                this.MouseMove(this, e);
            }
        }

        private void Shape_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (this.MouseRightButtonDown != null)
            {
                this.MouseRightButtonDown(this, e);
            }
        }

        private void Shape_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.MouseRightButtonUp != null)
            {
                this.MouseRightButtonUp(this, e);
            }

        }

        /// <summary>
        /// Wheel events are forwarded the same way as the button and move events.
        /// </summary>
        private void Shape_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.MouseWheel != null)
            {
                this.MouseWheel(this, e);
            }
        }

        /// <summary>
        /// Pushes one changed value from the subscribed fill object onto the inner shape, chosen by
        /// property name. Names not listed are ignored, and nothing happens while the shape is
        /// null. Value types are unboxed from NewValue, so those cases need a non-null value of the
        /// matching type.
        /// </summary>
        private void ShapeFillPropertyChanged(object sender, PropertyChangingEventArgs e)
        {
            if (this.Shape != null)
            {
                switch (e.PropertyName)
                {
                    case "Fill":
                        this.Shape.Fill = e.NewValue as Brush;
                        break;
                    case "Stroke":
                        this.Shape.Stroke = e.NewValue as Brush;
                        break;
                    case "StrokeDashArray":
                        this.Shape.StrokeDashArray = e.NewValue as DoubleCollection;
                        break;
                    case "StrokeDashCap":
                        this.Shape.StrokeDashCap = (PenLineCap)e.NewValue;
                        break;
                    case "StrokeDashOffset":
                        this.Shape.StrokeDashOffset = (double)e.NewValue;
                        break;
                    case "StrokeEndLineCap":
                        this.Shape.StrokeEndLineCap = (PenLineCap)e.NewValue;
                        break;
                    case "StrokeLineJoin":
                        this.Shape.StrokeLineJoin = (PenLineJoin)e.NewValue;
                        break;
                    case "StrokeMiterLimit":
                        this.Shape.StrokeMiterLimit = (double)e.NewValue;
                        break;
                    case "StrokeStartLineCap":
                        this.Shape.StrokeStartLineCap = (PenLineCap)e.NewValue;
                        break;
                    case "StrokeThickness":
                        this.Shape.StrokeThickness = (double)e.NewValue;
                        this.Shape.Stroke = this.Shape.Stroke;
                        break;
                }
            }
        }

        #endregion
    }
}
