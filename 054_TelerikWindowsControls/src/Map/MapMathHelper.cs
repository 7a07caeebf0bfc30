namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// This class helps with getting data from public structures.
    /// </summary>
    public static class MapMathHelper
    {
        /// <summary>
        /// Represents unknown position.
        /// </summary>
        internal const int UnknownPosition = -10000;

        /// <summary>
        /// Gets pixel corresponding to the logical point.
        /// </summary>
        /// <param name="screenParameters">Parameters for conversion.</param>
        /// <param name="logicalPoint">Logical point to convert.</param>
        /// <returns>Pixel corresponding to the logical point.</returns>
        public static Point LogicalToPixel(LogicalToScreenParameters screenParameters, Point logicalPoint)
        {
            // Logical units are a fraction of the whole map width; origin is the top-left logical
            // point of the area being drawn.
            var canvasShapeSize = screenParameters.LogicalWidth;       
        
            // Zero logical width would make the scale infinite, so the origin is returned instead.
            if (canvasShapeSize == 0)
            {
                return new Point(0, 0);
            }

            // For example, origin (0.5, 0.25) with width 0.25 gives a canvas offset of (-2, -1).
            var canvasShapeLocation = new Point(-screenParameters.LogicalOrigin.X / canvasShapeSize, -screenParameters.LogicalOrigin.Y / canvasShapeSize);

            var logicalToCanvasScale = 1 / canvasShapeSize;
            var canvasPoint = new Point(canvasShapeLocation.X + logicalToCanvasScale * logicalPoint.X, canvasShapeLocation.Y + (logicalToCanvasScale * logicalPoint.Y));

            // Both axes use PixelWidth, so a logical unit maps to the same number of pixels
            // horizontally and vertically.
            var pixelPoint = new Point(canvasPoint.X * screenParameters.PixelWidth, canvasPoint.Y * screenParameters.PixelWidth);
            return pixelPoint;
        }

        /// <summary>
        /// Gets pixel corresponding to the logical point.
        /// </summary>
        /// <param name="screenParameters">Parameters for conversion.</param>
        /// <param name="logicalPoint">Logical point to convert.</param>
        /// <param name="basePoint">Move the resulting point X and Y with this point.</param>
        /// <returns>Pixel corresponding to the logical point.</returns>
        public static Point LogicalToPixel(LogicalToScreenParameters screenParameters, Point logicalPoint, Point basePoint)
        {
            // For example, a pixel result of (300, 200) with base point (256, 0) gives (44, 200).
            Point result = LogicalToPixel(screenParameters, logicalPoint);

            result.X -= basePoint.X;
            result.Y -= basePoint.Y;

            return result;
        }

        /// <summary>
        /// Gets the size on the geographic map, given size in pixels.
        /// </summary>
        /// <param name="provider">Provider to compute.</param>
        /// <param name="zoomLevel">The zoom level where we should calculate.</param>
        /// <param name="basePoint">Model's ActualBoundingRect.Location.</param>
        /// <param name="pixelSize">Model's ActualBoundingRect.Size.</param>
        /// <returns>Size on the geographic map.</returns>
        public static Size GetGeoSizeAtZoomLevel(MapProviderBase provider, int zoomLevel, Location basePoint, Size pixelSize)
        {
            var size = Size.Empty;
            // A null provider, or a width or height that is zero or less, returns Size.Empty.
            if (provider != null && pixelSize.Width > 0 && pixelSize.Height > 0)
            {
                basePoint = provider.GetValidatedGeoPoint(basePoint);
                var logicalLocation = provider.SpatialReference.GeographicToLogical(basePoint);

                // Whole map width in pixels at this zoom level; for example, a 256-pixel tile at
                // zoom 3 gives 2048, so 512 pixels is 0.25 logical units.
                var logicalWidth = provider.TileSize.Width * Math.Pow(2, zoomLevel);
                var logicalSize = new Point(logicalLocation.X + (pixelSize.Width / logicalWidth), logicalLocation.Y + (pixelSize.Height / logicalWidth));

                var geographicSize = provider.SpatialReference.LogicalToGeographic(logicalSize);
                geographicSize = provider.GetValidatedGeoPoint(geographicSize);
                // Latitude falls as logical Y grows, so the base latitude minus the lower latitude
                // gives a positive height.
                size = new Size(geographicSize.Longitude - basePoint.Longitude, basePoint.Latitude - geographicSize.Latitude);
            }

            return size;
        }

        /// <summary>
        /// Gets the size on the logical map, given size in pixels.
        /// </summary>
        /// <param name="provider">Provider to compute.</param>
        /// <param name="pixelSize">Size in pixels.</param>
        /// <param name="zoomLevel">The zoom level where we should calculate.</param>
        /// <returns>Size on the geographic map.</returns>
        public static double PixelToLogicalSize(MapProviderBase provider, double pixelSize, int zoomLevel)
        {
            // Provider must not be null; there is no guard here.
            var logicalWidth = provider.TileSize.Width * Math.Pow(2, zoomLevel);
            return pixelSize / logicalWidth;
        }

        /// <summary>
        /// Gets the double parameter from the object.
        /// </summary>
        /// <param name="presenter">The objet whose members to look at.</param>
        /// <param name="dataMember">The data member whose value to retrieve.</param>
        /// <returns>The value of the specified double member, NaN if not found.</returns>
        internal static double GetDoubleFromContentPresenter(ContentPresenter presenter, DataMember dataMember)
        {
            double parameter = double.NaN;
            if (presenter != null)
            {
                parameter = GetDoubleFromDependencyObject(presenter, dataMember);
                
                // If the presenter has no value of its own, the first visual child of the
                // presenter is read instead.
                if (double.IsNaN(parameter) && VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var element = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                    if (element != null)
                    {
                        parameter = GetDoubleFromDependencyObject(element, dataMember);
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Members not handled in the switch return NaN.
        /// </summary>
        internal static double GetDoubleFromDependencyObject(DependencyObject objectItem, DataMember dataMember)
        {
            double parameter = double.NaN;
            switch (dataMember)
            {
                case DataMember.MaxScale:
                    {
                        parameter = MapLayer.GetMaxScale(objectItem);
                        break;
                    }

                case DataMember.MinScale:
                    {
                        parameter = MapLayer.GetMinScale(objectItem);
                        break;
                    }

                case DataMember.ZoomLevel:
                    {
                        parameter = MapLayer.GetBaseZoomLevel(objectItem);
                        break;
                    }
            }

            return parameter;
        }

        /// <summary>
        /// Gets the elements at a specified position.
        /// </summary>
        /// <typeparam name="T">The element's type.</typeparam>
        /// <param name="subtree">The subtree to search into.</param>
        /// <param name="position">The element to search for.</param>
        /// <returns>A collection of elements at the specified location.</returns>
        internal static IEnumerable<T> GetElementsInHostCoordinates<T>(UIElement subtree, Point position)
            where T : UIElement
        {
            if (subtree == null)
            {
                return Enumerable.Empty<T>();
            }

            List<List<UIElement>> processingList = new List<List<UIElement>>();

            // For each hit, the chain from the hit element up to the root is recorded, and a hit
            // is dropped if any element in that chain is not Visible.
            VisualTreeHelper.HitTest(subtree, null, r =>
            {
                List<UIElement> tempList = new List<UIElement>();
                UIElement element = r.VisualHit as UIElement;
                bool useElement = true;

                while (element != null)
                {
                    if (element.Visibility == Visibility.Visible)
                    {
                        tempList.Add(element);
                    }
                    else
                    {
                        useElement = false;
                        break;
                    }

                    element = VisualTreeHelper.GetParent(element) as UIElement;
                }

                if (useElement)
                {
                    processingList.Add(tempList);
                }

                return HitTestResultBehavior.Continue;
            }, new PointHitTestParameters(position));

            List<UIElement> result = new List<UIElement>();

            for (int i = 0; i < processingList.Count; i++)
            {
                var currentList = processingList[i];

                for (int j = 0; j < currentList.Count; j++)
                {
                    bool continueSearch = false;

                    // An element is emitted only from the last chain that contains it, and the
                    // walk up the current chain stops there, so shared ancestors are returned once
                    // and later in the list.
                    for (int k = i + 1; k < processingList.Count; k++)
                    {
                        if (processingList[k].Contains(currentList[j]))
                        {
                            continueSearch = true;
                            break;
                        }
                    }

                    if (continueSearch)
                    {
                        break;
                    }

                    result.Add(currentList[j]);
                }
            }

            var castedResult = new List<T>(50);
            // Only elements of type T are returned, in the order they were collected.
            castedResult.AddRange(result.OfType<T>());

            return castedResult;
        }

        /// <summary>
        /// Gets the hotspot property from the object.
        /// </summary>
        /// <param name="presenter">The objet whose members to look at.</param>
        /// <returns>The value if found, otherwise null.</returns>
        internal static HotSpot GetHotspotFromContentPresenter(ContentPresenter presenter)
        {
            HotSpot result = null;
            if (presenter != null)
            {
                result = MapLayer.GetHotSpot(presenter);
                if (result == null && VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var element = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                    if (element != null)
                    {
                        result = MapLayer.GetHotSpot(element);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the location property from the object.
        /// </summary>
        /// <param name="presenter">The objet whose members to look at.</param>
        /// <returns>The value of the specified location member, Location.Empty if not found.</returns>
        internal static Location GetLocationFromContentPresenter(ContentPresenter presenter)
        {
            Location parameter = Location.Empty;
            if (presenter != null)
            {
                parameter = MapLayer.GetLocation(presenter);

                if (parameter.IsEmpty && VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var element = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                    if (element != null)
                    {
                        parameter = MapLayer.GetLocation(element);
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Gets the location of an item.
        /// </summary>
        /// <param name="item">The item whose location to extract.</param>
        /// <param name="propertyAccessor">The DataMemberInfo whose location to extract.</param>
        /// <returns>The extracted location.</returns>
        internal static Location GetLocationFromItem(object item, IMapPropertyAccessor propertyAccessor)
        {
            Location result = Location.Empty;

            // Order of checks matters: a Location value is used as is, then anything
            // LocationConverter accepts, then the data provider, then cluster data, then the
            // attached property, and the accessor only if the result is still empty.
            if (item is Location)
            {
                result = (Location)item;
            }
            else
            {
                LocationConverter converter = new LocationConverter();
                // The item must not be null, since GetType is called on it.
                if (converter.CanConvertFrom(null, item.GetType()))
                {
                    result = (Location)converter.ConvertFrom(item);
                }
                else
                {
                    ExtendedDataProvider dataProvider = item as ExtendedDataProvider;
                    if (dataProvider != null)
                    {
                        result = dataProvider.Location;
                    }
                    else
                    {
                        ClusterData data = item as ClusterData;
                        if (data != null)
                        {
                            result = data.Location;
                        }
                        else
                        {
                            DependencyObject dependencyItem = item as DependencyObject;

                            if (dependencyItem != null)
                            {
                                result = MapLayer.GetLocation(dependencyItem);
                            }

                            if (result.IsEmpty)
                            {
                                if (propertyAccessor != null)
                                {
                                    result = propertyAccessor.GetLocation(item);
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Gets the ZIndex property from the object.
        /// </summary>
        /// <param name="presenter">The objet whose members to look at.</param>
        /// <returns>Return the value of the specified ZIndex member, Integer.MinValue if not found.</returns>
        internal static int GetZIndexFromContentPresenter(ContentPresenter presenter)
        {
            int parameter = int.MinValue;
            if (presenter != null)
            {
                parameter = Panel.GetZIndex(presenter);

                // int.MinValue is the value treated as "not set"; a presenter whose own ZIndex is
                // exactly int.MinValue falls through to its child.
                if (parameter == int.MinValue && VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var element = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                    if (element != null)
                    {
                        parameter = Panel.GetZIndex(element);
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Gets the ZoomRange property from the object.
        /// </summary>
        /// <param name="presenter">The objet whose members to look at.</param>
        /// <returns>Return the value of the specified ZoomRange member, ZoomRange.Empty if not found.</returns>
        internal static ZoomRange GetZoomRangeFromContentPresenter(ContentPresenter presenter)
        {
            ZoomRange parameter = ZoomRange.Empty; 
            if (presenter != null)
            {
                parameter = MapLayer.GetZoomRange(presenter);
                if (parameter.IsEmpty && VisualTreeHelper.GetChildrenCount(presenter) > 0)
                {
                    var element = VisualTreeHelper.GetChild(presenter, 0) as FrameworkElement;
                    if (element != null)
                    {
                        parameter = MapLayer.GetZoomRange(element);
                    }
                }
            }

            return parameter;
        }

        /// <summary>
        /// Checks whether the point is valid.
        /// </summary>
        /// <param name="point">The point to check.</param>
        /// <returns>Returns whether the point is valid.</returns>
        internal static bool IsPositionValid(Point point)
        {
            // Rejects NaN and infinite coordinates and the UnknownPosition value -10000 on either
            // axis.
            return !double.IsNaN(point.X)
                && !double.IsInfinity(point.X)
                && point.X != UnknownPosition
                && !double.IsNaN(point.Y)
                && !double.IsInfinity(point.Y)
                && point.Y != UnknownPosition;
        }
    }
}
