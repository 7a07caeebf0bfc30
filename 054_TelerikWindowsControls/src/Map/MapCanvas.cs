namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// The <see cref="MapCanvas"/> control.
    /// </summary>
    public class MapCanvas : Panel
    {
        private const double ScaleAnimationDuration = 0.8;
        private RadMap mapControl;

        // The full logical area the canvas represents
        private Point canvasLogicalOrigin;
        private Size canvasLogicalSize;

        /// <summary>
        /// Contains all local locations the MapControl is using, indexed by ZoomLevel. This is used to position scaled items at a specific offset (the canvas position)
        /// </summary>
        private Point[] layerBasePoints;

        /// <summary>
        /// Contains all canvas sizes the MapControl is using, indexed by ZoomLevel
        /// </summary>
        private Size[] layerCanvasSizes;
        private WeakReference informationLayer;

        // Internal canvas items which are items on the canvas. They store additional data for the item.
        private Dictionary<int, MapCanvasItem> internalItems = new Dictionary<int, MapCanvasItem>();

        private int maxZoomLevel = 20;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapCanvas"/> class.
        /// </summary>
        public MapCanvas()
        {
            this.Loaded += new RoutedEventHandler(this.MapCanvas_Loaded);
        }

        /// <summary>
        /// Gets or sets the <see cref="InformationLayer"/> associated with this <see cref="MapCanvas"/>.
        /// </summary>
        public InformationLayer Layer
        {
            get
            {
                if (this.informationLayer != null && this.informationLayer.IsAlive)
                {
                    return this.informationLayer.Target as InformationLayer;
                }

                return null;
            }

            set
            {
                // A weak reference keeps the canvas from holding the layer alive.
                this.informationLayer = value != null ? new WeakReference(value) : null;
                this.ItemsPresenter = value != null ? value.ItemsPresenter : null;
            }
        }

        /// <summary>
        /// Gets or sets the associated MapControl.
        /// </summary>
        public RadMap MapControl
        {
            get
            {
                return this.mapControl;
            }

            set
            {
                // Unhooking is done twice over, which is harmless because removing a handler that
                // is not attached does nothing.
                this.ResetMapEvents();
                if (this.mapControl != null)
                {
                    this.mapControl.SizeChanged -= this.MapControl_SizeChanged;
                    this.mapControl.ZoomingFinished -= this.MapControlZoomingFinished;
                    this.mapControl.PanningFinished -= this.MapControlPanningFinished;
                    this.mapControl.CenterChanged -= this.MapControlCenterChanged;

                    this.mapControl.MapProviderChanged -= this.MapControl_MapProviderChanged;
                    this.mapControl.InitializeCompleted -= this.MapControl_InitializeCompleted;
                }

                this.mapControl = value;

                if (this.mapControl != null)
                {
                    this.mapControl.SizeChanged += this.MapControl_SizeChanged;
                    this.mapControl.ZoomingFinished += this.MapControlZoomingFinished;
                    this.mapControl.PanningFinished += this.MapControlPanningFinished;
                    this.mapControl.CenterChanged += this.MapControlCenterChanged;

                    // Resize needs the map set first. The provider handler is then invoked
                    // directly so that a map that is already configured is picked up without
                    // waiting for an event.
                    this.Resize();

                    this.mapControl.MapProviderChanged += this.MapControl_MapProviderChanged;
                    this.MapControl_MapProviderChanged(this.mapControl, new PropertyChangedEventArgs("Provider"));

                    this.mapControl.InitializeCompleted += this.MapControl_InitializeCompleted;
                    // Run the initialization handler now in case the map has already finished
                    // initializing before this subscription.
                    this.MapControl_InitializeCompleted(this.mapControl, EventArgs.Empty);
                }
            }
        }

        internal bool IsZoomingActive
        {
            get
            {
                return this.MapControl.ZoomingStarted.IsZoomingActive;
            }
        }

        internal ItemsPresenter ItemsPresenter { get; set; }

        internal void Dispose()
        {
            if (this.Layer != null)
            {
                if (this.Layer.ArrangedHandler != null)
                {
                    // Signal any waiter before the layer is dropped, so nothing stays blocked on
                    // an arrange that will never come.
                    this.Layer.ArrangedHandler.Set();
                    this.Layer.ArrangedHandler = null;
                }
            }

            this.Layer = null;
            // Setting MapControl to null unhooks every map event, through both ResetMapEvents and
            // the setter's own unsubscribe.
            this.MapControl = null;

            if (this.internalItems != null)
            {
                this.internalItems.Clear();
                this.internalItems = null;
            }
        }

        internal void ArrangeItem(UIElement element)
        {
            MapCanvasItem item = null;
            this.internalItems.TryGetValue(element.GetHashCode(), out item);

            if (item != null)
            {
                item.InvalidatePosition();
                this.ArrangeItem(item);
            }
        }

        internal Point GetBasePoint(int zoomLevel)
        {
            return this.layerBasePoints[zoomLevel - 1];
        }

        internal Size GetCanvasSize(int zoomLevel)
        {
            return this.layerCanvasSizes[zoomLevel - 1];
        }

        internal Location GetCornerLocation(FrameworkElement element)
        {
            var location = this.GetPoint(element);

            // Offset from the top left of the map and get the corner location
            Point basePoint = this.GetBasePoint(this.MapControl.ZoomLevel);
            // Item positions are relative to the layer corner, so the base point is added back to
            // get pixels from the map's top left before converting to logical coordinates.
            location = new Point(location.X + basePoint.X, location.Y + basePoint.Y);
            double viewportWidth = this.MapControl.MasterImage.ViewportWidth;
            // The scale is the map's pixel width per viewport unit. A zero viewport width gives a
            // scale of 0, and dividing the location by that yields an infinite or NaN logical
            // point.
            double m = viewportWidth == 0 ? 0 : this.MapControl.ActualWidth / viewportWidth;
            var logicalLocation = new Point(location.X / m, location.Y / m);

            var geoLocation = this.MapControl.SpatialReference.LogicalToGeographic(new Point(logicalLocation.X, logicalLocation.Y));
            return geoLocation;
        }

        internal Point GetPoint(Location location)
        {
            // This sentinel stands for "no position". VerifyPointIsValid rejects either coordinate
            // equal to -10000, so items are not arranged until the map and the canvas size are
            // ready.
            Point logLoc = new Point(-10000, -10000);

            if (this.MapControl != null)
            {
                // While a zoom animation runs, the canvas has been resized to the animated size,
                // so the current Width and Height are used. Otherwise the precomputed size for the
                // zoom level is used. A zero size leaves the sentinel in place.
                Size canvasSize = this.IsZoomingActive ? new Size(this.Width, this.Height) : this.GetCanvasSize(this.MapControl.ZoomLevel);
                if (canvasSize.Width > 0 && canvasSize.Height > 0)
                {
                    // Location is a latitude longitude
                    Point p = this.MapControl.SpatialReference.GeographicToLogical(location);
                    logLoc = Location.LogicalToPixel(canvasSize.Width, this.MapControl, this.canvasLogicalOrigin, p, true);
                }
            }

            return logLoc;
        }

        internal Point GetPoint(FrameworkElement element)
        {
            Point locationInPixels = new Point();

            MapCanvasItem item = null;
            this.internalItems.TryGetValue(element.GetHashCode(), out item);

            if (item != null)
            {
                locationInPixels = item.GetZoomLevelLocation(this);
            }

            return locationInPixels;
        }

        internal void MultiscaleImage_MotionFinished(object sender, System.Windows.RoutedEventArgs e)
        {
            MultiScaleImage image = sender as MultiScaleImage;
            if (image != null && this.MapControl != null && this.MapControl.SpatialReference != null)
            {
                this.Transform(true);
            }
        }

        internal void MultiscaleImage_ViewportChanged(object sender, RoutedEventArgs e)
        {
            MultiScaleImage image = sender as MultiScaleImage;
            if (image != null && this.MapControl != null && this.MapControl.SpatialReference != null)
            {
                this.CalculateTransformationFromViewportWidth(image);
            }
        }

        internal void RefreshAndTransform()
        {
            if (this.MapControl != null)
            {
                this.SetCanvasSize(this.MapControl.ZoomLevel);

                foreach (var item in this.internalItems.Values)
                {
                    // Items try to follow their element proportionally so update them
                    if (item.MapShape != null)
                    {
                        Size shapeSize = item.MapShape.MeasureShape();
                        var presenter = item.Item as ContentPresenter;
                        this.UpdatePresenterSize(presenter, item, shapeSize);
                    }

                    this.ArrangeItem(item);
                }

                this.Transform(true);
            }
        }

        /// <summary>
        /// Calculates the pixel size of specific latitude / longitude coordinates on the current map configuration.
        /// </summary>
        /// <returns>The pixel size of the element.</returns>        
        internal Size GetPixelSize(Location basePoint, double width, double height)
        {
            if (this.MapControl != null)
            {
                MapProviderBase provider = this.MapControl.Provider;

                if (provider != null)
                {
                    // Calculate the size of the shape in latitude and longitude
                    Size latlongSize = this.MapControl.GetLatitudeLongitudeSize(basePoint, width, height);

                    // Get the starting point in pixels and ending point in pixels
                    Point start = this.GetPoint(basePoint);
                    // Latitude decreases going south and longitude increases going east. The
                    // second point is therefore the southeast corner, and Math.Abs keeps the size
                    // positive either way.
                    Point end = this.GetPoint(new Location(basePoint.Latitude - latlongSize.Height, basePoint.Longitude + latlongSize.Width));

                    // Calculate the size between the two pixel points
                    Size shapeSize = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                    return shapeSize;
                }
            }

            // With no map or provider, an empty size is returned. Callers that set presenter sizes
            // then get zero.
            return default(Size);
        }

        /// <summary>
        /// Calculates the pixel size of specific latitude / longitude coordinates on the current map configuration. 
        /// Uses a shortcut when calculating to avoid unneeded steps and using MapControl.GetLatitudeLongitudeSize.  
        /// Can be inaccurate if changed to use Degrees instead of DecimalDegrees.
        /// </summary>
        /// <returns>The pixel size of the element.</returns>        
        internal Size GetPixelSizeFromDegrees(Location basePoint, double width, double height)
        {
            if (this.MapControl != null)
            {
                MapProviderBase provider = this.MapControl.Provider;

                if (provider != null)
                {
                    // Get the starting point in pixels and ending point in pixels
                    Point start = this.GetPoint(basePoint);
                    // Width and height are taken as decimal degrees directly, which skips the
                    // conversion that GetPixelSize does.
                    Point end = this.GetPoint(new Location(basePoint.Latitude - height, basePoint.Longitude + width));

                    // Calculate the size between the two pixel points
                    Size shapeSize = new Size(Math.Abs(end.X - start.X), Math.Abs(end.Y - start.Y));
                    return shapeSize;
                }
            }

            return default(Size);
        }

        internal void RemoveInternalItem(UIElement element)
        {
            MapCanvasItem item = null;
            this.internalItems.TryGetValue(element.GetHashCode(), out item);

            if (item != null)
            {
                // The shape is released after removal so it no longer refers to this canvas.
                this.internalItems.Remove(element.GetHashCode());
                item.ReleaseMapShape();
            }
        }

        /// <summary>
        /// Resizes the canvas. This method refreshes the canvas and transforms it to its appropriate locations and size.
        /// </summary>
        internal void Resize()
        {
            // The tables always hold at least 20 levels, even when the map allows fewer.
            // GetBasePoint and GetCanvasSize can then index any zoom level up to that bound.
            this.maxZoomLevel = Math.Max(20, this.mapControl.MaxZoomLevel);
            this.layerBasePoints = new Point[this.maxZoomLevel];
            this.layerCanvasSizes = new Size[this.maxZoomLevel];

            // Calculate the "logical" region the layer covers. This is from the center offset by the viewport size.
            var region = this.Layer.Region;
            region.MapControl = this.Layer.MapControl;
            if (this.MapControl.Provider != null)
            {
                // The corner location.
                this.canvasLogicalOrigin = this.MapControl.SpatialReference.GeographicToLogical(region.Northwest);
                this.canvasLogicalSize = this.mapControl.GetLogicalSize(region);

                // Levels run from 1 to maxZoomLevel, so slot level - 1 holds each level and zoom
                // level 0 has no entry. For example, with a tile width of 256 at level 3 the map
                // is 256 * 2^3 = 2048 pixels wide. A logical width of 0.25 then gives a canvas 512
                // pixels wide, and a logical origin X of 0.5 gives a base X of 1024.
                for (int level = 1; level <= this.maxZoomLevel; level++)
                {
                    // The size of the canvas..
                    var zoomedLevelMapSize = new Size { Width = this.mapControl.Provider.TileSize.Width * Math.Pow(2, level), Height = this.mapControl.Provider.TileSize.Width * Math.Pow(2, level) };

                    // Get the size of the canvas in CANVAS pixels.
                    var canvasSize = new Size
                    {
                        Width = Math.Ceiling(zoomedLevelMapSize.Width * this.canvasLogicalSize.Width),
                        Height = Math.Ceiling(zoomedLevelMapSize.Height * this.canvasLogicalSize.Height)
                    };
                    this.layerCanvasSizes[level - 1] = canvasSize;

                    // The base point is always the corner at the current zoom level
                    var basePoint = new Point
                        {
                            X = zoomedLevelMapSize.Width * this.canvasLogicalOrigin.X, 
                            Y = zoomedLevelMapSize.Height * this.canvasLogicalOrigin.Y 
                        };
                    this.layerBasePoints[level - 1] = basePoint;
                }

                this.SetCanvasSize(this.mapControl.ZoomLevel);

                foreach (var item in this.internalItems.Values)
                {
                    item.InvalidatePosition();
                    this.ArrangeItem(item);
                }

                this.Transform(true);
            }
        }

        internal void SetItemPosition(MapCanvasItem item, Point point)
        {
            // The point is always relative to the base point.
            // We do this so the panning works properly. If we divide by PanningOffset all items will not be offset because we offset the items container instead (see Transform)
            if (!VerifyPointIsValid(point))
            {
                return;
            }

            double width = 0;
            double height = 0;

            // Plain elements use their measured size. Shapes take their size from the pixel
            // distance between the northwest and southeast corners of their geographic bounds.
            if (item.MapShape == null)
            {
                width = item.Item.DesiredSize.Width;
                height = item.Item.DesiredSize.Height;
            }
            else if (item.ShapeCanvas != null)
            {
                var geoLocation = item.MapShape.GeographicalBounds;
                geoLocation.MapControl = this.MapControl;

                Point p1 = this.GetPoint(geoLocation.Northwest);
                Point p2 = this.GetPoint(geoLocation.Southeast);

                width = Math.Abs(p2.X - p1.X);
                height = Math.Abs(p2.Y - p1.Y);
            }

            if (!double.IsNaN(width) && !double.IsNaN(height) && !double.IsInfinity(width) && !double.IsInfinity(height))
            {
                // Only one dimension needs to be positive, so a horizontal or vertical line shape
                // is still arranged.
                if (width > 0 || height > 0)
                {
                    item.Item.Arrange(new Rect(point, new Size(Math.Ceiling(width), Math.Ceiling(height))));

                    if (item.MapShape != null)
                    {
                        if (item.Caption != null && !item.MapShape.CaptionLocation.IsEmpty)
                        {
                            // We have a caption.
                            width = item.Caption.DesiredSize.Width;
                            height = item.Caption.DesiredSize.Height;

                            if (!double.IsNaN(width) && !double.IsNaN(height) && !double.IsInfinity(width) && !double.IsInfinity(height) && width > 0 && height > 0)
                            {
                                var hotspot = InformationLayer.GetHotspotFromContentPresenter(item.Caption);
                                var location = item.GetElementPoint(item.Caption, hotspot, item.MapShape.CaptionLocation, this);
                                // Canvas.SetLeft and SetTop on the caption are relative to the
                                // item, so the item's own position is subtracted from the
                                // caption's canvas point.
                                location = new Point(location.X - point.X, location.Y - point.Y);

                                Canvas.SetLeft(item.Caption, location.X);
                                Canvas.SetTop(item.Caption, location.Y);
                            }
                        }
                    }

                    return;
                }
            }

            // Shapes with no usable size are still arranged, at zero size. This keeps them at
            // their position without leaving them unarranged.
            if (item.ShapeCanvas != null)
            {
                // If the width or height is 0 that means the map control does not exist or the shape is not visible (rare situation)
                item.Item.Arrange(new Rect(point, new Size(0, 0)));
            }
        }

        /// <summary>
        /// Arranges the content of a <see cref="MapCanvas"/> panel element.
        /// </summary>
        /// <param name="finalSize">The final area within the parent that this object should use to arrange itself and its children.</param>
        /// <returns>The actual size that is used after the element is arranged in layout.</returns>
        protected override Size ArrangeOverride(Size finalSize)
        {
            foreach (MapCanvasItem item in this.internalItems.Values)
            {
                this.ArrangeItem(item);
            }

            if (this.Layer != null)
            {
                // The waiting handle is released only once at least one item has been arranged,
                // and it is cleared so it is signalled a single time.
                if (this.Layer.ArrangedHandler != null && this.internalItems.Values.Count > 0)
                {
                    this.Layer.ArrangedHandler.Set();
                    this.Layer.ArrangedHandler = null;
                }
            }

            finalSize = base.ArrangeOverride(finalSize);
            return finalSize;
        }

        /// <summary>
        /// Measure the panel and return the available size.
        /// </summary>
        /// <param name="availableSize">Size of the parent control.</param>
        /// <returns>The size (demand size by the panel control).</returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            var children = this.Children;
            for (int i = 0; i < children.Count; i++)
            {
                // Items are keyed by the element's hash code. ArrangeItem, GetPoint and
                // RemoveInternalItem look them up by the same key.
                int childHashCode = children[i].GetHashCode();
                if (!this.internalItems.ContainsKey(childHashCode))
                {
                    // Create our internal wrapper
                    MapCanvasItem internalItem = new MapCanvasItem { Item = children[i] };

                    // Give the shape an initial reading
                    if (internalItem.MapShape != null)
                    {
                        internalItem.MapShape.MapCanvas = this;

                        // To support asynchronous MapControl loading
                        if (internalItem.MapShape.MapControl != this.MapControl)
                        {
                            internalItem.MapShape.MapControl = this.MapControl;
                        }

                        Size shapeSize = internalItem.MapShape.MeasureShape();
                        var presenter = children[i] as ContentPresenter;
                        this.UpdatePresenterSize(presenter, internalItem, shapeSize);

                        if (internalItem.Caption != null)
                        {
                            // Captions are measured unconstrained so that SetItemPosition can read
                            // their DesiredSize.
                            internalItem.Caption.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        }
                    }

                    this.internalItems.Add(childHashCode, internalItem);
                }
                else
                {
                    // The child item exists already, so get it's andd updatea its map shape
                    var internalItem = this.internalItems[childHashCode];

                    if (internalItem.MapShape != null)
                    {
                        Size shapeSize = internalItem.MapShape.MeasureShape();
                        var presenter = children[i] as ContentPresenter;
                        this.UpdatePresenterSize(presenter, internalItem, shapeSize);

                        if (internalItem.Caption != null)
                        {
                            internalItem.Caption.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                        }
                    }
                }

                // Every child is measured unconstrained. The canvas size comes from the zoom-level
                // tables, not from the children.
                children[i].Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            }

            return base.MeasureOverride(availableSize);
        }

        private static bool VerifyPointIsValid(Point point)
        {
            return !double.IsNaN(point.X) && !double.IsInfinity(point.X) && point.X != -10000 &&
                !double.IsNaN(point.Y) && !double.IsInfinity(point.Y) && point.Y != -10000;
        }

        private void UpdatePresenterSize(ContentPresenter presenter, MapCanvasItem item, Size shapeSize)
        {
            MatrixTransform matrixTransform = item.MapShape.RenderTransform as MatrixTransform;
            // A null transform or an identity matrix means the measured shape size already matches
            // the map. Any other transform needs the size recomputed from the geographic bounds.
            if (item.MapShape.RenderTransform == null || (matrixTransform != null && matrixTransform.Matrix.IsIdentity))
            {
                // This item has no transformations so the ActualWidth and Height will be the same regardless of zoomlevel. This just scales the item up. 
                presenter.Width = shapeSize.Width;
                presenter.Height = shapeSize.Height;
            }
            else
            {
                // This object has transformations and we can't use the normal width / heights because they're not guaranteed to scale with the map. 
                // We need to set the width / heights to the current SHAPE pixel values at this point.
                var basePoint = item.MapShape.GeographicalBounds;
                var locationSize = this.GetPixelSize(basePoint.Northwest, basePoint.Width, basePoint.Height);

                presenter.Width = locationSize.Width;
                presenter.Height = locationSize.Height;
            }
        }

        private void ArrangeItem(MapCanvasItem item)
        {
            if (this.MapControl != null)
            {
                var point = item.GetZoomLevelLocation(this);
                this.SetItemPosition(item, point);
            }
        }

        private void CalculateTransformationFromViewportWidth(MultiScaleImage image)
        {
            Point viewportOrigin = image.ViewportOrigin;
            double viewportWidth = image.ViewportWidth;

            // Only spring-animated zooming resizes the canvas continuously from the viewport.
            // Otherwise the size stays at the zoom level's table entry until the zoom finishes.
            if (this.MapControl.UseSpringAnimations && this.IsZoomingActive)
            {
                double m = viewportWidth == 0 ? 0 : this.MapControl.ActualWidth / viewportWidth;
                // The logical size is scaled by the map pixels per viewport unit. For example,
                // 1000 pixels over a viewport width of 0.5 gives 2000, and a logical width of 0.25
                // then gives a 500 pixel canvas.
                Size size = new Size(m * this.canvasLogicalSize.Width, m * this.canvasLogicalSize.Height);
                this.SetCanvasSize(size);
            }

            this.Transform(false);
        }

        private void MapCanvas_Loaded(object sender, RoutedEventArgs e)
        {
            this.RefreshAndTransform();
        }

        private void MapControl_MapProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            if (this.mapControl.Provider != null)
            {
                this.Resize();

                foreach (var item in this.internalItems.Values)
                {
                    if (item.MapShape != null)
                    {
                        item.MapShape.MapCanvas = this;

                        // To support asynchronous MapControl loading
                        if (item.MapShape.MapControl != this.MapControl)
                        {
                            item.MapShape.MapControl = this.MapControl;
                        }
                    }
                }

                this.RefreshAndTransform();
            }
        }

        private void MapControl_InitializeCompleted(object sender, EventArgs e)
        {
            if (this.mapControl.Provider != null)
            {
                this.RefreshAndTransform();
            }
        }

        private void MapControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Resize();
            // Resize already ends with Transform(true) when a provider exists. This call also
            // covers the case where there is no provider.
            this.Transform(true);
        }

        private void MapControlCenterChanged(object sender, EventArgs e)
        {
            // With spring animations, the viewport-changed handler keeps the layer in place
            // instead.
            if (!this.MapControl.UseSpringAnimations)
            {
                this.Transform(true);
            }
        }

        private void MapControlPanningFinished(object sender, RoutedEventArgs e)
        {
            this.Transform(true);
        }

        private void MapControlZoomingFinished(object sender, RoutedEventArgs e)
        {
            // The canvas is refreshed only when ProceedMapRoutedEvent returns true for this event.
            bool inverted = RadMap.ProceedMapRoutedEvent(this.MapControl, e);
            if (inverted)
            {
                this.RefreshAndTransform();
            }
        }

        private void ResetMapEvents()
        {
            if (this.mapControl != null)
            {
                this.mapControl.SizeChanged -= this.MapControl_SizeChanged;
                this.mapControl.ZoomingFinished -= this.MapControlZoomingFinished;
                this.mapControl.PanningFinished -= this.MapControlPanningFinished;
                this.mapControl.CenterChanged -= this.MapControlCenterChanged;

                this.mapControl.MapProviderChanged -= this.MapControl_MapProviderChanged;
                this.mapControl.InitializeCompleted -= this.MapControl_InitializeCompleted;
            }
        }

        private void SetCanvasSize(int zoomLevel)
        {
            // Zoom levels start at 1. Level 0 or a level above the table size would index outside
            // the arrays.
            var canvasSize = this.layerCanvasSizes[zoomLevel - 1];
            this.SetCanvasSize(canvasSize);
        }

        private void SetCanvasSize(Size size)
        {
            double width = this.Width;
            double height = this.Height;

            if (width != size.Width || height != size.Height)
            {
                // Local values are cleared before the new size is set, and the presenter is
                // remeasured so its items follow the new size.
                this.ClearValue(WidthProperty);
                this.ClearValue(HeightProperty);
                this.Width = size.Width;
                this.Height = size.Height;

                if (this.ItemsPresenter != null)
                {
                    this.ItemsPresenter.InvalidateMeasure();
                }
            }
        }

        private void Transform(bool useLayoutRounding)
        {
            if (this.ItemsPresenter != null && this.MapControl.MasterImage != null)
            {
                this.ItemsPresenter.ClearValue(Canvas.LeftProperty);
                this.ItemsPresenter.ClearValue(Canvas.TopProperty);

                // The presenter is placed at the pixel position of the layer's northwest corner.
                // This is what moves all items together during panning.
                var viewOrigin = this.MapControl.SpatialReference.GeographicToLogical(this.Layer.Region.Northwest);
                var point = Location.LogicalToPixel(this.mapControl, viewOrigin);

                // NaN or infinite positions leave the presenter with its Left and Top cleared
                // rather than set to an invalid value.
                if (!double.IsNaN(point.X) && !double.IsNaN(point.Y) && !double.IsInfinity(point.X) && !double.IsInfinity(point.Y))
                {
                    if (this.Layer.UseLayoutRounding)
                    {
                        // Rounding is skipped during viewport motion, so animated panning is not
                        // snapped to whole pixels.
                        if (useLayoutRounding)
                        {
                            point = new Point(Math.Round(point.X), Math.Round(point.Y));
                        }
                    }

                    Canvas.SetLeft(this.ItemsPresenter, point.X);
                    Canvas.SetTop(this.ItemsPresenter, point.Y);
                }
            }
        }
    }
}
