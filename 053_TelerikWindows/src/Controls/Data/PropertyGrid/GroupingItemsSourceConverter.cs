/*
 * Wraps the bound collection in a QueryableCollectionView that keeps items whose Visibility is
 * Visible and groups them by GroupName. It then returns the view's groups. In design mode the
 * value passes through unchanged.
 */
using System.Collections;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls.Design;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class GroupingItemsSourceConverter : IValueConverter
    {
        public object Convert(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer the raw collection is returned, with no filtering or grouping.
            if (Designer.IsInDesignMode)
            {
                return (IEnumerable)value;
            }

            // The cast throws for a value that is not IEnumerable.
            var queryableView = new QueryableCollectionView((IEnumerable)value);
            queryableView.FilterDescriptors.Add(new FilterDescriptor()
            {
                Member = "Visibility",
                Value = Visibility.Visible,
            });

            queryableView.GroupDescriptors.Add(new GroupDescriptor()
            {
                Member = "GroupName"
            });

            // The bound control receives the groups, one per GroupName, rather than the items.
            return queryableView.Groups;
        }

        public object ConvertBack(object value, System.Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
