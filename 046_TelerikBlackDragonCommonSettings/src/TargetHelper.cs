/*
 * Handles target suffixes in file names, where a target is a lowercased ".name" segment at the end
 * of the file name, just before the extension. IsTarget tests for the suffix, StripTarget removes
 * it and AppendTarget inserts it. The enum overloads use the member's name. A null or whitespace
 * path or name gives false, or returns the path unchanged.
 */
using System;
using System.Collections.Generic;

using System.IO;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Common.Settings
{
	public static class TargetHelper
	{
		public static bool IsTarget(string filePath, string targetName)
		{
			if (!string.IsNullOrWhiteSpace(filePath) && !string.IsNullOrWhiteSpace(targetName))
			{
				// Only the name without its extension is checked, so "main.ios.js" matches ios but
				// "main.js.ios" does not, because its name is "main.js".
				var fileName = Path.GetFileNameWithoutExtension(filePath);
				var suffix = FormatSuffix(targetName);

				return fileName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase);
			}
			else
			{
				return false;
			}
		}

		public static bool IsTarget<TEnum>(string filePath, TEnum targetValue) where TEnum : struct
		{
			// GetName returns null for a value that is not a defined member, and IsTarget then
			// returns false.
			var targetName = Enum.GetName(typeof(TEnum), targetValue);

			return IsTarget(filePath, targetName);
		}

		public static string StripTarget(string filePath, string targetName)
		{
			if (!string.IsNullOrWhiteSpace(filePath) && !string.IsNullOrWhiteSpace(targetName))
			{
				var fileName = Path.GetFileNameWithoutExtension(filePath);
				var suffix = FormatSuffix(targetName);

				if (fileName.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
				{
					var directoryName = Path.GetDirectoryName(filePath);
					var extension = Path.GetExtension(filePath);

					// Example: "C:\app\main.ios.js" with ios gives the name "main.ios" and suffix
					// ".ios". Removing the suffix leaves "main", and the result is
					// "C:\app\main.js".
					var strippedFileName = fileName.Remove(fileName.Length - suffix.Length);
					var strippedFilePath = strippedFileName + extension;
					var strippedFullPath = Path.Combine(directoryName, strippedFilePath);

					return strippedFullPath;
				}
			}

			return filePath;
		}

		public static string StripTarget<TEnum>(string filePath, TEnum targetValue) where TEnum : struct
		{
			var targetName = Enum.GetName(typeof(TEnum), targetValue);

			return StripTarget(filePath, targetName);
		}

		public static string AppendTarget(string filePath, string targetName)
		{
			if (!string.IsNullOrWhiteSpace(filePath) && !string.IsNullOrWhiteSpace(targetName))
			{
				var directory = Path.GetDirectoryName(filePath);
				var fileName = Path.GetFileNameWithoutExtension(filePath);
				var extension = Path.GetExtension(filePath);
				var suffix = FormatSuffix(targetName);

				// Appends without checking for an existing suffix. For example, "src/main.js" with
				// "IOS" gives "src/main.ios.js", and applying it again gives
				// "src/main.ios.ios.js".
				var strippedFileName = fileName + suffix + extension;
				var targetPath = Path.Combine(directory, strippedFileName);

				return targetPath;
			}

			return filePath;
		}

		public static string AppendTarget<TEnum>(string filePath, TEnum targetValue) where TEnum : struct
		{
			var targetName = Enum.GetName(typeof(TEnum), targetValue);

			return AppendTarget(filePath, targetName);
		}

		private static string FormatSuffix(string targetName)
		{
			// The suffix is always lowercased. Matching ignores case anyway, but AppendTarget
			// therefore writes "Android" as ".android".
			return string.Format(".{0}", targetName)
				.ToLowerInvariant();
		}
	}
}
