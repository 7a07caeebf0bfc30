// Stand-in for the project-system base's node of the solution explorer tree (Microsoft.VisualStudioTools.Project.HierarchyNode).
namespace Microsoft.VisualStudioTools.Project
{
    /// <summary>
    /// A node of a project's tree. Only the members that the project's code calls are here.
    /// </summary>
    public abstract class HierarchyNode
    {
    }
}
