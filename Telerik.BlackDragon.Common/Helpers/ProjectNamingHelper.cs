using System.IO;

namespace Telerik.BlackDragon.Common.Helpers
{
    public interface IProjectNamingHelper
    {
        AddItemResult ValidateRename(string newUri, IHierarchyHelper node);
    }

    /// <summary>
    /// Checks a rename against the project's tree: the renamed item must be addable at its new
    /// path, and so must each item below it, which moves with it.
    /// </summary>
    public class ProjectNamingHelper : IProjectNamingHelper
    {
        public AddItemResult ValidateRename(string newUri, IHierarchyHelper node)
        {
            var result = node.ValidateAddingUriToHierarchy(newUri);
            if (!result.IsSuccess())
            {
                return result;
            }

            foreach (var child in node.Children)
            {
                var childName = Path.GetFileName(child.GetUri().TrimEnd(Path.DirectorySeparatorChar));
                result = this.ValidateRename(Path.Combine(newUri, childName), child);
                if (!result.IsSuccess())
                {
                    return result;
                }
            }

            return AddItemResult.Success;
        }
    }
}
