/*
 * Extension helpers that test whether all of a path's targets fall within a given set of names,
 * and strip those targets from the path. The object and array overloads convert their arguments
 * and forward them to the IEnumerable<string> overload. That overload does the real check against
 * GetTargets.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Telerik.BlackDragon.Common.Settings
{
	public static class MultipleTargetsHandlerExtensions
	{
		public static bool CanTarget(
			this IMultipleTargetsHandler targetHandler,
			string filePath,
			params object[] targetValues)
		{
			return targetHandler.CanTarget(filePath, targetValues.AsEnumerable());
		}

		public static bool CanTarget(
			this IMultipleTargetsHandler targetHandler,
			string filePath,
			IEnumerable<object> targetValues)
		{
			var targetNames = targetValues.Select(Convert.ToString);

			return targetHandler.CanTarget(filePath, targetNames);
		}

		public static bool CanTarget(
			this IMultipleTargetsHandler targetHandler,
			string filePath,
			params string[] targetNames)
		{
			return targetHandler.CanTarget(filePath, targetNames.AsEnumerable());
		}

		public static bool CanTarget(
			this IMultipleTargetsHandler targetHandler,
			string filePath,
			IEnumerable<string> targetNames)
		{
			// A null or whitespace path is never targetable and returns false before GetTargets is
			// called.
			if (!string.IsNullOrWhiteSpace(filePath))
			{
				var targets = targetHandler.GetTargets(filePath);

				// Each found target must appear in targetNames, ignoring case. A path with no
				// targets returns true, because All on an empty sequence is true.
				return targets.All(targetName => targetNames.Contains(targetName, StringComparer.OrdinalIgnoreCase));
			}

			return false;
		}

		public static string StripTargets(this IMultipleTargetsHandler targetHandler, string filePath)
		{
			var targets = targetHandler.GetTargets(filePath);

			// Each step removes a suffix only while it is at the end of the name, so the result
			// depends on the order GetTargets yields the targets.
			return targets.Aggregate(filePath, (stripPath, targetName) => TargetHelper.StripTarget(stripPath, targetName));
		}
	}
}
