namespace Telerik.Windows.Controls.Data.PropertyGrid
{
	/// <summary>
	/// Whether fields are rendered as a flat list or as a hierarchy.
	/// </summary>
	public enum RenderMode
	{
		Flat,
		Hierarchical
	}
}
