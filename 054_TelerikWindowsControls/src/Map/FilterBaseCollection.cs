/*
 * Observable list of geocoding filters, used as the type of GeocodeOptions.Filters.
 */
using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    public class FilterBaseCollection : ObservableCollection<FilterBase>
    {
        public FilterBaseCollection()
            : base()
        {

        }
    } 
}
