/*
 * Converts between text and lists of Location values, and projects those values to screen points.
 * Parse normalises the text with PrepareCoordinates, splits it into numbers and pairs them into
 * locations. ToString writes the items back as space-separated text. The two ToPointCollection
 * overloads map each item through a RadMap or a MapCanvas. As an ObservableCollection, it raises
 * change notifications when items are added or removed.
 */
namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Windows;
    using System.Windows.Media;

    [TypeConverter(typeof(LocationCollectionConverter))]
    public class LocationCollection : System.Collections.ObjectModel.ObservableCollection<Location>
    {
        public static LocationCollection Parse(string source)
        {
            return Parse(source, false);
        }

        /// <summary>
        /// Null or empty input throws ArgumentNullException outside the try. Every other failure,
        /// such as an odd value count or an unparsable number, is rethrown as FormatException with
        /// the cause as its inner exception. When reversed is true, each pair's second value
        /// becomes the first constructor argument.
        /// </summary>
        public static LocationCollection Parse(string source, bool reversed)
        {
            if (string.IsNullOrEmpty(source))
            {
                throw new ArgumentNullException("source");
            }

            try
            {
                LocationCollection locations = new LocationCollection();

                // Splitting on both separators gives a flat list of numbers, e.g. "10,20 30,40"
                // gives 10, 20, 30, 40.
                var coordinateValues = PrepareCoordinates(source).Split(new char[] { ',', ' ' });

                // Values must pair up, so "1 2 3" is rejected.
                if (coordinateValues.Length % 2 != 0)
                {
                    throw new FormatException("Input string was not in a correct format.");
                }

                var points = new List<double>();

                for (int i = 0; i < coordinateValues.Length; i++)
                {
                    // The invariant culture keeps a dot as the decimal separator whatever the
                    // current culture is.
                    points.Add(double.Parse(coordinateValues[i], CultureInfo.InvariantCulture));

                    if (points.Count == 2)
                    {
                        if (reversed)
                        {
                            locations.Add(new Location(points[1], points[0]));
                        }
                        else
                        {
                            locations.Add(new Location(points[0], points[1]));
                        }

                        points.Clear();
                    }
                }

                return locations;
            }
            catch (Exception e)
            {
                throw new FormatException("Input string was not in a correct format.", e);
            }
        }

        public PointCollection ToPointCollection(Telerik.Windows.Controls.RadMap mapControl)
        {
            // The result is null, not empty, when the map is null or the collection has no items.
            PointCollection result = null;
            if (mapControl != null && this.Count > 0)
            {
                result = new PointCollection();

                foreach (var location in this)
                {
                    var point = location.GetPoint(mapControl);
                    result.Add(point);
                }
            }

            return result;
        }

        public string ToString(System.IFormatProvider provider)
        {
            return this.ToString(provider, false);
        }

        /// <summary>
        /// A space follows each item and Trim drops the last one, so an empty collection yields an
        /// empty string.
        /// </summary>
        public string ToString(System.IFormatProvider provider, bool useKmlFormat)
        {
            var sb = new StringBuilder();

            foreach (var location in this)
            {
                if (useKmlFormat)
                {
                    sb.Append(location.ToKmlString(provider));
                }
                else
                {
                    sb.Append(location.ToString(provider));
                }

                sb.Append(" ");
            }

            return sb.ToString().Trim();
        }

        /// <summary>
        /// Returns offsets from baseLocation's point. The result is an empty collection, not null,
        /// when the canvas is null or there are no items.
        /// </summary>
        internal PointCollection ToPointCollection(MapCanvas mapCanvas, Location baseLocation)
        {
            PointCollection result = new PointCollection();

            if (mapCanvas != null && this.Count > 0)
            {
                result = new PointCollection();

                Point basePoint = mapCanvas.GetPoint(baseLocation);
                Point lastRoundedPoint = basePoint;

                bool firstPoint = true;

                foreach (var location in this)
                {
                    var point = mapCanvas.GetPoint(location);
                    point = new Point(point.X - basePoint.X, point.Y - basePoint.Y);

                    if (firstPoint)
                    {
                        firstPoint = false;

                        lastRoundedPoint = new Point(Math.Round(point.X), Math.Round(point.Y));
                        result.Add(point);
                    }
                    else
                    {
                        // A point is kept only when its rounded coordinates differ from those of
                        // the last kept point. For offsets (0.2,0.3), (0.4,0.1) and (0.6,0), the
                        // first and third are kept, because the second also rounds to (0,0). Kept
                        // points are stored unrounded.
                        if (Math.Round(point.X) != lastRoundedPoint.X || Math.Round(point.Y) != lastRoundedPoint.Y)
                        {
                            lastRoundedPoint = new Point(Math.Round(point.X), Math.Round(point.Y));
                            result.Add(point);
                        }
                    }
                }
            }

            return result;
        }

        private static string PrepareCoordinates(string coordinates)
        {
            // Removes tabs, spaces and similar separators (but not line feeds) around commas, so
            // "1 , 2" becomes "1,2".
            var newCommasRegex = new Regex(@"[\f\r\t\v\x85\p{Z}]*,[\f\r\t\v\x85\p{Z}]*");
            coordinates = newCommasRegex.Replace(coordinates, ",");

            var multipleSpaceRegex = new Regex(@"\s+");
            coordinates = multipleSpaceRegex.Replace(coordinates, " ");

            // A triple followed by whitespace or the end loses its third value, so "10,20,0
            // 30,40,0" becomes "10,20 30,40".
            var altRegex = new Regex(@"([^,\s]+,[^,\s]+),[^,\s$]*(\s|$)");
            coordinates = altRegex.Replace(coordinates, "$1$2");

            return coordinates.Trim();
        }
    }
}
