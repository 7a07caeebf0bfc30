/*
 * Holds brushes in an observable list that notifies listeners whenever its contents change.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.DataBars
{
    public class BrushCollection : ObservableCollection<Brush>
    {
    }
}
