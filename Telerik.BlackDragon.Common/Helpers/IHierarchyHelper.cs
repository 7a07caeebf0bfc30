using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Helpers
{
    /// <summary>
    /// A node of a project's item tree, as the naming rules see it.
    /// </summary>
    public interface IHierarchyHelper
    {
        IHierarchyHelper Parent { get; }

        IEnumerable<IHierarchyHelper> Children { get; }

        /// <summary>
        /// True for a node that groups items without a folder on disk.
        /// </summary>
        bool IsVirtual { get; }

        string GetUri();

        AddItemResult ValidateAddingUriToHierarchy(string newUri);
    }
}
