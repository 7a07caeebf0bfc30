namespace Telerik.Windows.Controls.Data.PropertyGrid
{
	/// <summary>
	/// How properties of several selected objects are combined: not at all, by shared ones only, or
	/// by all of them.
	/// </summary>
	public enum PropertySetOperation
	{
		None,
		Intersection,
		Union
	}
}
