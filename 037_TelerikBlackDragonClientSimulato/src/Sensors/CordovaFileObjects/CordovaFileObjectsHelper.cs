/*
 * Static path helpers for the file plugin: joining paths with '/' separators, mapping the numeric
 * storage type argument, and checking each segment of a requested name.
 */
using System;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal static class CordovaFileObjectsHelper
    {
        // Our Simulator is internally desktop and mobile. This means that all file path are Windows-like in the BE (Simulator)
        // so no matter what we will use '/' as a path separator.
        public const char DirectorySeparator = '/';

        /// <summary>
        /// Trims whitespace from both parts, trailing '/' from the base and both ends of the
        /// appended part, then joins them with one '/'; for example, "a/b/" and "/c/" give "a/b/c",
        /// while an empty or all-slash part returns just the trimmed base.
        /// </summary>
        public static string CombinePaths(string basePath, string path)
        {
            var basePathTrimmed = basePath.Trim().TrimEnd(DirectorySeparator);
            var pathTrimmed = path.Trim().Trim(DirectorySeparator);

            string result = basePathTrimmed;

            if (!String.IsNullOrEmpty(pathTrimmed))
            {
                result += DirectorySeparator + pathTrimmed;
            }

            return result;
        }

        /// <summary>
        /// Only 0 maps to Temporary; 1 and every other value fall back to Persistent.
        /// </summary>
        public static StorageType GetStorageType(string arguments)
        {
            var type = SensorArgumentsHelper.GetArgument<int>(arguments, 0);
            switch (type)
            {
                case 0: // LocalFileSystem.TEMPORARY
                    return StorageType.Temporary;
                case 1: // LocalFileSystem.PERSISTENT
                default:
                    return StorageType.Persistent;
            }
        }

        /// <summary>
        /// Splits on '/' and validates each segment with PathEx.IsValidItemName; the first bad
        /// segment throws CordovaErrorException with Encoding, so the method either throws or
        /// returns true.
        /// </summary>
        public static bool IsValidFileSystemName(string path)
        {
            var entries = path.Split(DirectorySeparator);

            string errorDetails;

            foreach (var entry in entries)
            {
                if (!PathEx.IsValidItemName(entry, out errorDetails))
                {
                    throw new CordovaErrorException(CordovaFileError.Encoding);
                }
            }

            return true;
        }
    }
}
