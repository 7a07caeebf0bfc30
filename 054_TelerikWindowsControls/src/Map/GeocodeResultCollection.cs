using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// ObservableCollection of <see cref="GeocodeResult"/> objects.
    /// </summary>
    public class GeocodeResultCollection : ObservableCollection<GeocodeResult>
    {
    }
}
