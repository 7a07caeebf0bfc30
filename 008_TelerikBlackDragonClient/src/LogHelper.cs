using System;
using System.IO;
using Telerik.BlackDragon.Client.Controllers;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client
{
    /// <summary>
    /// Helps build the log file path.
    /// </summary>
    public static class LogHelper
    {
        /// <summary>
        /// Creates a file name for the log.
        /// </summary>
        /// <param name="logPrefix">Title prefix for the log file.</param>
        /// <returns>The created file name.</returns>
        public static string CreateLogFileName(string logPrefix)
        {
            // The time stamp goes through ReplaceInvalidChars because it can contain characters
            // that are invalid in file names. Second-level or coarser stamps can give two logs
            // with the same prefix the same name.
            string logFileName = string.Format("{0}-{1}.log", logPrefix, PathEx.ReplaceInvalidChars(DateTimeExtensions.GetTimeStamp(DateTime.Now), '-'));
            // Only the path is built here; the Logs folder is not created.
            string directoryPath = Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, "Logs");
            return Path.Combine(directoryPath, logFileName);
        }
    }
}
