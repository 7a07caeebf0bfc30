using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
    public static partial class ProjectExtensions
    {
        private const string ProjectFileName = ".abproject";

        /// <summary>
        /// The project's JSON files in its folder for the given configurations: ".abproject" for the
        /// null base configuration and ".&lt;configuration&gt;.abproject" for each named one.
        /// </summary>
        private static IEnumerable<FileSystemReference> GetCurrentProjectFiles(IProject project, IEnumerable<string> configurations)
        {
            return configurations
                .Select(configuration => configuration == null ? ProjectFileName : "." + configuration.ToLowerInvariant() + ProjectFileName)
                .Select(fileName => project.FileSystemReference.CreateCombinedFilePath(fileName))
                .ToArray();
        }
    }
}
