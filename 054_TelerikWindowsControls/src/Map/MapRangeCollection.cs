using System.Collections.ObjectModel;

namespace Telerik.Windows.Controls.Map
{
	/// <summary>
	/// Represents a custom collection that represents the MapLegend.Items.
	/// </summary>
	public class MapRangeCollection : ObservableCollection<MapRange>
	{
	}
}
