/*
 * Contract for objects that compute their own diff against an original and merge themselves with
 * another object.
 */
namespace Telerik.BlackDragon.Common.Settings
{
	public interface ICustomDiffMergeStrategy
	{
		object DiffWith(object original);
		object MergeWith(object other);
	}
}
