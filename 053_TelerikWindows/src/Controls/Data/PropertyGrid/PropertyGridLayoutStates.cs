/*
 * Four property grid layout states numbered 0 to 3; not flags.
 */
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
	public enum PropertyGridLayoutStates
	{
		Flat,
		Grouped,
		FlatVirtualized,
		FlatRendering
	}
}
