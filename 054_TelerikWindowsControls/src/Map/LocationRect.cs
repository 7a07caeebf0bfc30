namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.ComponentModel;
    using System.Globalization;
    using System.Windows;

    /// <summary>
    /// A geographic rectangle given by its north, west, south and east borders.
    /// </summary>
    [TypeConverter(typeof(LocationRectConverter))]
    public partial struct LocationRect
    {
        private double north;
        private double west;
        private double south;
        private double east;

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationRect"/> struct from two opposite
        /// corners in any order.
        /// </summary>
        public LocationRect(Location corner1, Location corner2)
            : this()
        {
            this.north = Math.Max(corner1.Latitude, corner2.Latitude);
            this.south = Math.Min(corner1.Latitude, corner2.Latitude);
            this.west = Math.Min(corner1.Longitude, corner2.Longitude);
            this.east = Math.Max(corner1.Longitude, corner2.Longitude);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LocationRect"/> struct from its
        /// north-west corner and its size in degrees.
        /// </summary>
        public LocationRect(double north, double west, double width, double height)
            : this(new Location(north, west), new Location(north - height, west + width))
        {
        }

        /// <summary>Gets or sets the Z index of the items the region holds.</summary>
        public int ZIndex { get; set; }

        /// <summary>
        /// Gets a key of the region: equal regions with equal Z indices have equal keys.
        /// </summary>
        public int UniqueId
        {
            get
            {
                unchecked
                {
                    int hash = this.north.GetHashCode();
                    hash = (hash * 397) ^ this.west.GetHashCode();
                    hash = (hash * 397) ^ this.south.GetHashCode();
                    hash = (hash * 397) ^ this.east.GetHashCode();
                    return (hash * 397) ^ this.ZIndex;
                }
            }
        }

        public double North
        {
            get { return this.north; }
        }

        public double South
        {
            get { return this.south; }
        }

        public double West
        {
            get { return this.west; }
        }

        public double East
        {
            get { return this.east; }
        }

        public Location Northwest
        {
            get { return new Location(this.north, this.west); }
        }

        public Location Northeast
        {
            get { return new Location(this.north, this.east); }
        }

        public Location Southwest
        {
            get { return new Location(this.south, this.west); }
        }

        public Location Southeast
        {
            get { return new Location(this.south, this.east); }
        }

        /// <summary>Gets the width in degrees.</summary>
        public double Width
        {
            get { return this.east - this.west; }
        }

        /// <summary>Gets the height in degrees.</summary>
        public double Height
        {
            get { return this.north - this.south; }
        }

        /// <summary>Gets the size in degrees (longitude, latitude).</summary>
        public Size GeoSize
        {
            get { return new Size(this.Width, this.Height); }
        }

        /// <summary>Gets a value indicating whether the rectangle has no area.</summary>
        public bool IsEmpty
        {
            get { return this.Width == 0 || this.Height == 0; }
        }

        /// <summary>
        /// Reads "north,west,south,east" (invariant culture), the form <see cref="ToString"/> writes.
        /// </summary>
        public static LocationRect Parse(string source)
        {
            string[] parts = source.Split(',');
            if (parts.Length != 4)
            {
                throw new FormatException("A location rectangle is written as \"north,west,south,east\".");
            }

            double[] values = new double[4];
            for (int i = 0; i < 4; i++)
            {
                values[i] = double.Parse(parts[i].Trim(), CultureInfo.InvariantCulture);
            }

            return new LocationRect(new Location(values[0], values[1]), new Location(values[2], values[3]));
        }

        /// <summary>Gets whether the location lies inside or on the border.</summary>
        public bool Contains(Location location)
        {
            return location.Latitude <= this.north && location.Latitude >= this.south
                && location.Longitude >= this.west && location.Longitude <= this.east;
        }

        /// <summary>Gets whether the rectangle lies wholly inside this one.</summary>
        public bool Contains(LocationRect rect)
        {
            return this.Contains(rect.Northwest) && this.Contains(rect.Southeast);
        }

        /// <summary>Gets whether the two rectangles overlap or touch.</summary>
        public bool Intersect(LocationRect rect)
        {
            return rect.west <= this.east && rect.east >= this.west
                && rect.south <= this.north && rect.north >= this.south;
        }

        /// <summary>Gets the smallest rectangle that holds both rectangles.</summary>
        public LocationRect Union(LocationRect rect)
        {
            if (this.IsEmpty && this.north == 0 && this.west == 0)
            {
                return rect;
            }

            return new LocationRect(
                new Location(Math.Max(this.north, rect.north), Math.Min(this.west, rect.west)),
                new Location(Math.Min(this.south, rect.south), Math.Max(this.east, rect.east)));
        }

        public static bool operator ==(LocationRect rect1, LocationRect rect2)
        {
            return rect1.Equals(rect2);
        }

        public static bool operator !=(LocationRect rect1, LocationRect rect2)
        {
            return !rect1.Equals(rect2);
        }

        /// <summary>Gets whether the other rectangle has the same borders.</summary>
        public override bool Equals(object obj)
        {
            if (!(obj is LocationRect))
            {
                return false;
            }

            LocationRect other = (LocationRect)obj;
            return this.north == other.north && this.west == other.west && this.south == other.south && this.east == other.east;
        }

        public override int GetHashCode()
        {
            return this.north.GetHashCode() ^ this.west.GetHashCode() ^ this.south.GetHashCode() ^ this.east.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", this.north, this.west, this.south, this.east);
        }
    }
}
