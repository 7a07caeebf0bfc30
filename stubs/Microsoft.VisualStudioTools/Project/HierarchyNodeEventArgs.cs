// Stand-in for the project-system base's event data of a node added to, changed in or removed from a project's tree
// (Microsoft.VisualStudioTools.Project.HierarchyNodeEventArgs).
using System;

namespace Microsoft.VisualStudioTools.Project
{
    public class HierarchyNodeEventArgs : EventArgs
    {
        public HierarchyNodeEventArgs(HierarchyNode child)
        {
            this.Child = child;
        }

        /// <summary>
        /// The node that was added, changed or removed.
        /// </summary>
        public HierarchyNode Child { get; }
    }
}
