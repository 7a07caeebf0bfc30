// Stand-in for the project-system base's way from a shell hierarchy to the project node behind it
// (Microsoft.VisualStudioTools.Project): the node is the hierarchy object itself.
using Microsoft.VisualStudio.Shell.Interop;

namespace Microsoft.VisualStudioTools.Project
{
    public static class HierarchyExtensions
    {
        /// <summary>
        /// The project node of the given type behind the hierarchy, or null for another project.
        /// </summary>
        public static T GetProjectNode<T>(this IVsHierarchy hierarchy)
            where T : ProjectNode
        {
            return hierarchy as T;
        }
    }
}
