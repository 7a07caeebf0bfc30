/*
 * Pairs an item name with the provider that can build its parent node. The parent is created on
 * demand for a given project by passing the stored name to that provider.
 */
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    internal class VirtualNodeEntry
    {
        private readonly string itemName;
        private readonly IVirtualNodeProvider nodeProvider;

        public string ItemName
        {
            get
            {
                return this.itemName;
            }
        }

        public VirtualNodeEntry(string itemName, IVirtualNodeProvider nodeProvider)
        {
            this.itemName = itemName;
            this.nodeProvider = nodeProvider;
        }

        public HierarchyNode GetParentNode(WelmelinProjectNode project)
        {
            return nodeProvider.GetParentNode(project, itemName);
        }
    }
}
