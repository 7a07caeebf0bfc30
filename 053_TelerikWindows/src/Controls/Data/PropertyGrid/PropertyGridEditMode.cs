/*
 * Property grid edit modes; Single is 0 and Default is 1.
 */
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
	using System;
	public enum PropertyGridEditMode
	{
		Single,
		Default
	}
}
