/*
 * Combinable pager parts; composites are bit sums, e.g. PreviousNext is 44: Previous 4, Next 8,
 * Text 32.
 */
namespace Telerik.Windows.Controls
{
	using System;
	[Flags]
	public enum PagerDisplayModes
	{
		First = 1,
		Last = 2,
		Previous = 4,
		Next = 8,
		Numeric = 16,
		Text = 32,
		FirstLastNumeric = 19,
		FirstLastPreviousNext = 47,
		FirstLastPreviousNextNumeric = 31,
		PreviousNext = 44,
		PreviousNextNumeric = 28,
		All = 63
	}
}
