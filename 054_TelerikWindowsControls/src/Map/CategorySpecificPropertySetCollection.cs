using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a collection of <see cref="CategorySpecificPropertySet"/>.
    /// </summary>
    public class CategorySpecificPropertySetCollection : ObservableCollection<CategorySpecificPropertySet>
    {
    }
}
