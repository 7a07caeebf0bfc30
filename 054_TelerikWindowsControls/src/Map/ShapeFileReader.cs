using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides methods for reading a shape file and converting it to an UIElement.
    /// </summary>
    public static class ShapeFileReader
    {
        /// <summary>
        /// The main file header is a fixed 100 bytes; records start right after it, so GetShapes
        /// seeks here before reading any record.
        /// </summary>
        private const Int64 MainFileHeaderLength = 100;
        
        /// <summary>
        /// Reads UIElements from a stream containing information in the ESRI Shape File format.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream)
        {
            return ShapeFileReader.Read(shapeStream, null);
        }

        /// <summary>
        /// Reads UIElements from the streams passed containing information in
        /// the ESRI Shape File and a DBF File.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <param name="dbfStream">
        /// Stream containing the DBF file containing non-spacial data about the shapes
        /// in the shape file.
        /// </param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream, Stream dbfStream)
        {
            return ShapeFileReader.Read(shapeStream, dbfStream, null, null, null);
        }

        /// <summary>
        /// Reads UIElements from the streams passed containing information in
        /// the ESRI Shape File and a DBF File.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <param name="dbfStream">
        /// Stream containing the DBF file containing non-spacial data about the shapes
        /// in the shape file.
        /// </param>
        /// <param name="encoding">The encoding of string properties.</param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream, Stream dbfStream, Encoding encoding)
        {
            return ShapeFileReader.Read(shapeStream, dbfStream, null, encoding);
        }

        /// <summary>
        /// Reads UIElements from the streams passed containing information in
        /// the ESRI Shape File and a DBF File.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <param name="dbfStream">
        /// Stream containing the DBF file containing non-spacial data about the shapes
        /// in the shape file.
        /// </param>
        /// <param name="extendedPropertySet">The collection of DBF fields about which data will be read.</param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream, Stream dbfStream, ExtendedPropertySet extendedPropertySet)
        {
            return ShapeFileReader.Read(shapeStream, dbfStream, extendedPropertySet, null, null);
        }

        /// <summary>
        /// Reads UIElements from the streams passed containing information in
        /// the ESRI Shape File and a DBF File.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <param name="dbfStream">
        /// Stream containing the DBF file containing non-spacial data about the shapes
        /// in the shape file.
        /// </param>
        /// <param name="extendedPropertySet">The collection of DBF fields about which data will be read.</param>
        /// <param name="coordinateConverter">The converter used to convert from coordinates to locations.</param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream, Stream dbfStream, ExtendedPropertySet extendedPropertySet, ICoordinateConverter coordinateConverter)
        {
            return ShapeFileReader.Read(shapeStream, dbfStream, extendedPropertySet, null, coordinateConverter);
        }

        /// <summary>
        /// Reads UIElements from the streams passed containing information in
        /// the ESRI Shape File and a DBF File.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <param name="dbfStream">
        /// Stream containing the DBF file containing non-spacial data about the shapes
        /// in the shape file.
        /// </param>
        /// <param name="encoding">The encoding of string properties.</param>
        /// <param name="extendedPropertySet">The collection of DBF fields about which data will be read.</param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream, Stream dbfStream, ExtendedPropertySet extendedPropertySet, Encoding encoding)
        {
            return ShapeFileReader.Read(shapeStream, dbfStream, extendedPropertySet, encoding, null);
        }

        /// <summary>
        /// Reads UIElements from the streams passed containing information in
        /// the ESRI Shape File and a DBF File.
        /// </summary>
        /// <param name="shapeStream">Stream containing the shape file.</param>
        /// <param name="dbfStream">
        /// Stream containing the DBF file containing non-spacial data about the shapes
        /// in the shape file.
        /// </param>
        /// <param name="encoding">The encoding of string properties.</param>
        /// <param name="extendedPropertySet">The collection of DBF fields about which data will be read.</param>
        /// <param name="coordinateConverter">The converter used to convert from coordinates to locations.</param>
        /// <returns>Collection of elements in the shape.</returns>
        public static List<FrameworkElement> Read(Stream shapeStream, Stream dbfStream, ExtendedPropertySet extendedPropertySet, Encoding encoding, ICoordinateConverter coordinateConverter)
        {
            ShapeFileReaderParameters parameters = new ShapeFileReaderParameters() { ShapeStream = shapeStream, DbfStream = dbfStream, ExtendedPropertySet = extendedPropertySet, Encoding = encoding, CoordinateConverter = coordinateConverter };
            return Read(parameters);
        }

        /// <summary>
        /// Opens the shape stream and disposes it when done; the DBF stream is handed to DbfReader
        /// only when supplied, otherwise shapes get no extended data.
        /// </summary>
        public static List<FrameworkElement> Read(ShapeFileReaderParameters parameters)
        {
            using (EndianBinaryReader reader = new EndianBinaryReader(parameters.ShapeStream))
            {
                DbfReader dbfReader = null;

                if (parameters.DbfStream != null)
                {
                    dbfReader = new DbfReader(parameters.DbfStream, parameters.ExtendedPropertySet, parameters.Encoding);
                }

                return GetShapes(reader, dbfReader, parameters);
            }
        }

        /// <summary>
        /// Rejects any shape type code that has no ESRIShapeType member, so an unknown record type
        /// fails the whole read rather than being skipped.
        /// </summary>
        internal static ESRIShapeType GetShapeType(int value)
        {
            string name = Enum.GetName(typeof(ESRIShapeType), value);

            if (string.IsNullOrEmpty(name))
            {
                throw new NotSupportedException("The shape file is invalid or has unsupported format.");
            }

            return (ESRIShapeType)value;
        }

        /// <summary>
        /// Reads records until the stream ends; the DBF reader is reset first so its rows line up
        /// one to one with shape records in file order.
        /// </summary>
        private static List<FrameworkElement> GetShapes(EndianBinaryReader reader, DbfReader dbfReader, ShapeFileReaderParameters parameters)
        {
            List<FrameworkElement> list = new List<FrameworkElement>();

            // Header is 100 bytes in Length skip it
            reader.BaseStream.Seek(ShapeFileReader.MainFileHeaderLength, SeekOrigin.Begin);

            if (dbfReader != null)
            {
                dbfReader.Reset();
            }

            while (GetShape(reader, dbfReader, list, parameters))
            {
            }

            return list;
        }

        /// <summary>
        /// Returns false only at end of stream; every record, including a null shape, consumes one
        /// DBF row so the pairing stays aligned.
        /// </summary>
        private static bool GetShape(EndianBinaryReader reader, DbfReader dbfReader, List<FrameworkElement> list, ShapeFileReaderParameters parameters)
        {
            if (reader.BaseStream.Position < reader.BaseStream.Length)
            {
                // Record number is read only to advance past it; records are assumed to be in
                // sequence.
                reader.ReadBigEndianInt32();

                // Content length is stored in 16-bit words, so shifting left by one gives bytes,
                // e.g. 10 words becomes 20 bytes.
                int contentLength = reader.ReadBigEndianInt32() << 1;
                ESRIShapeType shapeType = ShapeFileReader.GetShapeType(reader.ReadInt32());

                byte[] contents = null;

                // The 4-byte shape type was already read, so only the remainder is fetched; a
                // content of 4 bytes or less leaves contents null, which only a null shape
                // tolerates.
                if (contentLength - 4 > 0)
                {
                    contents = reader.ReadBytes(contentLength - 4);
                }

                // The DBF row must be read before the switch so it is consumed even when the shape
                // produces no elements.
                ExtendedData extendedData = GetExtendedData(dbfReader);

                Collection<FrameworkElement> shapeList = new Collection<FrameworkElement>();

                switch (shapeType)
                {
                    case ESRIShapeType.Point:
                    case ESRIShapeType.PointZ:
                    case ESRIShapeType.PointM:
                        CreatePoint(contents, shapeList, parameters);
                        break;
                    case ESRIShapeType.Multipoint:
                    case ESRIShapeType.MultipointZ:
                    case ESRIShapeType.MultipointM:
                        CreatePoints(contents, shapeList, parameters);
                        break;
                    case ESRIShapeType.Polyline:
                    case ESRIShapeType.PolylineZ:
                    case ESRIShapeType.PolylineM:
                        CreatePolyline(contents, shapeList, parameters.CoordinateConverter);
                        break;
                    case ESRIShapeType.Polygon:
                    case ESRIShapeType.PolygonZ:
                    case ESRIShapeType.PolygonM:
                        CreatePolygon(contents, shapeList, parameters.CoordinateConverter);
                        break;
                    case ESRIShapeType.NullShape:
                        break;
                    default:
                        throw new NotSupportedException("The shape file is invalid or has unsupported format.");
                }

                // Attaches the row to the elements made from this record; with several elements
                // each gets its own copy.
                ShapeReaderHelper.SetExtendedData(shapeList, extendedData);

                list.AddRange(shapeList);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when there is no DBF reader or when the current row is not ExtendedData.
        /// </summary>
        private static ExtendedData GetExtendedData(DbfReader dbfReader)
        {
            if (dbfReader != null)
            {
                dbfReader.MoveNext();

                ExtendedData current = dbfReader.Current as ExtendedData;

                return current;
            }

            return null;
        }

        /// <summary>
        /// Shape files store X then Y; callers pass Y as latitude and X as longitude. Without a
        /// converter the raw values are used unchanged.
        /// </summary>
        private static Location ConvertLocation(double latitude, double longitude, ICoordinateConverter coordinateConverter)
        {
            Location location = new Location(latitude, longitude);

            if (coordinateConverter != null)
            {
                location = coordinateConverter.ToLocation(location);
            }

            return location;
        }

        /// <summary>
        /// Point content after the type is X at offset 0 and Y at offset 8, both little-endian
        /// doubles.
        /// </summary>
        private static void CreatePoint(byte[] content, Collection<FrameworkElement> list, ShapeFileReaderParameters parameters)
        {
            double x = BitConverter.ToDouble(content, 0);
            double y = BitConverter.ToDouble(content, 8);

            Location location = ConvertLocation(y, x, parameters.CoordinateConverter);
            FrameworkElement shape = ShapeReaderHelper.CreatePoint(location, parameters.PointDataTemplate);

            list.Add(shape);
        }

        /// <summary>
        /// The first 32 bytes after the type are the bounding box (four doubles); the point count
        /// follows, then 16-byte X/Y pairs starting at offset 36, e.g. point 2 starts at 36 + 32 =
        /// 68.
        /// </summary>
        private static void CreatePoints(byte[] content, Collection<FrameworkElement> list, ShapeFileReaderParameters parameters)
        {
            int count = BitConverter.ToInt32(content, 32);

            for (int i = 0; i < count; i++)
            {
                int startPoint = 36 + (i << 4);

                double x = BitConverter.ToDouble(content, startPoint);
                double y = BitConverter.ToDouble(content, startPoint + 8);

                Location location = ConvertLocation(y, x, parameters.CoordinateConverter);
                FrameworkElement shape = ShapeReaderHelper.CreatePoint(location, parameters.PointDataTemplate);

                list.Add(shape);
            }
        }

        /// <summary>
        /// A single ring becomes a MapPolygon; several rings become one MapPath so holes and
        /// islands render together.
        /// </summary>
        private static void CreatePolygon(byte[] content, Collection<FrameworkElement> list, ICoordinateConverter coordinateConverter)
        {
            Collection<LocationCollection> collection = GetPoints(content, coordinateConverter);

            if (collection.Count < 2)
            {
                MapPolygon polygon = new MapPolygon();
                polygon.Points = collection[0];

                list.Add(polygon);
            }
            else
            {
                CreateMapPath(collection, list);
            }
        }

        private static void CreateMapPath(Collection<LocationCollection> collection, Collection<FrameworkElement> list)
        {
            MapPath mapPath = ShapeReaderHelper.CreateMapPath(collection);

            list.Add(mapPath);
        }

        /// <summary>
        /// Each part becomes its own MapPolyline, so one record can yield several elements that
        /// share the same DBF row.
        /// </summary>
        private static void CreatePolyline(byte[] content, Collection<FrameworkElement> list, ICoordinateConverter coordinateConverter)
        {
            Collection<LocationCollection> collection = GetPoints(content, coordinateConverter);

            foreach (LocationCollection locations in collection)
            {
                MapPolyline polyline = new MapPolyline();
                polyline.Points = locations;

                list.Add(polyline);
            }
        }

        /// <summary>
        /// Layout after the type: 32-byte box, part count at 32, point count at 36, then one 4-byte
        /// start index per part, then the 16-byte points.
        /// </summary>
        private static Collection<LocationCollection> GetPoints(byte[] content, ICoordinateConverter coordinateConverter)
        {
            int partCount = BitConverter.ToInt32(content, 32);
            int pointCount = BitConverter.ToInt32(content, 36);

            // Points begin after the part index table, e.g. 3 parts gives 40 + 12 = 52.
            int startOfPoints = 40 + (partCount << 2);

            Collection<LocationCollection> collection = new Collection<LocationCollection>();

            for (int i = 0; i < partCount; i++)
            {
                LocationCollection locations = new LocationCollection();

                int startOfPart = BitConverter.ToInt32(content, 40 + (i << 2));
                // Part start is a point index, so it is multiplied by 16 bytes per point to get a
                // byte offset.
                int startPoint = startOfPoints + (startOfPart << 4);

                int thisPointCount = pointCount;

                // A part's length is the next part's start minus its own; the last part takes
                // whatever remains of the total, which is why pointCount is reduced as parts are
                // consumed.
                if (i != partCount - 1)
                {
                    thisPointCount = BitConverter.ToInt32(content, 40 + ((i + 1) << 2)) - startOfPart;
                    pointCount -= thisPointCount;
                }

                GetPoints(content, startPoint, thisPointCount, locations, coordinateConverter);

                collection.Add(locations);
            }

            return collection;
        }

        private static void GetPoints(byte[] content, int startPoint, int count, LocationCollection locations, ICoordinateConverter coordinateConverter)
        {
            for (int i = 0; i < count; i++)
            {
                int x = startPoint + (i << 4);

                double lon = BitConverter.ToDouble(content, x);
                double lat = BitConverter.ToDouble(content, x + 8);

                Location location = ConvertLocation(lat, lon, coordinateConverter);

                locations.Add(location);
            }
        }
    }
}
