/*
 * Wrappers over ITargetHandler.TryGetTarget: a boolean test, enum parsing of the found name, and
 * getters that return the found value or a default. The strip helpers remove the found suffix
 * through TargetHelper.StripTarget.
 */
using System;

namespace Telerik.BlackDragon.Common.Settings
{
	public static class TargetHandlerExtensions
	{
		public static bool IsTarget(this ITargetHandler targetHandler, string filePath)
		{
			string targetName;

			return targetHandler.TryGetTarget(filePath, out targetName);
		}

		public static bool TryGetTarget<TEnum>(
			this ITargetHandler targetHandler,
			string filePath,
			out TEnum targetValue) where TEnum : struct
		{
			// Set first so the out value is defined even when TryGetTarget fails and TryParse is
			// skipped.
			targetValue = default(TEnum);

			string targetName;

			// Parsing ignores case. A found name that is not a member of TEnum returns false, with
			// TryParse leaving targetValue at its default.
			return targetHandler.TryGetTarget(filePath, out targetName)
				&& Enum.TryParse(targetName, true, out targetValue);
		}

		public static string GetTarget(this ITargetHandler targetHandler, string filePath)
		{
			string targetName;

			// Returns whatever TryGetTarget leaves in targetName, which TargetHandler sets to null
			// when nothing matches.
			targetHandler.TryGetTarget(filePath, out targetName);

			return targetName;
		}

		public static TEnum GetTarget<TEnum>(this ITargetHandler targetHandler, string filePath) where TEnum : struct
		{
			TEnum targetValue;

			// The bool result is not used, so a missing or unparsable target returns
			// default(TEnum), the same value as the enum's zero member.
			TargetHandlerExtensions.TryGetTarget(targetHandler, filePath, out targetValue);

			return targetValue;
		}

		public static string StripTarget(this ITargetHandler targetHandler, string filePath)
		{
			string strippedPath;
			if (targetHandler.TryStripTarget(filePath, out strippedPath))
			{
				return strippedPath;
			}

			// Unlike TryStripTarget, this falls back to the unchanged path when no target is
			// found, and never returns null for a non-null input.
			return filePath;
		}

		public static bool TryStripTarget(
			this ITargetHandler targetHandler,
			string filePath,
			out string resultPath)
		{
			string targetName;
			if (targetHandler.TryGetTarget(filePath, out targetName))
			{
				resultPath = TargetHelper.StripTarget(filePath, targetName);

				return true;
			}
			else
			{
				resultPath = null;

				return false;
			}
		}
	}
}
