using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of PathSegmentData objects.
    /// </summary>
    public class PathSegmentDataCollection : ObservableCollection<PathSegmentData>
    {
    }
}
