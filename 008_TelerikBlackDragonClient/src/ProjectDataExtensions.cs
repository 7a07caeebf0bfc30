/*
 * Lists the identifiers of a project's items whose type does not match the Folder constant under
 * EqualsOrdinalIgnoreCase. The query is lazy, so Items is read each time the result is enumerated.
 */
namespace Telerik.BlackDragon.Client
{
    using System.Collections.Generic;
    using System.Linq;

    using Telerik.BlackDragon.Common.Data;

    public static class ProjectDataExtensions
    {
        private const string FolderType = "Folder";

        public static IEnumerable<string> GetFilePaths(this ProjectData projectData)
        {
            return projectData.Items.Where(c => !c.Type.EqualsOrdinalIgnoreCase(FolderType)).Select(c => c.Identifier);
        }
    }
}
