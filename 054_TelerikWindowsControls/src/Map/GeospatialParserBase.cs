/*
 * Base for the geometry parsers used by GeospatialDataParser. A subclass implements Parse, which
 * appends the shapes for one geometry value to a collection and returns an exception or null. It
 * builds those shapes with the helpers here, which pass coordinates through the optional converter
 * and reuse ShapeReaderHelper for points and multi-ring polygons.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    internal abstract class GeospatialParserBase
    {
        private ICoordinateConverter coordinateConverter;
        private DataTemplate pointTemplate;

        internal GeospatialParserBase(ICoordinateConverter converter, DataTemplate pointDataTemplate)
        {
            this.coordinateConverter = converter;
            this.pointTemplate = pointDataTemplate;
        }

        internal abstract Exception Parse(Collection<FrameworkElement> collection, object wktString);

        protected static FrameworkElement CreatePolyline(LocationCollection locations)
        {
            MapPolyline polyline = new MapPolyline() { Points = locations };
            return polyline;
        }

        /// <summary>
        /// One ring gives a MapPolygon, and two or more give a MapPath; building the MapPath
        /// removes the first ring from the passed collection. An empty collection makes
        /// collection[0] throw.
        /// </summary>
        protected static FrameworkElement CreatePolygon(Collection<LocationCollection> collection)
        {
            if (collection.Count < 2)
            {
                MapPolygon mapPolygon = new MapPolygon { Points = collection[0] };
                return mapPolygon;
            }

            var mapPath = ShapeReaderHelper.CreateMapPath(collection);
            return mapPath;
        }

        protected FrameworkElement CreatePoint(Location location)
        {
            FrameworkElement shape = ShapeReaderHelper.CreatePoint(location, this.pointTemplate);

            return shape;
        }

        /// <summary>
        /// Without a converter, the latitude and longitude are used as given.
        /// </summary>
        protected Location CreateLocation(double latitude, double longitude)
        {
            Location location = new Location(latitude, longitude);

            if (this.coordinateConverter != null)
            {
                location = coordinateConverter.ToLocation(location);
            }

            return location;
        }
    }
}
