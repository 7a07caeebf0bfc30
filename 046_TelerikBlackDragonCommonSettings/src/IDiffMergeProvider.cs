/*
 * Lets a registered provider say whether an object should go through the standard diff-merge
 * handling.
 */
namespace Telerik.BlackDragon.Common.Settings
{
	public interface IDiffMergeProvider
	{
		bool IsStandardDiffMergeStrategyObject(object mergeObject);
	}
}
