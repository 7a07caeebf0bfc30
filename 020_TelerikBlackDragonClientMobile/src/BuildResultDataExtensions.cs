/*
 * Reads the "Build" target out of a build result and derives its task items, a success flag and a
 * check that each requested platform produced an output. GetBuildResultItems and IsBuildSuccessful
 * both go through GetBuildResult and treat a missing target as no items or as failure.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
	public static class BuildResultDataExtensions
	{
		public static TargetResultData GetBuildResult(this BuildResultData buildResultData)
		{
			const string BuildTargetName = "Build";
			// A result without the "Build" target yields null here.
			TargetResultData buildTargetResults;
			buildResultData.ResultsByTarget.TryGetValue(BuildTargetName, out buildTargetResults);

			return buildTargetResults;
		}

		public static IEnumerable<TaskItemData> GetBuildResultItems(this BuildResultData buildResultData)
		{
			var buildTargetResults = GetBuildResult(buildResultData);
			// The null check covers a missing or null "Build" target.
			if (buildTargetResults == null)
			{
				return Enumerable.Empty<TaskItemData>();
			}

			return buildTargetResults.Items;
		}

		public static bool IsBuildSuccessful(this BuildResultData buildResultData)
		{
			var buildTarget = GetBuildResult(buildResultData);
			var result = buildTarget != null && buildTarget.Status == TargetResultStatus.Success;
			return result;
		}

		public static bool EnsureContainsRequestedPlatforms(this BuildResultData buildResultData, IEnumerable<string> platforms)
		{
			var buildTarget = buildResultData.GetBuildResult();

			// Only items whose Disposition equals the BuildResult value count as platform outputs;
			// the query is lazy and runs again for each platform.
			var buildItems = buildTarget.Items
				.Where(item => item.ContainsKeyWithValue("Disposition", DispositionEnum.BuildResult));

			// Each platform must match the Platform value of at least one output item; an empty
			// platforms list gives true.
			var result = platforms.All(platform => buildItems.Any(item => item.ContainsKeyWithValue("Platform", platform)));
			return result;
		}
	}
}
