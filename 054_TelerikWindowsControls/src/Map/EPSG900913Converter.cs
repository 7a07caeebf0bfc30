using System.Windows;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// The <see cref="EPSG900913Converter" /> is an ICoordinateConverter that implements the second projection that is used by the Google, Bing, OpenStreetMap and similar providers.
    /// </summary>
    public class EPSG900913Converter : ICoordinateConverter
    {
        /// <summary>
        /// Converts from a local type to a location collection.
        /// Latitude and longitude are degrees, and easting and northing are metres.
        /// </summary>
        /// <param name="collection">The location collection.</param>
        /// <returns>The converted collection.</returns>
        public LocationCollection ConvertBack(LocationCollection collection)
        {
            LocationCollection collections = new LocationCollection();
            foreach (Location location in collection)
            {
                Location location1 = this.ToLocation(location);
                collections.Add(location1);
            }
            return collections;
        }

        /// <summary>
        /// Converts from a location collection to a local type.
        /// Latitude and longitude are degrees, and easting and northing are metres.
        /// </summary>
        /// <param name="collection">The location collection.</param>
        /// <returns>The converted collection.</returns>
        public LocationCollection ConvertTo(LocationCollection collection)
        {
            LocationCollection collections = new LocationCollection();
            foreach (Location location in collection)
            { 
               Location location1 = this.FromLocation(location);
               collections.Add(location1);
            }
            return collections;
        }

        /// <summary>
        /// Converts from a <see cref="Location"/> in WGS84 to a <see cref="Location"/> in local terms.
        /// Latitude and longitude are degrees, and easting and northing are metres.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>
        /// The converted Location.
        /// </returns>
        public Location FromLocation(Location location)
        {
            // An empty location stays empty instead of being projected.
            Location coordinate = Location.Empty;
            if (!location.IsEmpty)
            {
                coordinate = EPSG900913Projection.ConvertToMeters(location);
            }

            return coordinate;
        }

        /// <summary>
        /// Converts the location to a string.
        /// </summary>
        /// <param name="location">The location to convert.</param>
        /// <returns>
        /// Returns a string with the given location.
        /// </returns>
        public string ToString(Location location)
        {
            return location.ToString();
        }
        
        /// <summary>
        /// Converts from a <see cref="Location"/> in local terms to a <see cref="Location"/> in WGS84.
        /// </summary>
        /// <param name="coordinates">The coordinates to be converted.</param>
        /// <returns>
        /// The converted point.
        /// </returns>
        public Location ToLocation(object coordinates)
        {
            // Anything but a Location gives an empty result.
            Location point = Location.Empty;
            if (coordinates is Location)
            {
                Location dlocation = (Location)coordinates;
                point = EPSG900913Projection.ConvertToDegrees(dlocation);
            }

            return point;
        }
    }
}
