using System.ComponentModel.Composition;
using EnvDTE80;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    /// <summary>
    /// InheritedExport exports every implementing class to MEF without needing its own Export
    /// attribute. Keep GetParentName, CanCreateParentNode and GetParentNode consistent for the same
    /// itemName.
    /// </summary>
    [InheritedExport]
    public interface IVirtualNodeProvider
    {
        /// <summary>
        /// A nodeprovider with higher priority will be used first if multiple node providers can handle a project type.
        /// </summary>
        int Priority { get; }

        /// <summary>
        /// Gets the name of the parent folder virtual node.
        /// </summary>
        string GetParentName(WelmelinProjectNode project, string itemName);

        /// <summary>
        /// Determines wether the item has a parent that can be created.
        /// </summary>
        bool CanCreateParentNode(WelmelinProjectNode project, string itemName);

        /// <summary>
        /// Creates the construct to hold the parent folder. If it exists, it should return it instead.
        /// </summary>
        HierarchyNode GetParentNode(WelmelinProjectNode project, string itemName);
    }
}
