/*
 * Type converter that lets a HotSpot be given as a string, for example as an attribute value. It
 * reports string as convertible, and ConvertFrom passes non-empty text to HotSpot.Parse.
 */
using System;
using System.ComponentModel;
using Telerik.Windows.Controls;
using System.Globalization;

namespace Telerik.Windows.Controls
{
    public class HotSpotConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
            {
                return true;
            }
            return base.CanConvertFrom(context, sourceType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string hotSpotString = value as string;
            if (!string.IsNullOrEmpty(hotSpotString))
            {
                HotSpot hotSpot = HotSpot.Parse(hotSpotString);
                return hotSpot;
            }

            // Null, empty or non-string values all yield null rather than a HotSpot.
            return null;
        }
    }
}
