/*
 * Diffs, merges and deep-clones setting objects, and accepts IDiffMergeProvider instances through
 * Register.
 */
namespace Telerik.BlackDragon.Common.Settings
{
	public interface ISettingsDiffMergeService
	{
		void Register(IDiffMergeProvider diffMergeProvider);

		object Merge(object firstObject, object secondObject);

		object Diff(object original, object modified);

		T DeepClone<T>(T value);
	}
}
