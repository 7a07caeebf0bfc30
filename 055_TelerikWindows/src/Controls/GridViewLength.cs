/*
 * A width value for grid columns that is read-only after construction: a number plus a unit type
 * of Pixel, Star, Auto, SizeToCells or SizeToHeader, together with desired and display values.
 * Constructors validate their input and derive the desired and display values from the number for
 * Pixel, and as NaN for other units. Auto always stores 1. Equality compares all four values. Text
 * conversion goes through GridViewLengthConverter, which the TypeConverter attribute also
 * registers for XAML, and a double converts implicitly to a pixel length.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace Telerik.Windows.Controls
{
    [TypeConverter(typeof(Telerik.Windows.Controls.GridView.GridViewLengthConverter))]
    public struct GridViewLength : IEquatable<GridViewLength>
    {
        /// <summary>
        /// The static instances use 0 for the desired and display values, whereas new
        /// GridViewLength(1, Auto) gets NaN for both, so the two compare unequal.
        /// </summary>
        private static readonly GridViewLength AutoValue = new GridViewLength(1, GridViewLengthUnitType.Auto, 0, 0);
        private static readonly GridViewLength SizeToCellsValue = new GridViewLength(1, GridViewLengthUnitType.SizeToCells, 0, 0);
        private static readonly GridViewLength SizeToHeaderValue = new GridViewLength(1, GridViewLengthUnitType.SizeToHeader, 0, 0);

        private const double AutoDefaultValue = 1.0;
        private double currentUnitValue;
        private GridViewLengthUnitType currentUnitType;
        private double currentDesiredValue;
        private double currentDisplayValue;

        public GridViewLength(double value)
            : this(value, GridViewLengthUnitType.Pixel)
        {
        }

        /// <summary>
        /// For example, (120, Pixel) gives desired and display values of 120, while (2, Star) gives
        /// NaN for both.
        /// </summary>
        public GridViewLength(double value, GridViewLengthUnitType type)
            : this(value, type, GetValue(value, type), GetValue(value, type))
        {
        }

        public GridViewLength(double value, GridViewLengthUnitType type, double desiredValue, double displayValue)
        {
            // NaN and infinity are rejected for the value. Desired and display values may be NaN
            // but not infinite, which the two-argument constructor relies on.
            if (DoubleUtil.IsNaN(value) || double.IsInfinity(value))
            {
                throw new ArgumentException("Invalid value!", "value");
            }

            if (type != GridViewLengthUnitType.Auto && type != GridViewLengthUnitType.Pixel && type != GridViewLengthUnitType.Star && type != GridViewLengthUnitType.SizeToCells && type != GridViewLengthUnitType.SizeToHeader)
            {
                throw new ArgumentException("Invalid type!", "type");
            }

            if (double.IsInfinity(desiredValue))
            {
                throw new ArgumentException("Invalid value!", "desiredValue");
            }

            if (double.IsInfinity(displayValue))
            {
                throw new ArgumentException("Invalid value!", "displayValue");
            }

            // Any number passed with Auto is replaced by 1, so Auto lengths differ only in their
            // desired and display values.
            this.currentUnitValue = (type == GridViewLengthUnitType.Auto) ? AutoDefaultValue : value;
            this.currentUnitType = type;
            this.currentDesiredValue = desiredValue;
            this.currentDisplayValue = displayValue;
        }

        private static double GetValue(double value, GridViewLengthUnitType type)
        {
            if (type != GridViewLengthUnitType.Pixel)
            {
                return double.NaN;
            }

            return value;
        }

        public static bool operator ==(GridViewLength left, GridViewLength right)
        {
            // double.Equals treats NaN as equal to NaN, unlike ==, so two Star lengths with NaN
            // desired and display values compare equal.
            if (left.UnitType == right.UnitType && left.Value.Equals(right.Value) && left.DesiredValue.Equals(right.DesiredValue) && left.DisplayValue.Equals(right.DisplayValue))
            {
                return true;
            }

            return false;
        }

        public static bool operator !=(GridViewLength left, GridViewLength right)
        {
            // This repeats the four comparisons of == and negates the result, so both operators
            // must change together.
            if (left.UnitType == right.UnitType && left.Value.Equals(right.Value) && left.DesiredValue.Equals(right.DesiredValue) && left.DisplayValue.Equals(right.DisplayValue))
            {
                return false;
            }

            return true;
        }

        public override bool Equals(object obj)
        {
            if (obj is GridViewLength)
            {
                GridViewLength g = (GridViewLength)obj;
                return this == g;
            }

            return false;
        }

        public bool Equals(GridViewLength other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            // Each part is truncated to int and the parts are summed, so widths that differ only
            // in fractions, such as 1.2 and 1.5 pixels, share a hash.
            return (int)this.currentUnitValue + (int)this.currentUnitType + (int)this.currentDesiredValue + (int)this.currentDisplayValue;
        }

        /// <summary>
        /// True only for Pixel lengths; each of the checks below tests exactly one unit type.
        /// </summary>
        public bool IsAbsolute
        {
            get
            {
                return this.currentUnitType == GridViewLengthUnitType.Pixel;
            }
        }

        public bool IsAuto
        {
            get
            {
                return this.currentUnitType == GridViewLengthUnitType.Auto;
            }
        }

        public bool IsStar
        {
            get
            {
                return this.currentUnitType == GridViewLengthUnitType.Star;
            }
        }
        public bool IsSizeToCells
        {
            get
            {
                return this.currentUnitType == GridViewLengthUnitType.SizeToCells;
            }
        }
        public bool IsSizeToHeader
        {
            get
            {
                return this.currentUnitType == GridViewLengthUnitType.SizeToHeader;
            }
        }

        public double Value
        {
            get
            {
                if (this.currentUnitType == GridViewLengthUnitType.Auto)
                {
                    return AutoDefaultValue;
                }
                else
                {
                    return this.currentUnitValue;
                }
            }
        }

        public GridViewLengthUnitType UnitType
        {
            get
            {
                return this.currentUnitType;
            }
        }

        public double DesiredValue
        {
            get
            {
                return this.currentDesiredValue;
            }
        }

        public double DisplayValue
        {
            get
            {
                return this.currentDisplayValue;
            }
        }

        public override string ToString()
        {
            // Uses invariant culture, so the text does not depend on the current culture: a Star
            // length of 1.5 prints as "1.5*".
            return this.ToString(CultureInfo.InvariantCulture);
        }

        public string ToString(IFormatProvider provider)
        {
            return Telerik.Windows.Controls.GridView.GridViewLengthConverter.ConvertToString(this, provider);
        }

        public static GridViewLength Auto
        {
            get
            {
                return AutoValue;
            }
        }
        public static GridViewLength SizeToCells
        {
            get
            {
                return SizeToCellsValue;
            }
        }
        public static GridViewLength SizeToHeader
        {
            get
            {
                return SizeToHeaderValue;
            }
        }

        /// <summary>
        /// A bare number such as 120 becomes a Pixel length. NaN or infinity throws
        /// ArgumentException, unlike GridViewLengthConverter, which maps NaN to Auto.
        /// </summary>
        public static implicit operator GridViewLength(double value)
        {
            return new GridViewLength(value);
        }
    }
}
