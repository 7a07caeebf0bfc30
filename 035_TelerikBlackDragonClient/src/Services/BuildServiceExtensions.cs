/*
 * Reads the last build result through the service's last built item, and returns null when
 * LastBuildItem is null.
 */
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
	public static class BuildServiceExtensions
	{
		public static BuildResultData GetLastBuildResult(this IBuildService buildService)
		{
			if (buildService.LastBuildItem != null)
			{
				return buildService.LastBuildItem.LastBuildResult;
			}
			else
			{
				return null;
			}
		}
	}
}
