/*
 * Turns a sequence of PropertyDefinition objects into a query for a flat list. The query keeps
 * only definitions whose IsFiltered is true, then sorts them by OrderIndex and DisplayName. Any
 * other input passes through unchanged.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class FlatItemSourceConverter : IValueConverter
    {
        #region private properties

        private static IFilterDescriptor SearchFilterDescriptor { get; set; }

        #endregion

        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            var definitions = value as IEnumerable<PropertyDefinition>;

            // A null input, a value of another type, or an empty sequence is returned as is rather
            // than wrapped in a query.
            if (definitions != null && definitions.IsNotEmpty())
            {
                var queryable = definitions.AsQueryable();

                var visibilityFilter = new FilterDescriptorCollection()
                {
                    new FilterDescriptor()
                    {
                        // Members are looked up by name at runtime. Renaming IsFiltered,
                        // OrderIndex or DisplayName on PropertyDefinition would break these
                        // descriptors without a compile error.
                        Member = "IsFiltered",
                        Operator = FilterOperator.IsEqualTo,
                        Value = true
                    }
                };

                var filteredQueryable = queryable.Where(visibilityFilter);

                var sortDescriptors = new SortDescriptorCollection()
                {
                    new SortDescriptor()
                    {
                        // OrderIndex is the first sort key and DisplayName the second.
                        Member = "OrderIndex",
                    },
                    new SortDescriptor()
                    {
                        Member = "DisplayName",
                    }
                };

                var sortedQueryable = filteredQueryable.Sort(sortDescriptors);
                // The result is an IQueryable, not the original collection, so the binding target
                // receives the filtered, sorted sequence.
                return sortedQueryable;
            }
            

            return value;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
