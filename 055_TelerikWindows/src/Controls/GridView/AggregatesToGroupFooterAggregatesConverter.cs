using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// Represents a converter of the <see cref="GridViewFooterCellBase.AggregateResults"/> into the results of the column's aggregate functions.
    /// </summary>
    public class AggregatesToGroupFooterAggregatesConverter : IValueConverter
    {
        /// <summary>
        /// Converts the <see cref="GridViewFooterCellBase.AggregateResults"/> into the results of the column's aggregate functions.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The footer cell comes in as the converter parameter, not the value; the value is
            // ignored.
            var groupFooterCell = parameter as GridViewFooterCellBase;
            if (groupFooterCell != null)
            {
                if (groupFooterCell.Column != null && groupFooterCell.Column.AggregateFunctions != null && groupFooterCell.Column.AggregateFunctions.Count > 0)
                {
                    if (groupFooterCell.AggregateResults != null)
                    {
                        AggregateResultCollection results = groupFooterCell.AggregateResults;
                        // Only results whose function name matches one of the column's own
                        // aggregate functions are kept, e.g. Sum and Count on a column with only
                        // Sum leaves Sum.
                        var resultCollection = results.Where(f => groupFooterCell.Column.AggregateFunctions.Any(e => e.FunctionName == f.FunctionName)).ToList();
                        return new CollectionViewSource() { Source = resultCollection };
                    }
                }
            }

            // In every other case an empty view source is returned so bindings never get null.
            return new CollectionViewSource();
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
