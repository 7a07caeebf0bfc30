/*
 * Converts between GridViewLength and strings or numbers so column widths can be written in XAML
 * or code. Numbers become pixel lengths, with NaN meaning Auto. Strings go through FromString,
 * which accepts the keywords auto, sizetocells and sizetoheader, a star suffix, a px suffix, or an
 * in, pt or cm suffix scaled to pixels. ConvertToString produces text that FromString reads back,
 * and GridViewLength.ToString delegates to it.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Telerik.Windows.Controls.GridView
{
    public class GridViewLengthConverter : TypeConverter
    {
        /// <summary>
        /// Positions must match the numeric values of GridViewLengthUnitType, because FromString
        /// casts an index straight to the enum and reads Strings[(int)Pixel] and Strings[(int)Star]
        /// as suffixes.
        /// </summary>
        private static readonly string[] Strings = new string[] { "auto", "px", "sizetocells", "sizetoheader", "*" };
        private static readonly string[] Units = new string[] { "in", "pt", "cm" };
        /// <summary>
        /// Pixel factors are paired by index with Units, at 96 pixels per inch: "2in" becomes 2 ×
        /// 96 = 192, and "10pt" becomes about 13.33.
        /// </summary>
        private static readonly double[] Pixels = new double[] { 96.0, 1.3333333333333333, 37.795275590551178 };
        /// <summary>
        /// Three Strings entries are whole keywords; the remaining entries ("px", "*")
        /// are suffixes.
        /// </summary>
        private const int AllNumberOfUnits = 3;

        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            switch (Type.GetTypeCode(sourceType))
            {
                case TypeCode.Byte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                case TypeCode.String:
                    return true;
            }
            return false;
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor support lets code serializers recreate the value through the
            // (double, GridViewLengthUnitType) constructor.
            return destinationType == typeof(string) || destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value != null)
            {
                string stringValue = value as string;

                if (stringValue != null)
                {
                    return FromString(stringValue, culture);
                }
                else
                {
                    GridViewLengthUnitType type;
                    // Any numeric type accepted by CanConvertFrom is widened to double with the
                    // given culture. NaN maps to Auto (stored as 1). Positive or negative infinity
                    // falls through to the conversion exception, as does null.
                    double doubleValue = Convert.ToDouble(value, culture);
                    if (DoubleUtil.IsNaN(doubleValue))
                    {
                        doubleValue = 1;
                        type = GridViewLengthUnitType.Auto;
                    }
                    else
                    {
                        type = GridViewLengthUnitType.Pixel;
                    }

                    if (!Double.IsInfinity(doubleValue))
                    {
                        return new GridViewLength(doubleValue, type);
                    }
                }
            }

            throw this.GetConvertFromException(value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == null)
            {
                throw new ArgumentNullException("destinationType");
            }

            if (value != null && value is GridViewLength)
            {
                GridViewLength unitValue = (GridViewLength)value;

                if (destinationType == typeof(string))
                {
                    return GridViewLengthConverter.ConvertToString(unitValue, culture);
                }

                if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
                {
                    // Only Value and UnitType are carried. The two-argument constructor recomputes
                    // the desired and display values, giving the pixel value for Pixel and NaN for
                    // every other unit.
                    ConstructorInfo ci = typeof(GridViewLength).GetConstructor(new Type[] { typeof(double), typeof(GridViewLengthUnitType) });
                    return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] { unitValue.Value, unitValue.UnitType });
                }
            }

            throw this.GetConvertToException(value, destinationType);
        }

        internal static string ConvertToString(GridViewLength source, IFormatProvider culture)
        {
            switch (source.UnitType)
            {
                case GridViewLengthUnitType.Auto:
                case GridViewLengthUnitType.SizeToCells:
                case GridViewLengthUnitType.SizeToHeader:
                    // Enum names such as "SizeToCells" round-trip because FromString lowercases
                    // its input before matching the keyword table.
                    return source.UnitType.ToString();
                case GridViewLengthUnitType.Star:
                    // Star values other than one keep their factor, so 2 gives "2*", while one is
                    // written as a bare "*".
                    if (DoubleUtil.IsOne(source.Value))
                    {
                        return "*";
                    }

                    return string.Format("{0}*", Convert.ToString(source.Value, culture));
            }

            // Pixel lengths are written as the plain number, without the px suffix.
            return Convert.ToString(source.Value, culture);
        }

        private static GridViewLength FromString(string stringValue, CultureInfo culture)
        {
            // Trimming and invariant lowercasing make " Auto " and "AUTO" match, but the numeric
            // part is still parsed with the caller's culture.
            string workingString = stringValue.Trim().ToLower(CultureInfo.InvariantCulture);

            // Only three keywords are matched whole, so "auto" gives Auto (1), while
            // "px" alone falls into the suffix handling below.
            for (int i = 0; i <= AllNumberOfUnits; i++)
            {
                if (i == (int)GridViewLengthUnitType.Pixel)
                {
                    continue;
                }

                string s = Strings[i];
                if (workingString == s)
                {
                    return new GridViewLength(1.0, (GridViewLengthUnitType)(i));
                }
            }

            double value = 0;
            GridViewLengthUnitType type = GridViewLengthUnitType.Pixel;
            int unitLength = workingString.Length;
            int unitsFoundIndex = 0;
            double unitFactor = 1.0;

            // "px" is tested before "*", and the first match wins. When either is found, the
            // in/pt/cm table is skipped.
            foreach (int j in new int[] { (int)GridViewLengthUnitType.Pixel, (int)GridViewLengthUnitType.Star })
            {
                var unit = Strings[j];
                if (workingString.EndsWith(unit, StringComparison.Ordinal))
                {
                    unitsFoundIndex = unit.Length;
                    type = (GridViewLengthUnitType)j;

                    break;
                }
            }

            if (unitsFoundIndex == 0)
            {
                for (int j = 0; j < Units.Length; j++)
                {
                    string unitString = Units[j];
                    if (workingString.EndsWith(unitString, StringComparison.Ordinal))
                    {
                        unitsFoundIndex = unitString.Length;
                        unitFactor = Pixels[j];
                        break;
                    }
                }
            }

            // A string that is only a unit yields Star with value 1 for "*", and value 0 for "px",
            // "in", "pt" or "cm", where the type stays Pixel.
            if (unitLength == unitsFoundIndex)
            {
                if (type == GridViewLengthUnitType.Star)
                {
                    value = 1;
                }
            }
            else
            {
                string unitString = workingString.Substring(0, unitLength - unitsFoundIndex);
                value = Convert.ToDouble(unitString, culture) * unitFactor;
            }

            return new GridViewLength(value, type);
        }
    }
}
