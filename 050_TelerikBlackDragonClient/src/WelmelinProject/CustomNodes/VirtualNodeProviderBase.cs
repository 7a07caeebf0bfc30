/*
 * Base class for providers that group a file under a parent node named after the file with its
 * target part stripped. Each derived provider supplies the ITargetHandler that recognises and
 * strips targets. A provider may also replace the default TargetingFileGroupNode parent.
 */
using System.IO;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    internal abstract class VirtualNodeProviderBase : IVirtualNodeProvider
    {
        public abstract int Priority
        {
            get;
        }

        protected abstract ITargetHandler GetTargetHandler(WelmelinProjectNode project);

        public string GetParentName(WelmelinProjectNode project, string itemName)
        {
            var targetHandler = this.GetTargetHandler(project);

            // Only the file name is used, so for "www/index.html" the handler sees "index.html"
            // and directory parts never reach the parent name.
            var filename = Path.GetFileName(itemName);
            var parentName = targetHandler.StripTarget(filename);

            return parentName;
        }

        public virtual bool CanCreateParentNode(WelmelinProjectNode project, string itemName)
        {
            var targetHandler = this.GetTargetHandler(project);

            return targetHandler.IsTarget(itemName);
        }

        public HierarchyNode GetParentNode(WelmelinProjectNode project, string itemName)
        {
            var fileName = Path.GetFileName(itemName);
            var parentName = this.GetParentName(project, fileName);

            return this.CreateParentNode(project, parentName);
        }

        /// <summary>
        /// Builds a new node on every call from the stripped parent name, not from the original
        /// item name.
        /// </summary>
        protected virtual HierarchyNode CreateParentNode(WelmelinProjectNode project, string itemName)
        {
            return new TargetingFileGroupNode(project, itemName);
        }
    }
}
