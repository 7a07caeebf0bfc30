/*
 * Reads a byte-array geospatial value as a sequence of typed geometry headers and coordinate
 * doubles. Each header sets the byte order and the number of extra values per point. It then
 * dispatches on the base type: points, polylines and polygons append shapes to the caller's list,
 * and multi types read a count and recurse. Polylines and rings with fewer than two points are
 * dropped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Telerik.Windows.Controls.Map
{
    internal class BackgroundWkbParser : BackgroundGeospatialParserBase
    {
        /// <summary>
        /// The caller's list for the current parse; every created shape is appended here.
        /// </summary>
        private List<ExtendedDataProvider> parsedItems;

        /// <summary>
        /// Value passed to ReadPointTrail after each point's two doubles. It is recomputed from
        /// every geometry header, so nested geometries each use their own.
        /// </summary>
        private int pointTrail;

        private WkbStreamReader reader;

        public BackgroundWkbParser(BackgroundSqlGeospatialDataReaderParameters parameters)
            : base(parameters)
        {
        }

        protected override void ParseGeospatialObject(List<ExtendedDataProvider> items, object geospatialObject)
        {
            if (geospatialObject != null)
            {
                this.parsedItems = items;
                // A value that is not a byte[] throws here; the base Parse returns that exception
                // as the record's error.
                var buffer = (byte[])geospatialObject;
                using (var stream = new MemoryStream(buffer))
                using (this.reader = new WkbStreamReader(stream))
                {
                    this.AddFeature();
                }
            }
        }

        private void AddFeature()
        {
            // An empty buffer reaches end of stream at once and yields no shapes.
            if (!this.reader.Eof())
            {
                var feature = this.GetFeatureType();

                // Type 1 makes a point, 2 a polyline, 3 and 17 a polygon. Types 4 to 7 read a
                // count of nested geometries, and any other code calls CompleteReading without
                // creating a shape.
                switch (feature)
                {
                    case 1:
                        this.CeratePoint();
                        break;

                    case 2:
                        this.CeratePolyline();
                        break;

                    case 3:
                    case 17:
                        this.CeratePolygon();
                        break;
                    
                    case 4:
                    case 5:
                    case 6:
                    case 7:
                        this.CerateMultiGeometry();
                        break;

                    default:
                        this.reader.CompleteReading();
                        break;
                }
            }
        }

        private void CerateMultiGeometry()
        {
            // Each nested geometry starts with its own header, so the recursion through AddFeature
            // re-reads the byte order and type for every part.
            var features = this.reader.ReadUInt32();
            for (int i = 0; i < features; i++)
            {
                this.AddFeature();
            }
        }

        private void CeratePoint()
        {
            var point = this.GetPoint();
            var shape = BackgroundReaderHelper.CreatePoint(point);
            this.parsedItems.Add(shape);
        }

        private void CeratePolygon()
        {
            // The first number is the ring count even though the variable is named pointCounter.
            // Rings with fewer than two points are dropped, and no polygon is added when none
            // remain.
            var pointCounter = this.reader.ReadUInt32();
            var rings = this.GetLocationCollections(pointCounter);

            if (rings.Count > 0)
            {
                var shape = BackgroundReaderHelper.CreatePolygon(rings);
                this.parsedItems.Add(shape);
            }
        }

        private void CeratePolyline()
        {
            var pointCounter = this.reader.ReadUInt32();
            var points = this.GetPoints(pointCounter);
            // A polyline needs at least two points; a shorter one is skipped but its points have
            // already been read from the stream.
            if (points.Count > 1)
            {
                var shape = BackgroundReaderHelper.CreatePolyline(points);
                this.parsedItems.Add(shape);
            }
        }

        private uint GetFeatureType()
        {
            // The byte order is read again for every header, because nested geometries can each
            // declare their own.
            this.reader.SetConverterByteOrder();

            var temp = this.reader.ReadUInt32();
            // Example: a header value of 1003 gives 1 here, so pointTrail becomes 1 and the base
            // type is 3 (polygon). A value of 3002 gives pointTrail 2 and type 2, and a plain 2
            // gives pointTrail 0.
            this.pointTrail = (int)temp / 1000;
            switch (this.pointTrail)
            {
                case 0:
                    this.pointTrail = 0;
                    break;
                case 3:
                    this.pointTrail = 2;
                    break;
                default:
                    this.pointTrail = 1;
                    break;
            }

            // Keeps the part below the thousands as the base geometry type.
            temp = temp % 1000;
            return temp;
        }

        private Collection<LocationCollection> GetLocationCollections(uint ringsCounter)
        {
            var result = new Collection<LocationCollection>();

            for (int i = 0; i < ringsCounter; i++)
            {
                var pointsCounter = this.reader.ReadUInt32();
                var points = this.GetPoints(pointsCounter);
                if (points.Count > 1)
                {
                    result.Add(points);
                }
            }

            return result;
        }

        private Location GetPoint()
        {
            // The first double goes to y and the second to x. GetLocation(x, y) therefore receives
            // the second coordinate first, the same order the WKT parser passes to GetLocation.
            var y = this.reader.ReadDouble();
            var x = this.reader.ReadDouble();

            this.reader.ReadPointTrail(this.pointTrail);

            var point = this.Parameters.GetLocation(x, y);
            return point;
        }

        private LocationCollection GetPoints(uint pointsCounter)
        {
            var result = new LocationCollection();
            for (int index = 0; index < pointsCounter; index++)
            {
                var point = this.GetPoint();
                result.Add(point);
            }

            return result;
        }
    }
}
