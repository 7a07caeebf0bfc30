/*
 * Finds a package's name and version by scanning the first kendo.*.js file found anywhere under a
 * folder for a header line that matches the version pattern.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace Telerik.BlackDragon.Common.Data.KendoService
{
    public static class KendoPackageVersionHelper
    {
        /// <summary>
        /// Matches a line like "* Sample Pack v1.2.3", giving Name "Sample Pack" and Version
        /// "1.2.3"; the version part may also be empty.
        /// </summary>
        private static readonly Regex kendoVersionRegex = new Regex(@"\* (?<Name>[A-Za-z ]*) v(?<Version>[0-9\.]*)", RegexOptions.Compiled);

        public static KendoPackageData GetCurrentVersion(string kendoFolderPath)
        {
            var kendoFilePath = GetKendoFilePath(kendoFolderPath);

            // A null path (no matching file) and an empty path (missing folder) both skip reading
            // and lead to a null result.
            if (!string.IsNullOrEmpty(kendoFilePath))
            {
                using (var sr = File.OpenText(kendoFilePath))
                {
                    // Stops at the first matching line; if no line in the file matches, null is
                    // returned.
                    while (!sr.EndOfStream)
                    {
                        var versionMatch = kendoVersionRegex.Match(sr.ReadLine());

                        if (versionMatch.Success)
                        {
                            return new KendoPackageData
                            {
                                Name = versionMatch.Groups["Name"].Value,
                                Version = versionMatch.Groups["Version"].Value
                            };
                        }
                    }
                }
            }

            return null;
        }

        private static string GetKendoFilePath(string kendoFolderPath)
        {
            if (Directory.Exists(kendoFolderPath))
            {
                return Directory.EnumerateFiles(kendoFolderPath, "kendo.*.js", SearchOption.AllDirectories).FirstOrDefault();
            }

            return string.Empty;
        }
    }
}
