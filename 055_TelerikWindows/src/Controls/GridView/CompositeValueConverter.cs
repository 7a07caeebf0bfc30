/*
 * Chains several value converters into one. Each converter's output feeds the next on the way to
 * the target, and the chain runs backwards on the way back, so a chain A then B is undone as B
 * then A. Null entries are skipped, and an empty chain returns the value unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    class CompositeValueConverter : IValueConverter
    {
        private readonly IEnumerable<IValueConverter> converters;

        public CompositeValueConverter(IEnumerable<IValueConverter> converters)
        {
            this.converters = converters;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object item = value;
            foreach (var converter in this.converters)
            {
                if (converter != null)
                {
                    item = converter.Convert(item, targetType, parameter, culture);
                }
            }

            return item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object item = value;
            // Reverse buffers the sequence and yields it last to first, mirroring the forward
            // order.
            foreach (var converter in this.converters.Reverse())
            {
                if (converter != null)
                {
                    item = converter.ConvertBack(item, targetType, parameter, culture);
                }
            }

            return item;
        }
    }

}
