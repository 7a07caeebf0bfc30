namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Map layer cell.
    /// </summary>
    internal class MapLayerCell : Panel
    {
        internal const double CellSize = 256;

        /// <summary>
        /// Keys are compared by reference, so two items that are equal by value are still hosted as
        /// separate entries.
        /// </summary>
        private readonly Dictionary<object, MapObjectInfo> hostedItems = new Dictionary<object, MapObjectInfo>(new ReferenceEqualityComparer());

        /// <summary>
        /// Held weakly so a cell does not keep its layer alive; Layer returns null once the layer
        /// has been collected.
        /// </summary>
        private WeakReference visualizationLayer;

        private ScaleTransform shapeScaleTransform;

        private LogicalToScreenParameters screenParameters;

        private bool runningMeasureOverride;

        /// <summary>
        /// Creates a new instance of the <see cref="MapLayerCell"/> class.
        /// </summary>
        public MapLayerCell()
        {
            // Every cell is a fixed square of CellSize pixels, and MeasureOverride always reports
            // this same size.
            this.Width = MapLayerCell.CellSize;
            this.Height = MapLayerCell.CellSize;
        }

        /// <summary>
        /// Gets or sets the extended <seealso cref="LocationRect"/>.
        /// </summary>
        public LocationRect ExtendedRegion { get; set; }

        /// <summary>
        /// Gets or sets visualization layer this cell belongs to. 
        /// </summary>
        public VisualizationLayer Layer
        {
            get
            {
                if (this.visualizationLayer != null && this.visualizationLayer.IsAlive)
                {
                    return this.visualizationLayer.Target as VisualizationLayer;
                }

                return null;
            }

            set
            {
                // Bitmap caching is only switched on here and is never removed when the layer is
                // later set to one that does not use it.
                this.visualizationLayer = value != null ? new WeakReference(value) : null;
                if (value != null && value.UseBitmapCache)
                {
                    this.CacheMode = new BitmapCache();
                }
            }
        }

        /// <summary>
        /// Gets or sets the boundaries of the map cell.
        /// </summary>
        public LocationRect Region { get; set; }

        internal bool IsZoomingActive
        {
            get
            {
                return this.Layer != null && this.Layer.MapControl != null && this.Layer.MapControl.ZoomingStarted.IsZoomingActive;
            }
        }

        internal Point LogicalCoordinates { get; set; }

        internal Size LogicalSize { get; set; }

        internal bool RunningMeasureOverride
        {
            get
            {
                return this.runningMeasureOverride;
            }
        }

        internal LogicalToScreenParameters ToScreenParameters
        {
            get
            {
                // Built lazily from the current ZoomLevel and LogicalCoordinates; setting this to
                // null makes the next read rebuild it, which is how Refresh picks up a new zoom or
                // origin.
                if (this.screenParameters == null)
                {
                    this.screenParameters = new LogicalToScreenParameters
                    {
                        ZoomLevel = this.ZoomLevel,
                        LogicalOrigin = this.LogicalCoordinates,
                        PixelWidth = MapLayerCell.CellSize
                    };
                }

                return this.screenParameters;
            }

            set
            {
                this.screenParameters = value;
            }
        }

        internal ScaleTransform ShapeScaleTransform
        {
            get
            {
                if (this.shapeScaleTransform == null)
                {
                    // A zero viewport width gives a unit width of 0 instead of dividing by zero,
                    // which makes the scale collapse to 0.
                    double masterImageUnitWidth = this.Layer.MapControl.MasterImage.ViewportWidth == 0 ? 0 : this.Layer.MapControl.MasterImage.ActualWidth / this.Layer.MapControl.MasterImage.ViewportWidth;
                    var tileSize = new Size(masterImageUnitWidth * this.LogicalSize.Width, masterImageUnitWidth * this.LogicalSize.Height);
                    // For example, a unit width of 1024 pixels and a logical width of 0.25 give a
                    // 256-pixel tile and a scale of 1.
                    var widthRatio = tileSize.Width / CellSize;
                    var heightRatio = tileSize.Height / CellSize;

                    // Cached after the first read, so a change in master image size takes effect
                    // only after this is set back to null.
                    this.shapeScaleTransform = new ScaleTransform { ScaleX = widthRatio, ScaleY = heightRatio };
                }

                return this.shapeScaleTransform;
            }

            set
            {
                this.shapeScaleTransform = value;
            }
        }

        internal int ZoomLevel { get; set; }

        /// <summary>
        /// Adds a shape to the cell.
        /// </summary>
        /// <param name="info">shape info to add.</param>
        public void AddItem(MapObjectInfo info)
        {
            // An item already hosted here is ignored, so adding it twice does not move or measure
            // it again.
            if (!this.hostedItems.ContainsKey(info.Item))
            {
                this.hostedItems.Add(info.Item, info);

                // An item lives in at most one cell, so it is taken out of its previous cell
                // before this one claims it.
                if (info.ParentCell != null)
                {
                    info.ParentCell.RemoveItem(info);
                }

                info.ParentCell = this;

                ContentPresenter presenter = info.Container as ContentPresenter;
                if (presenter != null && presenter.ContentTemplate == null)
                {
                    this.Layer.SetContentTemplate(presenter, info.Item);
                }

                // The extended region is widened before measuring, because MeasureShape only
                // processes shapes whose extended region meets the visible map area.
                this.UpdateExtendedRegion(info);
                this.MeasureShape(info);
                UIElement element = info.Container as UIElement;
                if (element != null)
                {
                    this.Children.Add(element);
                }

                // Hidden cells skip arranging; Refresh and ArrangeOverride arrange the items once
                // the cell is visible.
                if (this.Visibility == Visibility.Visible)
                {
                    this.ArrangeItem(info);
                }
            }
        }

        /// <summary>
        /// Arrange the map shape.
        /// </summary>
        /// <param name="data">shape to arrange.</param>
        public void ArrangeShape(MapShapeData data)
        {
            MapObjectInfo info;
            if (this.hostedItems.TryGetValue(data, out info))
            {
                info.Arrange(this);
            }
        }

        /// <summary>
        /// Arrange the item.
        /// </summary>
        /// <param name="info">item to arrange.</param>
        public void ArrangeItem(MapObjectInfo info)
        {
            // Items that are not hosted here, or that have no map control yet, are left alone.
            if (info.Item != null && this.hostedItems.ContainsKey(info.Item) && this.Layer.MapControl != null)
            {
                info.Arrange(this);
            }
        }        

        /// <summary>
        /// Arrange the cell.
        /// </summary>
        public void ArrangeItems()
        {
            foreach (var item in this.hostedItems.Values)
            {
                this.ArrangeItem(item);
            }
        }

        /// <summary>
        /// Checks whether cell contains item.
        /// </summary>
        /// <param name="info">item to check.</param>
        /// <returns><see cref="true"/> if cell contains the item, otherwise <see cref="false"/>.</returns>
        public bool Contains(MapObjectInfo info)
        {
            return this.hostedItems.ContainsKey(info.Item);
        }

        /// <summary>
        /// Dispose the map cell.
        /// </summary>
        public void Dispose()
        {
            this.hostedItems.Clear();
            this.Children.Clear();
        }

        /// <summary>
        /// Removes a shape from the cell.
        /// </summary>
        /// <param name="info">data shape to remove.</param>
        public void RemoveItem(MapObjectInfo info)
        {
            // Removal is ignored while MeasureOverride runs, because removing would change the
            // dictionary and the children during that pass.
            if (this.runningMeasureOverride)
            {
                return;
            }

            if (this.hostedItems.ContainsKey(info.Item))
            {
                this.hostedItems.Remove(info.Item);
                info.ParentCell = null;

                BitmapCache cache = this.CacheMode as BitmapCache;
                if (cache != null)
                {
                    // Bitmap cache render scale is raised while the child is removed and set back
                    // to 1 afterwards.
                    cache.RenderAtScale = 2;
                }

                UIElement element = info.Container as UIElement;
                if (element != null)
                {
                    this.Children.Remove(element);
                }

                if (cache != null)
                {
                    cache.RenderAtScale = 1;
                }

                // The region is rebuilt from scratch because the removed shape's bounds cannot be
                // subtracted from the union.
                this.UpdateExtendedRegion();
            }
        }

        /// <summary>
        /// Clears the scaling transformation of a shape.
        /// </summary>
        /// <param name="data">shape whose transformation to clear.</param>
        internal void ClearScaleTransformOnShape(MapShapeData data)
        {
            MapObjectInfo info;
            if (this.hostedItems.TryGetValue(data, out info))
            {
                info.ClearScaleTransformOnShape();
            }
        }

        /// <summary>
        /// Clears the scaling transformation of all shapes in the cell.
        /// </summary>
        internal void ClearScaleTransformOnShapes()
        {
            foreach (var info in this.hostedItems.Values)
            {
                info.ClearScaleTransformOnShape();
            }
        }

        /// <summary>
        /// Gets the location of given point from logical coordinates.
        /// </summary>
        /// <param name="logical">logical point.</param>
        /// <returns>point in geographic coordintes</returns>
        internal Point GetPointFromLogical(Point logical)
        {
            // This is the UnknownPosition value that MapMathHelper.IsPositionValid rejects,
            // returned when there is no map control.
            Point result = new Point(-10000, -10000);

            if (this.Layer.MapControl != null)
            {
                result = Location.LogicalToPixel(CellSize, this.Layer.MapControl, this.LogicalCoordinates, logical, true);
            }

            return result;
        }

        /// <summary>
        /// Measures a single map shape.
        /// </summary>
        /// <param name="info">shape to measure.</param>
        internal void MeasureShape(MapObjectInfo info)
        {
            MapShapeData data = info.Item as MapShapeData;

            if (data != null)
            {
                // Parent cell and screen parameters are set together under the shape's lock, so
                // readers never see one without the other.
                lock (data.ToScreenParametersSynchronizer)
                {
                    data.ParentCell = this;
                    data.ToScreenParameters = this.ToScreenParameters;
                }

                LocationRect extendedRegion = this.ExtendedRegion;
                // Shapes whose extended region falls outside the visible area keep their old
                // coordinates and are not queued.
                if (extendedRegion.Intersect(this.Layer.MapControl.LocationRect))
                {
                    // invalidate shape coordinates
                    ShapeCoordinatesProcessor.EnqueueProcess(data, this.Layer.MapControl.ZoomLevel);
                    data.UpdateGeometry(false);
                }
            }
        }

        /// <summary>
        /// Measures the shapes of the map cell.
        /// </summary>
        internal void MeasureShapes()
        {
            // Nothing is measured until the master image has a width, because ShapeScaleTransform
            // would then divide into a zero size.
            if (this.Layer != null && this.Layer.MapControl != null && this.Layer.MapControl.MasterImage.ActualWidth > 0)
            {
                foreach (var info in this.hostedItems.Values)
                {
                    this.MeasureShape(info);
                }
            }
        }

        /// <summary>
        /// Refreshes the visualization of map cell.
        /// </summary>
        internal void Refresh()
        {
            if (this.Visibility == Visibility.Visible)
            {
                // Cleared first so that the measure and arrange steps that follow use parameters
                // for the current zoom and origin.
                this.ToScreenParameters = null;
                this.MeasureShapes();
                this.ArrangeItems();
            }
        }

        /// <summary>
        /// Resets the scaling transformation of a shape.
        /// </summary>
        /// <param name="data">shape whose transformation to reset.</param>
        internal void ResetScaleTransformOnShape(MapShapeData data)
        {
            this.Layer.ResetScaleTransformOnShape(data);

            MapObjectInfo info;
            if (this.hostedItems.TryGetValue(data, out info))
            {
                this.ArrangeItem(info);
            }
        }

        /// <summary>
        /// Updates the extended region of a shape.
        /// </summary>
        /// <param name="data">shape whose extended region to update.</param>
        internal void UpdateExtendedRegion(MapShapeData data)
        {
            if (data != null)
            {
                this.ExtendedRegion = this.ExtendedRegion.Union(data.GeoBounds);
            }
        }

        /// <summary>
        /// Update the extended region with shape.
        /// </summary>
        /// <param name="info">shape to update with.</param>
        internal void UpdateExtendedRegion(MapObjectInfo info)
        {
            MapShapeData data = info.Item as MapShapeData;
            this.UpdateExtendedRegion(data);
        }

        /// <inheritdoc/>
        protected override Size ArrangeOverride(Size finalSize)
        {
            // Items are re-arranged during zooming or when arrange has been invalidated; otherwise
            // only the base panel arrange runs.
            if (this.IsZoomingActive || !this.IsArrangeValid)
            {
                this.ArrangeItems();
            }

            return base.ArrangeOverride(finalSize);
        }

        /// <inheritdoc/>
        protected override Size MeasureOverride(Size availableSize)
        {
            // This flag blocks RemoveItem for the duration of the pass, so items measured here
            // can't drop out of the dictionary while it is enumerated.
            this.runningMeasureOverride = true;

            if (this.Visibility == Visibility.Visible && this.Layer != null && this.Layer.MapControl != null)
            {
                // A snapshot is taken so the loop does not enumerate the dictionary directly while
                // items are measured.
                MapObjectInfo[] infos = this.hostedItems.Values.ToArray();
                foreach (var info in infos)
                {
                    VisualizationLayer.MeasureItem(info);
                }
            }

            this.runningMeasureOverride = false;

            return new Size(CellSize, CellSize);
        }

        /// <summary>
        /// Updates the extended region.
        /// </summary>
        private void UpdateExtendedRegion()
        {
            // Starts from the cell's own bounds and adds the geographic bounds of each shape
            // hosted here, so shapes that spill over the edge are still counted.
            this.ExtendedRegion = this.Region;
            var shapeInfos = this.hostedItems.Values.Where(item => item.Item is MapShapeData);

            foreach (var info in shapeInfos)
            {
                this.UpdateExtendedRegion(info);
            }
        }
    }
}
