/*
 * Defines an observable list of colors that raises change notifications.
 */
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    public class ColorCollection : ObservableCollection<Color>
    {
    }
}
