/*
 * Decodes a well-known binary (WKB) geometry from a byte array into map shapes. WkbParser.Parse
 * wraps the bytes in a WkbStreamReader held in a field. AddFeature then reads one geometry header,
 * a byte-order byte and a 32-bit type code, and hands off to a builder that reads the coordinates
 * and adds the resulting shape to the shared shapes collection. Multi geometries read a member
 * count and call AddFeature once per member; each member carries its own header, so the byte order
 * and pointTrail are set again for every member. WkbStreamReader handles byte order, skipping
 * extra ordinates and end-of-stream checks.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    internal class WkbParser : GeospatialParserBase
    {
        private Exception error;
        /// <summary>
        /// Number of extra doubles (Z and/or M) that follow the two coordinates of each point in
        /// the geometry being read; GetFeatureType sets it from every header.
        /// </summary>
        private int pointTrail;
        /// <summary>
        /// Target collection passed to Parse; every builder adds its shapes here.
        /// </summary>
        private Collection<FrameworkElement> shapes;
        /// <summary>
        /// Reader over the current input, valid only inside Parse's using block; the helper methods
        /// read from it directly, so they depend on Parse having set it.
        /// </summary>
        private WkbStreamReader reader;

        public WkbParser(ICoordinateConverter converter, DataTemplate pointDataTemplate)
            : base(converter, pointDataTemplate)
        {
        }

        internal override Exception Parse(Collection<FrameworkElement> collection, object wkbStringObject)
        {
            if (wkbStringObject != null) {
                this.shapes = collection;
                // The cast requires the input to be a byte array; any other type throws
                // InvalidCastException.
                byte[] bytes = (byte[])wkbStringObject;
                using (MemoryStream stream = new MemoryStream(bytes)) {
                    using (this.reader = new WkbStreamReader(stream)) {
                        // Only one top-level geometry is read; bytes after it are left unread.
                        this.AddFeature();
                    }
                }
            }

            return this.error;
        }

        private void AddFeature()
        {
            // An empty array, or a stream already moved to its end by CompleteReading, adds
            // nothing.
            if (this.reader.Eof() == false) {
                uint featureType = this.GetFeatureType();
                switch (featureType) {
                    case 1:
                        CeratePoint();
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
                        // An unknown type code moves the stream to its end, so any remaining
                        // members of an enclosing multi geometry find Eof and add nothing.
                        this.reader.CompleteReading();
                        break;
                }
            }
        }

        private uint GetFeatureType()
        {
            this.reader.SetConverterByteOrder();
            uint featureType = this.reader.ReadUInt32();
            // The thousands digit of the type code gives the number of extra ordinates per point.
            // 1000 and 2000 give one extra (Z or M), 3000 gives two (Z and M), and 0 gives none.
            // For example 3002 yields 2 extra doubles, and the remainder 3002 % 1000 gives 2, a line
            // string.
            this.pointTrail = (int)featureType / 1000;
            // Any thousands digit other than 0 or 3 counts as one extra ordinate.
            switch (this.pointTrail) {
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

            // Taking the remainder by 1000 drops the thousands offset, so a code such as 1001 comes
            // out as the base point type 1.
            featureType = featureType % 1000;
            return featureType;
        }

        private void CeratePoint()
        {
            Location location = this.GetPoint();
            FrameworkElement shape = this.CreatePoint(location);
            this.shapes.Add(shape);
        }

        private Location GetPoint()
        {
            // The first double read is passed as the second argument of CreateLocation and the
            // second double as the first; the extra ordinates are then skipped so the stream lands
            // on the next point.
            double latitude = this.reader.ReadDouble();
            double longitude = this.reader.ReadDouble();
            this.reader.ReadPointTrail(this.pointTrail);
            Location location = this.CreateLocation(longitude, latitude);
            return location;
        }

        private void CeratePolyline()
        {
            // A line string is a point count followed by that many points; if fewer than two are
            // read no shape is added, but the points are still consumed.
            var pointsCounter = this.reader.ReadUInt32();
            var points = this.GetPoints(pointsCounter);

            if (points.Count > 1) {
                FrameworkElement shape = GeospatialParserBase.CreatePolyline(points);
                this.shapes.Add(shape);
            }
        }

        private LocationCollection GetPoints(uint pointsCounter)
        {
            LocationCollection points = new LocationCollection();

            for (int i = 0; i < pointsCounter; i++) {
                Location location = this.GetPoint();
                points.Add(location);
            }

            return points;
        }

        private void CeratePolygon()
        {
            // A polygon is a ring count, then for each ring a point count and its points.
            var ringsCounter = this.reader.ReadUInt32();
            var locationCollections = this.GetLocationCollections(ringsCounter);
            if (locationCollections.Count > 0) {
                FrameworkElement shape = GeospatialParserBase.CreatePolygon(locationCollections);
                this.shapes.Add(shape);
            }
        }

        private Collection<LocationCollection> GetLocationCollections(uint ringsCounter)
        {
            Collection<LocationCollection> locationCollection = new Collection<LocationCollection>();
            for (int i = 0; i < ringsCounter; i++) {
                var pointsCounter = this.reader.ReadUInt32();
                var points = this.GetPoints(pointsCounter);
                // Rings with fewer than two points are dropped after being read, which keeps the
                // stream aligned for the next ring; a polygon left with no rings adds no shape.
                if (points.Count > 1) {
                    locationCollection.Add(points);
                }
            }

            return locationCollection;
        }

        private void CerateMultiGeometry()
        {
            // Each member starts with its own byte-order byte and type code, which AddFeature
            // reads again.
            uint shapesCounter = reader.ReadUInt32();
            for (int i = 0; i < shapesCounter; i++) {
                this.AddFeature();
            }
        }
    }

    internal class WkbStreamReader : BinaryReader
    {
        private const int UInt32Length = 4;
        private const int DoubleLength = 8;

        /// <summary>
        /// Byte order of the geometry currently being read, set by each header.
        /// </summary>
        private bool littleEndian;

        public WkbStreamReader(MemoryStream stream)
            : base(stream)
        {
        }

        public void SetConverterByteOrder()
        {
            // A value of 1 selects little-endian; any other value is treated as big-endian.
            byte byteOrder = this.ReadByte();
            if (byteOrder == 1) {
                this.littleEndian = true;
            } else {
                this.littleEndian = false;
            }
        }

        public override UInt32 ReadUInt32()
        {
            uint value;
            if (this.littleEndian) {
                // BinaryReader reads little-endian, so this path needs no conversion.
                value = base.ReadUInt32();
            } else {
                var ba = this.ReadBytes(WkbStreamReader.UInt32Length);
                // Because littleEndian is false here, the bytes are reversed only on a
                // little-endian host. For example, big-endian 00 00 00 02 becomes 02 00 00 00 and
                // reads as 2.
                if (BitConverter.IsLittleEndian != this.littleEndian) {
                    ba = WkbStreamReader.GetReversedBytes(ba, WkbStreamReader.UInt32Length);
                }

                value = BitConverter.ToUInt32(ba, 0);
            }

            return value;
        }

        public override double ReadDouble()
        {
            double value;
            if (this.littleEndian) {
                value = base.ReadDouble();
            } else {
                var ba = this.ReadBytes(WkbStreamReader.DoubleLength);
                if (BitConverter.IsLittleEndian != this.littleEndian) {
                    ba = WkbStreamReader.GetReversedBytes(ba, WkbStreamReader.DoubleLength);
                }

                value = BitConverter.ToDouble(ba, 0);
            }

            return value;
        }

        public void ReadPointTrail(int count)
        {
            if (count > 0) {
                // Skips 8 bytes per extra ordinate, so a count of 2 skips 16 bytes.
                this.BaseStream.Seek(WkbStreamReader.DoubleLength * count, SeekOrigin.Current);
            }
        }

        public bool Eof()
        {
            // True once every byte of the stream has been consumed.
            return this.BaseStream.Position == this.BaseStream.Length;
        }

        public void CompleteReading()
        {
            this.BaseStream.Position = this.BaseStream.Length;
        }

        private static byte[] GetReversedBytes(byte[] data, int bytesNumber)
        {
            // Copies the first bytesNumber bytes of data into a new array in reverse order.
            byte[] newArray = new byte[bytesNumber];
            int originalItemNumber = bytesNumber - 1;
            for (int i = 0; i < bytesNumber; i++, originalItemNumber--) {
                newArray[i] = data[originalItemNumber];
            }

            return newArray;
        }
    }
}
