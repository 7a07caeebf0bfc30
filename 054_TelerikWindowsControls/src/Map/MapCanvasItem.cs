/*
 * Tracks one map layer element so the map canvas can position, show or hide, and scale it for the
 * current zoom level. GetZoomLevelLocation is the entry point: it uses the item's zoom range to
 * decide visibility, applies the zoom-based scale, remembers the canvas, and computes a screen
 * point. The location and hotspot come from the ContentPresenter through InformationLayer, or from
 * MapLayer attached properties on a plain element. If the element is not measured yet, the result
 * is the UnknownPosition sentinel, and a LayoutUpdated handler retries later and reports the
 * result through MapCanvas.SetItemPosition. A ContentPresenter wrapping a MapShape also gets the
 * shape and an optional caption placed into its template Canvas.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// One instance wraps one layer item and holds the canvas and shape state used by the
    /// positioning methods below.
    /// </summary>
    internal class MapCanvasItem
    {
        /// <summary>
        /// Sentinel coordinate for "no position yet"; callers test X and Y against it, and the
        /// layout handler treats a point with both equal to it as a reason to retry.
        /// </summary>
        internal const int UnknownPosition = -10000;

        /// <summary>
        /// Canvas recorded by the last visible GetZoomLevelLocation call; until it is set,
        /// ItemLayoutUpdated does nothing.
        /// </summary>
        private MapCanvas container;
        private UIElement layerItem;

        /// <summary>
        /// Presenter for the MapShape caption, created in GetShapeCanvas only when the shape has a
        /// CaptionTemplate.
        /// </summary>
        internal ContentPresenter Caption { get; set; }

        /// <summary>
        /// Setting the item moves the LayoutUpdated subscription from the old element to the new
        /// one, then tries to attach a MapShape.
        /// </summary>
        internal UIElement Item
        {
            get { return layerItem; }
            set
            {
                // Unhooks the previous element first so a replaced item no longer triggers
                // repositioning of this wrapper.
                FrameworkElement feItem = layerItem as FrameworkElement;
                if (feItem != null)
                {
                    feItem.LayoutUpdated -= this.ItemLayoutUpdated;
                }
                layerItem = value;
                feItem = layerItem as FrameworkElement;
                if (feItem != null)
                {
                    // Removing before adding keeps a single subscription even if this element was
                    // already hooked.
                    feItem.LayoutUpdated -= this.ItemLayoutUpdated;
                    feItem.LayoutUpdated += this.ItemLayoutUpdated;
                }
                // The presenter's template may not be applied yet, so this can leave ShapeCanvas
                // null; GetZoomLevelLocation retries it.
                this.GetShapeCanvas();
            }
        }

        internal Canvas ShapeCanvas { get; set; }
        internal MapShape MapShape { get; set; }

        /// <summary>
        /// Returns the screen point for the current zoom, or UnknownPosition when the item is
        /// hidden or cannot be placed yet.
        /// </summary>
        public Point GetZoomLevelLocation(MapCanvas mapCanvas)
        {
            Point location = new Point(UnknownPosition, UnknownPosition);
            // Lazy retry, because the ContentPresenter usually has no visual child when Item is
            // first set.
            if (this.ShapeCanvas == null)
            {
                this.GetShapeCanvas();
            }

            Visibility visibility = Visibility.Collapsed;
            ZoomRange itemZoomRange = ZoomRange.Empty;
            FrameworkElement feItem = this.Item as FrameworkElement;
            ContentPresenter cpItem = this.Item as ContentPresenter;
            // A ContentPresenter is checked first because it is also a FrameworkElement; its data
            // comes through InformationLayer instead of attached properties.
            if (cpItem != null)
            {
                itemZoomRange = InformationLayer.GetZoomRangeFromContentPresenter(cpItem);
            }
            else if (feItem != null)
            {
                itemZoomRange = MapLayer.GetZoomRange(feItem);
            }

            // A non-empty range drives visibility; for example, a range of 3 to 10 at zoom 12
            // collapses the item.
            if (!itemZoomRange.IsEmpty)
            {
                if (itemZoomRange.InRange(mapCanvas.MapControl.ZoomLevel))
                {
                    visibility = Visibility.Visible;
                }
                else
                {
                    visibility = Visibility.Collapsed;
                }

                feItem.Visibility = visibility;
            }
            else
            {
                // With no zoom range, visibility set elsewhere is left as it is.
                visibility = feItem.Visibility;
            }

            // Hidden items skip scaling and positioning and return the sentinel.
            if (visibility == Visibility.Visible)
            {
                this.SetScaleTransformFromZoomLevel(mapCanvas);
                // Must be set before CalculateItemPosition, which reads container rather than the
                // parameter.
                this.container = mapCanvas;

                location = this.CalculateItemPosition();
            }
            return location;
        }

        /// <summary>
        /// Re-arms the layout handler so the next layout pass recomputes the position;
        /// remove-then-add avoids stacking handlers.
        /// </summary>
        public void InvalidatePosition()
        {
            FrameworkElement feItem = this.Item as FrameworkElement;
            if (feItem != null)
            {
                feItem.LayoutUpdated -= this.ItemLayoutUpdated;
                feItem.LayoutUpdated += this.ItemLayoutUpdated;
            }
        }

        /// <summary>
        /// Undoes GetShapeCanvas: empties the template canvas, drops the caption, and clears the
        /// shape's references to the canvas and control.
        /// </summary>
        public void ReleaseMapShape()
        {
            if (this.MapShape != null && this.ShapeCanvas != null)
            {
                this.ShapeCanvas.Children.Clear();
                this.Caption = null;
                this.MapShape.MapCanvas = null;
                this.MapShape.MapControl = null;
                this.MapShape = null;
            }

            // Also stops layout-driven updates, so a released item no longer calls
            // SetItemPosition.
            FrameworkElement feItem = this.Item as FrameworkElement;
            if (feItem != null)
            {
                feItem.LayoutUpdated -= this.ItemLayoutUpdated;
            }
        }

        /// <summary>
        /// Converts a geographic location to a canvas point for the element's top-left corner. A
        /// hotspot is used if there is one; otherwise the element's alignment sets the offset and,
        /// when a ScaleTransform is applied, the transform origin.
        /// </summary>
        internal Point GetElementPoint(FrameworkElement element, HotSpot hotSpot, Location latLon, MapCanvas mapCanvas)
        {
            Point point = new Point();

            if (element != null)
            {
                if (hotSpot != null)
                {
                    point = this.GetHotSpotLocation(latLon, element, hotSpot, mapCanvas);
                }
                else
                {
                    point = GetPoint(latLon, mapCanvas);

                    // Alignment offsets are applied only to a real point, so the sentinel is
                    // passed through unchanged.
                    if (point.X != UnknownPosition && point.Y != UnknownPosition)
                    {
                        // Read from the outer element before it may be replaced by its first
                        // visual child below.
                        ScaleTransform transform = element.RenderTransform as ScaleTransform;
                        Point renderTransformOrigin = new Point(0, 0);
                        ContentPresenter uiElement = element as ContentPresenter;

                        // For a ContentPresenter, the templated child's alignment and size decide
                        // the offset.
                        if (uiElement != null && VisualTreeHelper.GetChildrenCount(uiElement) > 0)
                        {
                            element = VisualTreeHelper.GetChild(uiElement, 0) as FrameworkElement;
                        }

                        double increment = 0.0;

                        // RenderTransformOrigin
                        switch (element.HorizontalAlignment)
                        {
                            // Center puts the element's middle on the point; for example, width 40
                            // moves X left by 20, and scaling happens around the middle.
                            case HorizontalAlignment.Center:
                                // An explicit Width wins; an unset (NaN) Width fails the > 0 test,
                                // so ActualWidth and then DesiredSize are used.
                                if (element.Width > 0)
                                {
                                    increment = element.Width / 2;
                                }
                                else if (element.ActualWidth > 0)
                                {
                                    increment = element.ActualWidth / 2;
                                }
                                else
                                {
                                    increment = element.DesiredSize.Width / 2;
                                }
                                renderTransformOrigin.X = 0.5;
                                break;
                            // Left alignment puts the element wholly to the left of the point,
                            // with its right edge on it, and scales from that edge (origin X 1).
                            case HorizontalAlignment.Left:
                                if (element.Width > 0)
                                {
                                    increment = element.Width;
                                }
                                else if (element.ActualWidth > 0)
                                {
                                    increment = element.ActualWidth;
                                }
                                else
                                {
                                    increment = element.DesiredSize.Width;
                                }
                                renderTransformOrigin.X = 1;
                                break;
                        }

                        // Other alignments leave the increment at 0, so the left edge sits on the
                        // point and the origin X stays 0.
                        point.X -= increment;

                        increment = 0.0;
                        // Same rules vertically: Center puts the middle on the point, and Top puts
                        // the bottom edge on it (origin Y 1).
                        switch (element.VerticalAlignment)
                        {
                            case VerticalAlignment.Center:
                                if (element.Height > 0)
                                {
                                    increment = element.Height / 2;
                                }
                                else if (element.ActualHeight > 0)
                                {
                                    increment = element.ActualHeight / 2;
                                }
                                else
                                {
                                    increment = element.DesiredSize.Height / 2;
                                }
                                renderTransformOrigin.Y = 0.5;
                                break;
                            case VerticalAlignment.Top:
                                if (element.Height > 0)
                                {
                                    increment = element.Height;
                                }
                                else if (element.ActualHeight > 0)
                                {
                                    increment = element.ActualHeight;
                                }
                                else
                                {
                                    increment = element.DesiredSize.Height;
                                }
                                renderTransformOrigin.Y = 1;
                                break;
                        }

                        point.Y -= increment;

                        // The origin goes on the outer presenter when there is one, since that is
                        // where SetScaleTransformFromZoomLevel places the transform.
                        var renderTransformTarget = uiElement as UIElement ?? element;
                        // The origin matters only when a ScaleTransform is present.
                        if (transform != null)
                        {
                            renderTransformTarget.RenderTransformOrigin = renderTransformOrigin;
                        }
                    }
                }
            }

            return point;
        }

        /// <summary>
        /// Without a canvas no projection is possible, so the sentinel is returned.
        /// </summary>
        private static Point GetPoint(Location location, MapCanvas mapCanvas)
        {
            if (mapCanvas != null)
            {
                return mapCanvas.GetPoint(location);
            }
            return new Point(UnknownPosition, UnknownPosition);
        }

        /// <summary>
        /// Places the element so that the hotspot's shift lands on the location; the sentinel is
        /// returned until the hotspot element has a positive measured size.
        /// </summary>
        private static Point GetHotSpotLocation(Location baseLocation, FrameworkElement element, HotSpot hotSpot, FrameworkElement hotSpotElement, MapCanvas mapCanvas)
        {
            Point elementLocation = new Point(UnknownPosition, UnknownPosition);
            if (element != null && hotSpotElement != null)
            {
                if (hotSpotElement.DesiredSize.Width > 0 && hotSpotElement.DesiredSize.Height > 0)
                {
                    elementLocation = GetPoint(baseLocation, mapCanvas);
                    if (elementLocation.X != UnknownPosition && elementLocation.Y != UnknownPosition)
                    {
                        // The hotspot computes both the offset from the element's corner and a
                        // matching transform origin, so scaling keeps the hotspot fixed.
                        HotspotShift shift = hotSpot.GetShift(element, hotSpotElement);
                        elementLocation = new Point(elementLocation.X - shift.Decrement.X, elementLocation.Y - shift.Decrement.Y);

                        ScaleTransform transform = element.RenderTransform as ScaleTransform;
                        if (transform != null)
                        {
                            element.RenderTransformOrigin = shift.TransformOrigin;
                        }
                    }
                }
            }
            return elementLocation;
        }

        /// <summary>
        /// Reads the location and hotspot from the item and projects them with the remembered
        /// container.
        /// </summary>
        private Point CalculateItemPosition()
        {
            FrameworkElement feItem = this.Item as FrameworkElement;
            Point position = new Point(UnknownPosition, UnknownPosition);
            Location location = Location.Empty;
            HotSpot hotSpot = null;
            ContentPresenter cpItem = this.Item as ContentPresenter;
            if (cpItem != null)
            {
                location = InformationLayer.GetLocationFromContentPresenter(cpItem);
                hotSpot = InformationLayer.GetHotspotFromContentPresenter(cpItem);
            }
            else if (feItem != null)
            {
                location = MapLayer.GetLocation(feItem);
                hotSpot = MapLayer.GetHotSpot(feItem);
            }

            if (feItem != null)
            {
                // Unmeasured elements yield the sentinel; an item with a MapShape is positioned
                // even with zero desired size.
                if ((feItem.DesiredSize.Width > 0 && feItem.DesiredSize.Height > 0) || this.MapShape != null)
                {
                    position = this.GetElementPoint(feItem, hotSpot, location, this.container);
                }
            }

            return position;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes, computes the position, and re-subscribes only if the
        /// result is still unknown, so it keeps retrying until layout gives the element a size.
        /// </summary>
        private void ItemLayoutUpdated(object sender, EventArgs e)
        {
            if (this.container != null)
            {
                FrameworkElement feItem = this.Item as FrameworkElement;
                if (feItem != null)
                {
                    feItem.LayoutUpdated -= this.ItemLayoutUpdated;
                }

                Point newItemPosition = this.CalculateItemPosition();

                if (newItemPosition.X == UnknownPosition && newItemPosition.Y == UnknownPosition)
                {
                    if (feItem != null)
                    {
                        feItem.LayoutUpdated += this.ItemLayoutUpdated;
                    }
                }
                // Runs even for the sentinel, so the canvas always gets the latest result.
                this.container.SetItemPosition(this, newItemPosition);
            }
        }

        /// <summary>
        /// Resolves the hotspot's target element by name. It then falls back to alignment-based
        /// placement, with a null hotspot, when no such element is found or it is not measured yet.
        /// </summary>
        private Point GetHotSpotLocation(Location baseLocation, FrameworkElement element, HotSpot hotSpot, MapCanvas mapCanvas)
        {
            Point location = GetPoint(baseLocation, mapCanvas);
            FrameworkElement hotSpotElement = element;
            // An empty ElementName means the hotspot refers to the element itself.
            if (!string.IsNullOrEmpty(hotSpot.ElementName))
            {
                hotSpotElement = element.FindName(hotSpot.ElementName) as FrameworkElement;
                if (hotSpotElement == null)
                {
                    hotSpotElement = element.GetChildByName(hotSpot.ElementName);
                }
            }

            if (hotSpotElement != null)
            {
                location = GetHotSpotLocation(baseLocation, element, hotSpot, hotSpotElement, mapCanvas);
                // The static overload returns the sentinel for an unmeasured hotspot element, so
                // alignment-based placement is tried instead.
                if (location.X == UnknownPosition && location.Y == UnknownPosition && element != null)
                {
                    location = this.GetElementPoint(element, null, baseLocation, mapCanvas);
                }
            }
            else
            {
                location = this.GetElementPoint(element, null, baseLocation, mapCanvas);
            }
            return location;
        }

        /// <summary>
        /// Shows a MapShape inside the presenter's template Canvas; nothing happens until the
        /// presenter has a visual child.
        /// </summary>
        private void GetShapeCanvas()
        {
            ContentPresenter cpItem = this.layerItem as ContentPresenter;
            if (cpItem != null)
            {
                // Overwritten on every call, so content that is not a MapShape clears MapShape.
                this.MapShape = cpItem.Content as MapShape;
                if (this.MapShape != null && VisualTreeHelper.GetChildrenCount(cpItem) > 0)
                {
                    this.ShapeCanvas = VisualTreeHelper.GetChild(cpItem, 0) as Canvas;
                    if (this.ShapeCanvas != null)
                    {
                        // The canvas is cleared first so repeated calls do not add the shape
                        // twice.
                        this.ShapeCanvas.Children.Clear();
                        this.ShapeCanvas.Children.Add(this.MapShape.Shape);
                        Canvas.SetLeft(this.MapShape.Shape, 0);
                        Canvas.SetTop(this.MapShape.Shape, 0);
                        if (this.MapShape.CaptionTemplate != null)
                        {
                            this.Caption = new ContentPresenter() { Content = this.MapShape.ExtendedData, ContentTemplate = this.MapShape.CaptionTemplate };
                            this.ShapeCanvas.Children.Add(this.Caption);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Scales the item by powers of two relative to its base zoom level and clamps the result;
        /// a NaN base zoom level leaves the transform alone.
        /// </summary>
        private void SetScaleTransformFromZoomLevel(MapCanvas mapCanvas)
        {
            double baseZoomLevel = double.NaN;
            FrameworkElement feItem = this.Item as FrameworkElement;
            ContentPresenter cpItem = this.Item as ContentPresenter;
            if (cpItem != null)
            {
                baseZoomLevel = InformationLayer.GetDoubleFromContentPresenter(cpItem, DataMember.ZoomLevel);
            }
            else if (feItem != null)
            {
                baseZoomLevel = MapLayer.GetBaseZoomLevel(feItem);
            }

            if (!double.IsNaN(baseZoomLevel))
            {
                double minScale = double.NaN;
                double maxScale = double.NaN;

                if (cpItem != null)
                {
                    minScale = InformationLayer.GetDoubleFromContentPresenter(cpItem, DataMember.MinScale);
                    maxScale = InformationLayer.GetDoubleFromContentPresenter(cpItem, DataMember.MaxScale);
                }
                else if (feItem != null)
                {
                    minScale = MapLayer.GetMinScale(feItem);
                    maxScale = MapLayer.GetMaxScale(feItem);
                }

                // Missing bounds default to 1/8 and 2; negative bounds become 0.
                minScale = double.IsNaN(minScale) ? 1.0 / 8 : Math.Max(0, minScale);
                maxScale = double.IsNaN(maxScale) ? 2 : Math.Max(0, maxScale);

                // Example: zoom 5 with base 3 gives 2^2 = 4, clamped to the default max of 2; zoom
                // 1 with base 5 gives 1/16, raised to 1/8.
                double newScale = Math.Pow(2, mapCanvas.MapControl.ZoomLevel - baseZoomLevel);

                newScale = Math.Min(newScale, maxScale);
                newScale = Math.Max(newScale, minScale);

                ScaleTransform st = new ScaleTransform();
                st.ScaleX = newScale;
                st.ScaleY = newScale;

                // Centered scaling by default; GetElementPoint may replace this origin to match
                // the alignment or hotspot.
                feItem.RenderTransformOrigin = new Point(0.5, 0.5);
                feItem.RenderTransform = st;
            }
        }
    }
}
