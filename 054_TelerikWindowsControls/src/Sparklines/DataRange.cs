/*
 * Holds a closed numeric interval and converts values into fractions of it, which
 * SparklineExtensions uses to turn y values into vertical pixel positions. Equality compares both
 * bounds with plain double comparison.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    internal struct DataRange
    {
        private double max;
        private double min;

        public DataRange(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        /// <summary>
        /// Both bounds are NaN, and NaN never compares equal, so == returns false for any pair of
        /// ranges that includes this one, even EmptyRange against itself.
        /// </summary>
        public static DataRange EmptyRange
        {
            get
            {
                return new DataRange(double.NaN, double.NaN);
            }
        }

        public double Delta
        {
            get
            {
                return this.max - this.min;
            }
        }

        public double Max
        {
            get
            {
                return max;
            }
        }

        public double Min
        {
            get
            {
                return min;
            }
        }

        public static bool operator ==(DataRange range1, DataRange range2)
        {
            return range1.min == range2.min && range1.max == range2.max;
        }

        public static bool operator !=(DataRange range1, DataRange range2)
        {
            return !(range1 == range2);
        }

        /// <summary>
        /// Inclusive at both ends; a NaN value or NaN bound makes the result false.
        /// </summary>
        public bool Contains(double value)
        {
            return value >= this.Min && value <= this.Max;
        }

        public override bool Equals(object obj)
        {
            if (obj == null || !(obj is DataRange))
            {
                return false;
            }

            DataRange other = (DataRange)obj;
            return this == other;
        }

        public override int GetHashCode()
        {
            return this.min.GetHashCode() ^ this.max.GetHashCode();
        }

        /// <summary>
        /// Returns the position as a fraction of the span: for range 10..30, 15 gives 0.25. A zero
        /// or NaN span gives 0.5, the middle, and values outside the range give results below 0 or
        /// above 1.
        /// </summary>
        public double ScaleToRange(double point)
        {
            if (this.Delta == 0 || double.IsNaN(this.Delta))
            {
                return 0.5d;
            }

            return (point - this.Min) / this.Delta;
        }
    }
}
