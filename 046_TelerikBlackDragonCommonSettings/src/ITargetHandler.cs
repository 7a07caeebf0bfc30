/*
 * Finds the one target name, if any, encoded in a file path.
 */
namespace Telerik.BlackDragon.Common.Settings
{
	public interface ITargetHandler
	{
		bool TryGetTarget(string filePath, out string targetName);
	}
}
