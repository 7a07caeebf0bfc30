/*
 * Maps a value to an entry in the Resources dictionary, keyed by the value's ToString text. Each
 * enum member name can therefore be given its own display value.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    public class EnumToValueConverter : IValueConverter
    {
        private readonly IDictionary resources;

        public IDictionary Resources
        {
            get { return this.resources; }
        }


        public EnumToValueConverter()
        {
            this.resources = new Hashtable();
        }

        public object Convert(object value, Type type, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var key = value.ToString();
                // The Hashtable indexer returns null for a missing key, so an unmapped member
                // gives null, just as null input does.
                return this.resources[key];
            }
            return null;
        }

        public object ConvertBack(object value, Type type, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
