/*
 * Folder node captioned "Plugins" in the project hierarchy, built from a project element, with its
 * own type GUID, context menu, icons and sort priority. It cannot be renamed and contributes
 * nothing to the clipboard. The property browser shows VirtualNodeProperties for it, so its folder
 * name and path come from the node's caption and moniker.
 */
using System;
using System.ComponentModel.Design;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Identifiers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Guid(PluginsContainerNodeGuid)]
    public class PluginsContainerNode : CommonFolderNode
    {
        public const string PluginsContainerNodeGuid = "9D431FA4-EB99-4B7A-87ED-9AE21D388DB3";
        public override string Caption
        {
            get { return "Plugins"; }
        }

        public override Guid ItemTypeGuid
        {
            // Parsed from the same constant as the Guid attribute, so both stay in step.
            get { return new Guid(PluginsContainerNodeGuid); }
        }

        public override CommandID MenuCommand { get; } = WelmelinMenuIdentifiers.PluginsContainerContextMenu;

        public override int SortPriority
        {
            // 449 sits one below PropertiesNode's 450, keeping the two apart when nodes are
            // ordered by priority.
            get { return 449; }
        }

        protected override int ImageIndex
        {
            // Closed and open icons are consecutive entries past CommonProjectNode.ImageOffset:
            // offset + 2 here, offset + 3 when open.
            get { return CommonProjectNode.ImageOffset + 2; }
        }

        protected override bool CanRename
        {
            get { return false; }
        }

        protected override NodeProperties CreatePropertiesObject()
        {
            return new VirtualNodeProperties(this);
        }

        protected override int OpenImageIndex
        {
            get { return CommonProjectNode.ImageOffset + 3; }
        }

        protected override string PrepareSelectedNodesForClipBoard()
        {
            // Null means this node adds no data when selected nodes are copied or cut.
            return null;
        }

        public PluginsContainerNode(CommonProjectNode project, ProjectElement element) : base(project, element)
        {
        }
    }
}
