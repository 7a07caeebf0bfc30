/*
 * Converts between latitude and longitude in degrees and grid eastings and northings in metres
 * with Transverse Mercator series on the Airy 1830 ellipsoid, and between those numbers and
 * lettered grid references. Grid positions travel in a Location with northing in Latitude and
 * easting in Longitude, or in a Point with easting as X and northing as Y. Forward conversion goes
 * through LocationToGridref; reverse conversion goes through ToLocation, which accepts a lettered
 * string, a Point or a Location and parses strings with GridrefLetToNum. ToString formats through
 * GridrefNumToLet at eight digits.
 */
using System;
using System.Text;
using System.Windows;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// The <see cref="OSGB36Converter" /> is an ICoordinateConverter that implements the Ordnance Survey National Grid coordinates projection.
    /// </summary>
    public class OSGB36Converter : ICoordinateConverter
    {
        /// <summary>
        /// Byte of 'A' in UTF-8; subtracting it turns a capital letter into an index from 0, and
        /// adding it turns an index back into a letter.
        /// </summary>
        private static readonly byte letterA = Encoding.UTF8.GetBytes("A")[0];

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
                // Each input location is read as a grid position, easting from Longitude and
                // northing from Latitude, and converted to degrees.
                Location location1 = this.ToLocation(new Point(location.Longitude, location.Latitude));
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
                // Results are stored with northing as Latitude and easting as Longitude, the
                // layout that ConvertBack and ToString read.
                Point coordinate = LocationToGridref(location);
                collections.Add(new Location(coordinate.Y, coordinate.X));
            }
            return collections;
        }

        /// <summary>
        /// Converts from a <see cref="Location"/> in WGS84 to a <see cref="Location"/> in local terms.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>
        /// The converted Location.
        /// </returns>
        public Location FromLocation(Location location)
        {
            Point coordinate = OSGB36Converter.LocationToGridref(location);
            return new Location(coordinate.Y, coordinate.X);
        }

        /// <summary>
        /// Converts the location to a string.
        /// </summary>
        /// <param name="location">The location.</param>
        /// <returns>
        /// Returns a string with the given location.
        /// </returns>
        public string ToString(Location location)
        {
            // Example: easting 412345 and northing 156785 give "SU12345678"; positions outside the
            // supported 100 km squares give an empty string.
            return OSGB36Converter.GridrefNumToLet(location.Longitude, location.Latitude, 8);
        }

        /// <summary>
        /// Converts from a <see cref="Point"/> in local terms to a <see cref="Location"/> in WGS84.
        /// </summary>
        /// <param name="coordinates">The string to be converted.</param>
        /// <returns>
        /// The converted point.
        /// </returns>
        public Location ToLocation(object coordinates)
        {
            // Any input that is not a string, Point or Location leaves grid null, and
            // Location.Empty is returned.
            Location point = Location.Empty;
            Point? grid = null;
            string stringValue = coordinates as string;

            if (stringValue != null)
            {
                grid = OSGB36Converter.GridrefLetToNum(stringValue);
            }
            else if (coordinates is Point)
            {
                grid = (Point)coordinates;
            }
            else if (coordinates is Location)
            {
                Location dlocation = (Location)coordinates;
                grid = new Point(dlocation.Longitude, dlocation.Latitude);
            }

            if (grid != null)
            {
                // lat0 and lon0 are the origin that latitude and longitude offsets are measured
                // from, E0 and N0 the easting and northing given to that origin, F0 a scale
                // applied to both ellipsoid axes, and e2 and n ellipsoid terms for the radii and
                // the meridian arc.
                double E = ((Point)grid).X;
                double N = ((Point)grid).Y;
                double F0 = 0.9996012717;
                double lat0 = OSGB36Converter.ToRadian(49);
                double lon0 = OSGB36Converter.ToRadian(-2);
                double N0 = -100000;
                double E0 = 400000;
                double e2 = 0.006670539761597372;
                double n = 0.0016732202503250534;
                double n2 = n * n;
                double n3 = n * n * n;
                double lat = lat0, M = 0;

                // Latitude is found by iteration: starting at lat0 with arc length M of zero, each
                // pass advances lat by the remaining northing divided by A times F0 and recomputes
                // the arc M from lat0 to lat, stopping once N minus N0 minus M falls below 0.00001
                // m.
                do
                {
                    lat = ((N - N0 - M) / (Airy1830.A * F0)) + lat;

                    double Ma = (1 + n + n2 + n3) * (lat - lat0);
                    double Mb = ((3 * n) + (3 * n * n) + (2 * n3)) * Math.Sin(lat - lat0) * Math.Cos(lat + lat0);
                    double Mc = (n2 + n3) * Math.Sin(2 * (lat - lat0)) * Math.Cos(2 * (lat + lat0));
                    double Md = n3 * Math.Sin(3 * (lat - lat0)) * Math.Cos(3 * (lat + lat0));
                    M = Airy1830.B * F0 * (Ma - Mb + Mc - Md);
                }
                while (N - N0 - M >= 0.00001);

                // nu and rho are the ellipsoid's radii of curvature at that latitude; VII to XIIA
                // are the coefficients of the series in powers of the easting offset dE.
                double cosLat = Math.Cos(lat);
                double sinLat = Math.Sin(lat);
                double nu = Airy1830.A * F0 / Math.Sqrt(1 - e2 * sinLat * sinLat);
                double rho = Airy1830.A * F0 * (1 - e2) / Math.Pow(1 - e2 * sinLat * sinLat, 1.5);
                double eta2 = (nu / rho) - 1;
                double tanLat = Math.Tan(lat);
                double tan2lat = tanLat * tanLat;
                double tan4lat = tan2lat * tan2lat;
                double tan6lat = tan4lat * tan2lat;
                double secLat = 1 / cosLat;
                double nu3 = nu * nu * nu;
                double nu5 = nu3 * nu * nu;
                double nu7 = nu5 * nu * nu;
                double VII = tanLat / (2 * rho * nu);
                double VIII = tanLat / (24 * rho * nu3) * (5 + (3 * tan2lat) + eta2 - (9 * tan2lat * eta2));
                double IX = tanLat / (720 * rho * nu5) * (61 + (90 * tan2lat) + (45 * tan4lat));
                double X = secLat / nu;
                double XI = secLat / (6 * nu3) * ((nu / rho) + (2 * tan2lat));
                double XII = secLat / (120 * nu5) * (5 + (28 * tan2lat) + (24 * tan4lat));
                double XIIA = secLat / (5040 * nu7) * (61 + (662 * tan2lat) + (1320 * tan4lat) + (720 * tan6lat));
                double dE = E - E0;
                double dE2 = dE * dE;
                double dE3 = dE2 * dE;
                double dE4 = dE2 * dE2;
                double dE5 = dE3 * dE2;
                double dE6 = dE4 * dE2;
                double dE7 = dE5 * dE2;
                // Even powers of dE correct the latitude found above and odd powers give the
                // longitude relative to lon0; both are then converted to degrees. With dE of 0 the
                // latitude stays as iterated and the longitude is exactly lon0.
                lat = lat - (VII * dE2) + (VIII * dE4) - (IX * dE6);
                double lon = lon0 + (X * dE) - (XI * dE3) + (XII * dE5) - (XIIA * dE7);

                point = new Location(ToDegrees(lat), ToDegrees(lon));
            }

            return point;
        }

        /// <summary>
        /// Parses a lettered reference such as "SU 1234 5678". Example: S and U become indices 17
        /// and 19 after the skip, so e = 0 + 4 = 4 and n = 19 - 15 - 3 = 1, a square at 400000 east
        /// and 100000 north; digits 1234 and 5678 are scaled by 10 to 412340 and 156780, and the
        /// eight-digit case adds 5 to reach 412345 and 156785.
        /// </summary>
        private static Point GridrefLetToNum(string gridref)
        {
            byte[] chars = Encoding.UTF8.GetBytes(gridref.ToUpperInvariant());

            double x = Convert.ToDouble(chars[0]) - Convert.ToDouble(letterA);
            double y = Convert.ToDouble(chars[1]) - Convert.ToDouble(letterA);

            if (x > 7)
            {
                x--;
            }

            if (y > 7)
            {
                y--;
            }

            double e = (((x - 2) % 5) * 5) + (y % 5);
            double n = 19 - (Math.Floor(x / 5) * 5) - Math.Floor(y / 5);

            // After the two letters, spaces are removed and the digits are split in half: the
            // first half is the easting within the 100 km square and the second the northing, each
            // scaled to metres. With an odd count the northing receives the extra digit.
            gridref = gridref.Substring(2).Replace(" ", string.Empty);

            e = (e * 100000) + (double.Parse(gridref.Substring(0, gridref.Length / 2)) * Math.Pow(10, 5 - (gridref.Length / 2)));
            n = (n * 100000) + (double.Parse(gridref.Substring(gridref.Length / 2)) * Math.Pow(10, 5 - (gridref.Length - (gridref.Length / 2))));

            // Moves the point to the middle of the cell the digits describe: six digits name a 100
            // m cell, so 50 is added, and eight digits a 10 m cell, so 5. Other lengths stay at
            // the cell's corner.
            switch (gridref.Length)
            {
                case 6:
                    e += 50;
                    n += 50;
                    break;
                case 8:
                    e += 5;
                    n += 5;
                    break;
            }

            return new Point(e, n);
        }

        /// <summary>
        /// Inverse of GridrefLetToNum. Example: 412345, 156785 with 8 digits gives 100 km indices 4
        /// and 1, l1 = 18 - 3 + 2 = 17 and l2 = 15 + 4 = 19, shifted past H to 18 and 20, which are
        /// S and U; the remainders 12345 and 56785 divided by 10 and floored give "SU12345678" with
        /// no spaces.
        /// </summary>
        private static string GridrefNumToLet(double eastings, double northings, double digits)
        {
            double e100km = Math.Floor(eastings / 100000);
            double n100km = Math.Floor(northings / 100000);

            // Squares outside 0 to 6 east and 0 to 12 north, in 100 km units, get no letter pair
            // and yield an empty string.
            if (e100km < 0 || e100km > 6 || n100km < 0 || n100km > 12)
            {
                return string.Empty;
            }

            double l1 = (19 - n100km) - ((19 - n100km) % 5) + Math.Floor((e100km + 10) / 5);
            double l2 = ((19 - n100km) * 5) % 25 + (e100km % 5);

            if (l1 > 7)
            {
                l1++;
            }

            if (l2 > 7)
            {
                l2++;
            }

            byte[] letterPair = { (byte)(Convert.ToByte(l1) + letterA), (byte)(Convert.ToByte(l2) + letterA) };

            string letter = Encoding.UTF8.GetString(letterPair, 0, letterPair.Length);

            // digits counts both halves together, so each half keeps digits/2 figures, truncated
            // rather than rounded and zero-padded by the D format.
            eastings = Math.Floor((eastings % 100000) / Math.Pow(10, 5 - (digits / 2)));
            northings = Math.Floor((northings % 100000) / Math.Pow(10, 5 - (digits / 2)));
            string format = "{0:D" + ((int)digits / 2).ToString() + "}";

            string gridRef = letter + string.Format(format, (int)eastings) + string.Format(format, (int)northings);
            return gridRef;
        }

        /// <summary>
        /// Forward projection: M is the meridian arc from lat0 to the latitude, nu and rho the
        /// radii of curvature, and the northing is a series in even powers of the longitude offset
        /// dLon while the easting uses odd powers. At lat0 and lon0 the arc and offset are zero,
        /// giving exactly easting E0 and northing N0.
        /// </summary>
        private static Point LocationToGridref(Location location)
        {
            double lat = OSGB36Converter.ToRadian(location.Latitude);
            double lon = OSGB36Converter.ToRadian(location.Longitude);
            double F0 = 0.9996012717;
            double lat0 = OSGB36Converter.ToRadian(49);
            double lon0 = OSGB36Converter.ToRadian(-2);
            double N0 = -100000;
            double E0 = 400000;
            double e2 = 0.006670539761597372;
            double n = 0.0016732202503250534;
            double n2 = n * n;
            double n3 = n * n * n;

            double cosLat = Math.Cos(lat);
            double sinLat = Math.Sin(lat);
            double nu = Airy1830.A * F0 / Math.Sqrt(1 - (e2 * sinLat * sinLat));
            double rho = Airy1830.A * F0 * (1 - e2) / Math.Pow(1 - e2 * sinLat * sinLat, 1.5);
            double eta2 = (nu / rho) - 1;
            double Ma = (1 + n + n2 + n3) * (lat - lat0);
            double Mb = ((3 * n) + (3 * n * n) + (2 * n3)) * Math.Sin(lat - lat0) * Math.Cos(lat + lat0);
            double Mc = (n2 + n3) * Math.Sin(2 * (lat - lat0)) * Math.Cos(2 * (lat + lat0));
            double Md = n3 * Math.Sin(3 * (lat - lat0)) * Math.Cos(3 * (lat + lat0));
            double M = Airy1830.B * F0 * (Ma - Mb + Mc - Md);
            double cos3lat = cosLat * cosLat * cosLat;
            double cos5lat = cos3lat * cosLat * cosLat;
            double tan2lat = Math.Tan(lat) * Math.Tan(lat);
            double tan4lat = tan2lat * tan2lat;
            double I = M + N0;
            double II = (nu / 2) * sinLat * cosLat;
            double III = (nu / 24) * sinLat * cos3lat * (5 - tan2lat + (9 * eta2));
            double IIIA = (nu / 720) * sinLat * cos5lat * (61 - (58 * tan2lat) + tan4lat);
            double IV = nu * cosLat;
            double V = (nu / 6) * cos3lat * ((nu / rho) - tan2lat);
            double VI = (nu / 120) * cos5lat * (5 - (18 * tan2lat) + tan4lat + (14 * eta2) - (58 * tan2lat * eta2));
            double dLon = lon - lon0;
            double dLon2 = dLon * dLon;
            double dLon3 = dLon2 * dLon;
            double dLon4 = dLon3 * dLon;
            double dLon5 = dLon4 * dLon;
            double dLon6 = dLon5 * dLon;
            double northing = I + (II * dLon2) + (III * dLon4) + (IIIA * dLon6);
            double easting = E0 + (IV * dLon) + (V * dLon3) + (VI * dLon5);

            return new Point(easting, northing);
        }

        private static double ToDegrees(double radians)
        {
            return radians * 180.0 / Math.PI;
        }

        private static double ToRadian(double degrees)
        {
            return degrees * Math.PI / 180.0;
        }

        /// <summary>
        /// A and B serve as the ellipsoid's semi-major and semi-minor axes in metres, A in the
        /// radii nu and rho and B in the meridian arc M.
        /// </summary>
        private static class Airy1830
        {
            public const double A = 6377563.396;
            public const double B = 6356256.91;
            public const double F = 0.0033408506414970775;
        }
    }
}
