// Stand-in for the project-system base's project node with common file handling (Microsoft.VisualStudioTools.Project.CommonProjectNode).
namespace Microsoft.VisualStudioTools.Project
{
    public abstract class CommonProjectNode : ProjectNode
    {
    }
}
