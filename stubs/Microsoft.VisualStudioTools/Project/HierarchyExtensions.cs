// Stand-in for the project-system base's ways from a shell hierarchy, a Solution Explorer item or an automation
// project to the project node behind it (Microsoft.VisualStudioTools.Project).
using Microsoft.VisualStudio;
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

        /// <summary>
        /// The automation project of the hierarchy (its root's VSHPROPID_ExtObject), or null when the hierarchy is no project.
        /// </summary>
        public static EnvDTE.Project GetProjectOrDefault(this IVsHierarchy hierarchy)
        {
            object extObject;
            if (hierarchy == null || ErrorHandler.Failed(hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject)))
            {
                return null;
            }

            return extObject as EnvDTE.Project;
        }

        /// <summary>
        /// The automation project a Solution Explorer item stands for, or null for another item.
        /// </summary>
        public static EnvDTE.Project GetProjectOrDefault(this EnvDTE.UIHierarchyItem item)
        {
            return item != null ? item.Object as EnvDTE.Project : null;
        }

        /// <summary>
        /// The project node behind an automation project, or null for a project of another project system.
        /// </summary>
        public static CommonProjectNode GetCommonProject(this EnvDTE.Project project)
        {
            return project != null ? project.Object as CommonProjectNode : null;
        }
    }
}
