/*
 * Editor presentation styles None, Modal and DropDown; plain values, not flags.
 */
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
	public enum EditorStyle
	{
		None,
		Modal,
		DropDown
	}
}
