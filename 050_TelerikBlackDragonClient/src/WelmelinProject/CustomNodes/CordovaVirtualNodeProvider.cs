/*
 * Groups the Cordova script file under a Cordova group node. It reuses the device-platform target
 * handler inherited from the multi-platform provider and accepts only names that match once a
 * target is stripped.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    using System;
    using Microsoft.VisualStudioTools.Project;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.Settings;

    internal class CordovaVirtualNodeProvider : MultiPlatformVirtualNodeProvider
    {
        public override int Priority
        {
            get
            {
                return 10;
            }
        }

        public override bool CanCreateParentNode(WelmelinProjectNode project, string itemName)
        {
            // An item qualifies only when TryStripTarget succeeds and its output equals the
            // Cordova script name, ignoring case. Names with no strippable target are rejected.
            var handler = GetTargetHandler(project);
            string fileName;
            if (handler.TryStripTarget(itemName, out fileName))
            {
                return string.Equals(fileName, CordovaFileGroupNode.CordovaJSFileName, StringComparison.OrdinalIgnoreCase);
            }

            return false;
        }

        protected override HierarchyNode CreateParentNode(WelmelinProjectNode project, string itemName)
        {
            // The item name is not used here: whatever name is passed, the group node is built
            // from the project alone.
            return new CordovaFileGroupNode(project);
        }
    }
}
