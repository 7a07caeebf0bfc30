namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// A project in a solution tree as the server lists it: its place in the solution and its items, folders
    /// included.
    /// </summary>
    public class ProjectData : IWorkspaceItemData
    {
        public string Name { get; set; }

        public string Framework { get; set; }

        public string RelativePath { get; set; }

        public IEnumerable<ProjectItemInfo> Items { get; set; }

        /// <summary>
        /// The project's properties as the server keeps them, e.g. "ProjectGuid".
        /// </summary>
        public IDictionary<string, string> Properties { get; set; }
    }
}
