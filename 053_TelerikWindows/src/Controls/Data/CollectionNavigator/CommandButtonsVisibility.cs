/*
 * Combinable button flags; All is 15, so it covers Add, Delete, Edit and Navigation only.
 */
namespace Telerik.Windows.Controls.Data.CollectionNavigator
{
	using System;
	[Flags]
	public enum CommandButtonsVisibility
	{
		Add = 1,
		Delete = 2,
		Edit = 4,
		Navigation = 8,
		Previous = 16,
		First = 32,
		Next = 64,
		Last = 128,
		All = 15
	}
}
