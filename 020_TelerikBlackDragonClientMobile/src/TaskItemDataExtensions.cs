/*
 * Reads well-known keys of a build task item: the local file path for an output, and flags
 * comparing Format or Disposition with enum values. Every comparison goes through
 * ContainsKeyWithValue, which matches the stored string against the value's ToString.
 */
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
	public static class TaskItemDataExtensions
	{
		public static string GetLocalDestination(this TaskItemData taskItemData, string localOutputDirectory)
		{
			var platform = taskItemData.GetValueOrDefault("Platform");
			var filename = taskItemData.GetValueOrDefault("Filename");
			var extension = taskItemData.GetValueOrDefault("Extension");

			// A query string is cut off the extension, so "apk?x=1" becomes "apk".
			var extensionIndex = extension.IndexOf('?');
			if (extensionIndex > 0)
			{
				extension = extension.Substring(0, extensionIndex);
			}

			var targetDirectory = Path.Combine(localOutputDirectory, platform, filename);

			// The path becomes directory/platform/filename with the extension swapped in, so
			// "out", "Android", "app" and "apk" give out\Android\app.apk on Windows.
			var localDestination = Path.ChangeExtension(targetDirectory, extension);

			return localDestination;
		}

		public static bool IsLocalPathFormat(this TaskItemData item)
		{
			return item.ContainsKeyWithValue("Format", AcceptResultsEnum.LocalPath);
		}

		public static bool IsUrlPathFormat(this TaskItemData item)
		{
			return item.ContainsKeyWithValue("Format", AcceptResultsEnum.Url);
		}

		public static bool IsDispositionBuildResult(this TaskItemData item)
		{
			return item.ContainsKeyWithValue("Disposition", DispositionEnum.BuildResult);
		}

		public static bool ContainsKeyWithValue(this TaskItemData item, string key, object value)
		{
			// The comparison is ordinal and case-sensitive.
			return string.Equals(item.GetValueOrDefault(key), value.ToString());
		}
	}
}
