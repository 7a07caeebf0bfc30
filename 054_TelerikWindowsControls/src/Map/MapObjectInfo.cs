/*
 * Wraps one data item shown on a map layer together with its container, its geographic location,
 * the logical coordinates derived from it, its z-index, cluster and parent cell. SetLocation turns
 * a geographic location into logical coordinates through the map control's spatial reference, and
 * Arrange later turns those coordinates into an arranged rectangle for the container. Arrange runs
 * GetZoomLevelLocation, which decides visibility from the item's zoom range, applies a zoom-based
 * scale and computes an offset point from a hotspot or from the element's alignment, then
 * SetItemPosition arranges the container there. BackupLocation and RestoreLocation keep one
 * earlier location, and equality and hashing follow Item.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Represents an object in a map layer, storing the object and additional
    /// information about it.
    /// </summary>
    public class MapObjectInfo
    {
        /// <summary>
        /// Changed only through SetLocation, which may also store an empty location here.
        /// </summary>
        private Location location = Location.Empty;
        /// <summary>
        /// Filled by BackupLocation and emptied again by RestoreLocation; UpdatePositionRequired
        /// reads whether it is empty.
        /// </summary>
        private Location backupLocation = Location.Empty;

        /// <summary>
        /// Creates a new instance of the <see cref="MapObjectInfo"/> class.
        /// </summary>
        /// <param name="item">The object.</param>
        /// <param name="container">The container that holds the object.</param>
        /// <param name="index">The index of the object.</param>
        public MapObjectInfo(object item, DependencyObject container = null, int index = -1)
        {
            this.Cluster = null;
            this.Container = container;
            this.Index = index;
            this.IsInItemAllocationStage = false;
            this.IsSelected = false;
            this.LastValidLocation = Location.Empty;

            // When the container is a ContentPresenter whose Content is a MapShapeData other than
            // the passed item, that shape data becomes Item, while OriginalItem still keeps the
            // passed object; otherwise both hold the passed item.
            MapShapeData shapeData = null;
            var contentPresenter = container as ContentPresenter;
            if (contentPresenter != null)
            {
                shapeData = contentPresenter.Content as MapShapeData;
            }

            if (shapeData != null && !object.ReferenceEquals(shapeData, item))
            {
                this.Item = shapeData;
            }
            else
            {
                this.Item = item;
            }
            this.OriginalItem = item;
            // Logical coordinates stay at (-10000, -10000) until SetLocation computes real ones.
            this.LogicalCoordinates = new Point(-10000, -10000);
        }

        /// <summary>
        /// Gets or sets the Cluster of this item.
        /// </summary>
        public Cluster Cluster { get; set; }

        /// <summary>
        /// Gets or sets the container.
        /// </summary>
        public DependencyObject Container { get; set; }

        /// <summary>
        /// Gets or sets the index of the item.
        /// </summary>
        public int Index { get; set; }

        /// <summary>
        /// Gets or sets whether the item is selected.
        /// </summary>
        public bool IsSelected { get; set; }

        /// <summary>
        /// Gets or sets the data item of the map object.
        /// </summary>
        public object Item { get; set; }

        /// <summary>
        /// Gets the current location of the item.
        /// </summary>
        public Location Location
        {
            get
            {
                return this.location;
            }
        }

        /// <summary>
        /// Gets or sets the original item before updating.
        /// </summary>
        public object OriginalItem { get; set; }

        /// <summary>
        /// Gets whether container is allocated and prepared.
        /// </summary>
        internal bool IsInItemAllocationStage { get; set; }

        /// <summary>
        /// Keeps the last non-empty location given to SetLocation, so it survives a later call with
        /// an empty location.
        /// </summary>
        internal Location LastValidLocation { get; set; }

        /// <summary>
        /// Written by SetLocation and read when positioning, where the cell converts it to a screen
        /// point.
        /// </summary>
        internal Point LogicalCoordinates { get; set; }

        internal MapLayerCell ParentCell { get; set; }

        internal Transform RenderTransform { get; set; }

        /// <summary>
        /// True whenever no backup location is held: before BackupLocation runs, and after
        /// RestoreLocation has used and cleared it.
        /// </summary>
        internal bool UpdatePositionRequired
        {
            get
            {
                return this.backupLocation.IsEmpty;
            }
        }

        /// <summary>
        /// Refreshed from the layer on every SetLocation call with a non-empty location.
        /// </summary>
        internal int ZIndex { get; set; }

        /// <summary>
        /// Clears the memory used by this info.
        /// </summary>
        public virtual void Dispose()
        {
            // Cluster and Container are left as they are; because GetHashCode follows Item, the
            // hash code of this info changes once Item is null.
            this.Item = null;
            this.ParentCell = null;
        }

        /// <summary>
        /// Compares two <see cref="MapObjectInfo"/> objects.
        /// </summary>
        /// <param name="obj">The object to compare.</param>
        /// <returns>True if the object are the same.</returns>
        public override bool Equals(object obj)
        {
            // Same reference is equal without looking at the items.
            if (obj == this)
            {
                return true;
            }

            var that = obj as MapObjectInfo;

            if (that == null)
            {
                return false;
            }

            // Since that is typed MapObjectInfo, this resolves to the internal overload that
            // compares items, not back to this method.
            return this.Equals(that);
        }

        /// <summary>
        /// Gets the hash code for this object.
        /// </summary>
        /// <returns>The hash code.</returns>
        public override int GetHashCode()
        {
            // Hashing by Item keeps the hash consistent with Equals, which compares items; a null
            // Item falls back to the identity hash.
            if (this.Item == null)
            {
                return base.GetHashCode();
            }
            else
            {
                return this.Item.GetHashCode();
            }
        }

        /// <summary>
        /// Sets a new location for this item.
        /// </summary>
        /// <param name="newLocation">The new Location object to set.</param>
        /// <param name="layer">The layer that has requested this update.</param>
        /// <param name="forceUpdate">Indicates if the item should be updated even if its location has not changed.</param>
        public void SetLocation(Location newLocation, VisualizationLayer layer, bool forceUpdate)
        {
            // The new location is stored even when it is empty, but then logical coordinates,
            // LastValidLocation and ZIndex keep their previous values.
            Location oldLocation = this.location;
            this.location = newLocation;
            if (this.location.IsEmpty == false)
            {
                if (newLocation != this.LastValidLocation)
                {
                    this.LastValidLocation = newLocation;
                }

                // Logical coordinates are recomputed only when the location really changes or the
                // caller forces it; an unchanged location keeps the cached coordinates.
                if (oldLocation != newLocation || forceUpdate)
                {
                    var shapeData = this.Item as MapShapeData;
                    if (shapeData != null)
                    {
                        // The spatial reference is first cleared and then set to the map's, so the
                        // shape always receives the assignment from null rather than possibly the
                        // same value twice, and its BaseLogicalPoint is then read as the logical
                        // coordinates.
                        shapeData.SpatialReference = null;
                        shapeData.SpatialReference = layer.MapControl.SpatialReference;
                        this.LogicalCoordinates = shapeData.BaseLogicalPoint;
                    }
                    else
                    {
                        // Here the field already holds newLocation, so the conversion uses the new
                        // value.
                        this.LogicalCoordinates = layer.MapControl.SpatialReference.GeographicToLogical(location);
                    }
                }
                // Runs on every non-empty call, even when the location and coordinates were left
                // unchanged.
                this.ZIndex = layer.GetZIndexFromItem(this.Item);
            }
        }

        /// <summary>
        /// Nothing is positioned while the layer has no map control; otherwise the visible position
        /// is computed and then applied to the container.
        /// </summary>
        internal void Arrange(MapLayerCell parentCell)
        {
            if (parentCell.Layer.MapControl != null)
            {
                Point point = this.GetZoomLevelLocation(parentCell);
                this.SetItemPosition(point);
            }
        }

        /// <summary>
        /// Only one location is kept; a second call overwrites the first.
        /// </summary>
        internal void BackupLocation()
        {
            this.backupLocation = this.Location;
        }

        /// <summary>
        /// Undoes what SetScaleTransformToShape applies while zooming: for shape items, once
        /// zooming is no longer active and spring animations are on, the container's transform is
        /// reset to identity (skipped when it already is an identity matrix) and the shape's stroke
        /// thickness is restored.
        /// </summary>
        internal void ClearScaleTransformOnShape()
        {
            var md = this.Item as MapShapeData;
            if (md != null && this.ParentCell != null && !this.ParentCell.IsZoomingActive && this.ParentCell.Layer != null && this.ParentCell.Layer.MapControl.UseSpringAnimations)
            {
                var element = this.Container as UIElement;
                if (element != null)
                {
                    var matrixTransform = element.RenderTransform as MatrixTransform;
                    if (matrixTransform == null || !matrixTransform.Matrix.IsIdentity)
                    {
                        element.RenderTransform = new MatrixTransform() { Matrix = Matrix.Identity };
                    }
                    md.RestoreStrokeThickness();
                }
            }
        }

        /// <summary>
        /// When exactly one side is DependencyProperty.UnsetValue the infos differ; in every other
        /// case object.Equals on the items decides, so two null items are equal.
        /// </summary>
        internal bool Equals(MapObjectInfo that)
        {
            if (this.Item == DependencyProperty.UnsetValue && that.Item != DependencyProperty.UnsetValue)
            {
                return false;
            }
            else if (that.Item == DependencyProperty.UnsetValue && this.Item != DependencyProperty.UnsetValue)
            {
                return false;
            }
            else if (object.Equals(this.Item, that.Item) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Starts collapsed at (-10000, -10000). A non-empty zoom range from the layer sets the
        /// visibility from the map's current zoom level and pushes it to the container; with no
        /// range, the container's own visibility is used, and a container that is not a UIElement
        /// stays collapsed. Only a visible item gets a scale and a computed point, and the scale is
        /// set first because positioning reads the container's ScaleTransform to set its origin.
        /// </summary>
        internal Point GetZoomLevelLocation(MapLayerCell cell)
        {
            Point point = new Point(-10000, -10000);
            Visibility visibility = Visibility.Collapsed;

            ZoomRange range = ZoomRange.Empty;
            if (cell.Layer != null)
            {
                range = cell.Layer.GetZoomRangeFromItem(this.Item);
            }
            if (!range.IsEmpty)
            {
                visibility = range.InRange(cell.Layer.MapControl.ZoomLevel) ? Visibility.Visible : Visibility.Collapsed;
                var element = this.Container as UIElement;
                if (element != null)
                {
                    element.Visibility = visibility;
                }
            }
            else
            {
                var element = this.Container as UIElement;
                if (element != null)
                {
                    visibility = element.Visibility;
                }
            }

            if (visibility == Visibility.Visible)
            {
                this.SetScaleTransformFromZoomLevel(cell);
                point = this.CalculateItemPosition(cell);
            }

            return point;
        }

        /// <summary>
        /// Restores without forcing, so coordinates are recomputed only if the location differs,
        /// then clears the backup so UpdatePositionRequired becomes true again.
        /// </summary>
        internal void RestoreLocation(VisualizationLayer layer)
        {
            if (!this.backupLocation.IsEmpty)
            {
                this.SetLocation(this.backupLocation, layer, false);
                this.backupLocation = Location.Empty;
            }
        }

        /// <summary>
        /// Arranging needs a valid point and a parent cell whose measure is valid. The size is the
        /// container's desired size rounded up, so 12.3 by 7 arranges as 13 by 7; the scaled size
        /// returned by SetScaleTransformToShape is not used here, only its transform. A container
        /// that is not a UIElement leaves both sizes at zero, so Arrange is skipped.
        /// </summary>
        internal void SetItemPosition(Point point)
        {
            if (!MapMathHelper.IsPositionValid(point))
            {
                return;
            }

            if (this.ParentCell != null && this.ParentCell.IsMeasureValid)
            {
                double h = 0, w = 0;

                var element = this.Container as UIElement;
                if (element != null)
                {
                    w = element.DesiredSize.Width;
                    h = element.DesiredSize.Height;

                    this.SetScaleTransformToShape();
                }

                if (!double.IsNaN(w) && !double.IsNaN(h) && !double.IsInfinity(w) && !double.IsInfinity(h) && (w > 0 || h > 0))
                {
                    element.Arrange(new Rect(point, new Size(System.Math.Ceiling(w), System.Math.Ceiling(h))));
                }
            }
        }

        /// <summary>
        /// Returns the container's desired size, multiplied by the cell's ShapeScaleTransform when
        /// the item is shape data, zooming is active and spring animations are on; for example 40
        /// by 20 at a scale of 1.5 gives 60 by 30. The stroke thickness update is queued on the
        /// dispatcher, so it runs after the transform has been assigned.
        /// </summary>
        internal Size SetScaleTransformToShape()
        {
            var size = new Size();
            var element = this.Container as UIElement;
            if (element != null)
            {
                size.Width = element.DesiredSize.Width;
                size.Height = element.DesiredSize.Height;

                var shape = this.Item as MapShapeData;
                if (shape != null && this.ParentCell != null && this.ParentCell.IsZoomingActive && this.ParentCell.Layer != null && this.ParentCell.Layer.MapControl.UseSpringAnimations && this.ParentCell.ShapeScaleTransform != null)
                {
                    this.ParentCell.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        shape.BackupStrokeThickness();
                        shape.SetStrokeThickness(this.ParentCell.ShapeScaleTransform);
                    }));

                    element.RenderTransform = this.ParentCell.ShapeScaleTransform;

                    size.Width *= this.ParentCell.ShapeScaleTransform.ScaleX;
                    size.Height *= this.ParentCell.ShapeScaleTransform.ScaleY;
                }
            }

            return size;
        }

        /// <summary>
        /// A hotspot, if the layer supplies one, takes part in positioning; a container with no
        /// positive desired width or height keeps the (-10000, -10000) point.
        /// </summary>
        private Point CalculateItemPosition(MapLayerCell cell)
        {
            Point point = new Point(-10000, -10000);

            HotSpot hs = null;
            if (cell.Layer != null)
            {
                hs = cell.Layer.GetHotSpotFromItem(this.Item);
            }

            UIElement element = this.Container as UIElement;
            if (element != null)
            {
                if (element.DesiredSize.Width > 0 || element.DesiredSize.Height > 0)
                {
                    point = this.GetElementPoint(hs, cell);
                }
            }
            return point;
        }

        /// <summary>
        /// Without a hotspot, the point from logical coordinates is shifted by the alignment of the
        /// container, or of the first visual child when the container is a ContentPresenter. The
        /// ScaleTransform is read from the container before that switch, because that is where
        /// SetScaleTransformFromZoomLevel puts it.
        /// </summary>
        private Point GetElementPoint(HotSpot hotSpot, MapLayerCell cell)
        {
            Point point = new Point();
            var uiElement = this.Container as UIElement;
            if (uiElement != null)
            {
                if (hotSpot != null)
                {
                    point = this.GetHotSpotLocation(uiElement, hotSpot, cell);
                }
                else
                {
                    point = cell.GetPointFromLogical(this.LogicalCoordinates);
                    if (MapMathHelper.IsPositionValid(point))
                    {
                        var scaleTransform = uiElement.RenderTransform as ScaleTransform;
                        Point transformOrigin = new Point(0, 0);

                        var contentPresenter = uiElement as ContentPresenter;
                        if (contentPresenter != null)
                        {
                            if (VisualTreeHelper.GetChildrenCount(contentPresenter) > 0)
                            {
                                uiElement = VisualTreeHelper.GetChild(contentPresenter, 0) as UIElement;
                            }
                        }

                        FrameworkElement element = uiElement as FrameworkElement;

                        if (element != null)
                        {
                            double shiftX = 0;
                            // Size is taken from an explicit Width above zero, else ActualWidth,
                            // else DesiredSize; a NaN Width fails the test. With ActualWidth 30
                            // and Center, shiftX is 15, so X 100 becomes 85. Left shifts by the
                            // full width so the right edge sits on the point; Right and Stretch
                            // keep the point unchanged.
                            switch (element.HorizontalAlignment)
                            {
                                case HorizontalAlignment.Center:
                                    if (element.Width > 0)
                                    {
                                        shiftX = element.Width / 2;
                                    }
                                    else if (element.ActualWidth > 0)
                                    {
                                        shiftX = element.ActualWidth / 2;
                                    }
                                    else
                                    {
                                        shiftX = element.DesiredSize.Width / 2;
                                    }

                                    transformOrigin.X = 0.5;
                                    break;
                                case HorizontalAlignment.Left:
                                    if (element.Width > 0)
                                    {
                                        shiftX = element.Width;
                                    }
                                    else if (element.ActualWidth > 0)
                                    {
                                        shiftX = element.ActualWidth;
                                    }
                                    else
                                    {
                                        shiftX = element.DesiredSize.Width;
                                    }

                                    transformOrigin.X = 1;
                                    break;
                                default:
                                    break;
                            }
                            point.X -= shiftX;

                            double shiftY = 0;
                            // Same rules vertically: Center shifts by half the height with origin
                            // 0.5, Top by the full height so the bottom edge sits on the point,
                            // other alignments not at all.
                            switch (element.VerticalAlignment)
                            {
                                case VerticalAlignment.Center:
                                    if (element.Height > 0)
                                    {
                                        shiftY = element.Height / 2;
                                    }
                                    else if (element.ActualHeight > 0)
                                    {
                                        shiftY = element.ActualHeight / 2;
                                    }
                                    else
                                    {
                                        shiftY = element.DesiredSize.Height / 2;
                                    }

                                    transformOrigin.Y = 0.5;
                                    break;
                                case VerticalAlignment.Top:
                                    if (element.Height > 0)
                                    {
                                        shiftY = element.Height;
                                    }
                                    else if (element.ActualHeight > 0)
                                    {
                                        shiftY = element.ActualHeight;
                                    }
                                    else
                                    {
                                        shiftY = element.DesiredSize.Height;
                                    }

                                    transformOrigin.Y = 1;
                                    break;
                                default:
                                    break;
                            }
                            point.Y -= shiftY;
                        }
                        // The origin goes on the ContentPresenter when there is one, since it
                        // carries the transform, and only when the container already has a
                        // ScaleTransform.
                        FrameworkElement uiElementAsFrameworkElement = contentPresenter != null ? contentPresenter : element;
                        if (uiElementAsFrameworkElement != null && scaleTransform != null)
                        {
                            uiElementAsFrameworkElement.RenderTransformOrigin = transformOrigin;
                        }
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// The hotspot element is looked up by ElementName, first with FindName and then with
        /// GetChildByName; an empty name uses the container itself. If the lookup fails or the
        /// hotspot point is not valid, positioning falls back to alignment, and passing null as the
        /// hotspot there keeps it from coming back here.
        /// </summary>
        private Point GetHotSpotLocation(UIElement element, HotSpot hotSpot, MapLayerCell cell)
        {
            Point point = new Point(-10000, -10000);

            var frameworkElement = element as FrameworkElement;

            FrameworkElement hotSpotElement = frameworkElement;
            if (hotSpotElement != null && !string.IsNullOrEmpty(hotSpot.ElementName))
            {
                hotSpotElement = hotSpotElement.FindName(hotSpot.ElementName) as FrameworkElement;
                if (hotSpotElement == null)
                {
                    hotSpotElement = frameworkElement.GetChildByName(hotSpot.ElementName);
                }
            }

            if (frameworkElement != null && hotSpotElement != null)
            {
                point = this.GetHotSpotLocation(frameworkElement, hotSpot, hotSpotElement, cell);

                if (!MapMathHelper.IsPositionValid(point) && element != null)
                {
                    point = this.GetElementPoint(null, cell);
                }
            }
            else
            {
                point = this.GetElementPoint(null, cell);
            }
            return point;
        }

        /// <summary>
        /// Needs positive desired width and height on the hotspot element; the point from logical
        /// coordinates is moved back by the shift's Decrement, and a ScaleTransform on the element
        /// gets the shift's origin.
        /// </summary>
        private Point GetHotSpotLocation(FrameworkElement element, HotSpot hotSpot, FrameworkElement hotSpotElement, MapLayerCell cell)
        {
            Point point = new Point(-10000, -10000);
            if (element != null && hotSpotElement != null && hotSpotElement.DesiredSize.Width > 0 && hotSpotElement.DesiredSize.Height > 0)
            {
                point = cell.GetPointFromLogical(this.LogicalCoordinates);
                if (MapMathHelper.IsPositionValid(point))
                {
                    var shift = hotSpot.GetShift(element, hotSpotElement);
                    point = new Point(point.X - shift.Decrement.X, point.Y - shift.Decrement.Y);

                    var scaleTransform = element.RenderTransform as ScaleTransform;
                    if (scaleTransform != null)
                    {
                        element.RenderTransformOrigin = shift.TransformOrigin;
                    }
                }
            }
            return point;
        }

        /// <summary>
        /// Applies only when the item supplies a base zoom level. The scale is 2 to the power of
        /// map zoom minus base zoom, limited to MaxScale (2 by default) and then MinScale (0.125 by
        /// default), negatives raised to 0. With base 10: map zoom 9 gives 0.5, 12 gives 4 limited
        /// to 2, 5 gives 0.03125 raised to 0.125. Because the minimum is applied last, it wins when
        /// MinScale exceeds MaxScale.
        /// </summary>
        private void SetScaleTransformFromZoomLevel(MapLayerCell cell)
        {
            double zoomLevel = double.NaN;
            if (cell.Layer != null)
            {
                zoomLevel = cell.Layer.GetDoubleFromItem(this.Item, DataMember.ZoomLevel);
            }

            if (!double.IsNaN(zoomLevel))
            {
                var minScale = cell.Layer.GetDoubleFromItem(this.Item, DataMember.MinScale);
                var maxScale = cell.Layer.GetDoubleFromItem(this.Item, DataMember.MaxScale);
                minScale = double.IsNaN(minScale) ? 0.125 : System.Math.Max(0, minScale);
                maxScale = double.IsNaN(maxScale) ? 2 : System.Math.Max(0, maxScale);

                var scale = System.Math.Pow(2, cell.Layer.MapControl.ZoomLevel - zoomLevel);
                scale = System.Math.Min(scale, maxScale);
                scale = System.Math.Max(scale, minScale);

                var newTransform = new ScaleTransform();
                newTransform.ScaleX = scale;
                newTransform.ScaleY = scale;

                var contentPresenter = this.Container as FrameworkElement;
                if (contentPresenter != null)
                {
                    // The transform is centred, so scaling keeps the item around its middle.
                    contentPresenter.RenderTransformOrigin = new Point(0.5, 0.5);
                    contentPresenter.RenderTransform = newTransform;
                }
            }
        }
    }
}
