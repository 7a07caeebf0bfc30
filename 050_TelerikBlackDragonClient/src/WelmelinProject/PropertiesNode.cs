/*
 * Hierarchy node with a localized "Properties" caption that opens the project's settings window.
 * Its OpenProperties menu command and its default action both call ProjectMgr.OpenSettingsWindow.
 * Every other command falls through to the base handler. It has a fixed type GUID, icon, sort
 * priority and context menu, and shows no state icon.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using System;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using ErrorHandler = Microsoft.VisualStudio.ErrorHandler;
using VSConstants = Microsoft.VisualStudio.VSConstants;
using Telerik.BlackDragon.Client.Identifiers;
using Telerik.BlackDragon.Client.Properties;
using Telerik.SelnoRex;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Guid(PropertiesNodeGuid)]
    public class PropertiesNode : HierarchyNode
    {
        public const string PropertiesNodeGuid = "2CA3DBE6-727D-4AF0-83C7-EC22637B249E";

        public PropertiesNode(ProjectNode project)
            : base(project)
        {
        }

        /// <summary>
        /// Url mirrors the caption, so the node has no file path of its own.
        /// </summary>
        public override string Url { get { return Caption; } }
        public override string Caption
        {
            get { return Resources.Properties; }
        }

        public override System.Guid ItemTypeGuid
        {
            get { return new Guid(PropertiesNodeGuid); }
        }

        protected override int ImageIndex
        {
            // A fixed image index, not shifted by CommonProjectNode.ImageOffset as the folder
            // nodes' indices are.
            get { return 46; }
        }

        public override int SortPriority
        {
            // 450 is one above PluginsContainerNode's 449 when nodes are ordered by priority.
            get { return 450; }
        }

        public override CommandID MenuCommand { get; } = WelmelinMenuIdentifiers.PropertiesContextMenu;

        public override VsStateIcon StateIconIndex
        {
            // No state icon is drawn beside the node.
            get { return VsStateIcon.STATEICON_NOSTATEICON; }
        }

        public override int ExecCommandOnNode(Guid cmdGroup, uint cmd, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
        {
            // IsEqualTo matches both the command group GUID and the command id, with cmd cast to
            // int for the comparison. Returning S_OK marks the command handled, so the base
            // handler never sees it.
            if (WelmelinMenuIdentifiers.OpenPropertiesCommand.IsEqualTo(cmdGroup, (int)cmd))
            {
                ProjectMgr.OpenSettingsWindow();
                return VSConstants.S_OK;
            }

            return base.ExecCommandOnNode(cmdGroup, cmd, nCmdexecopt, pvaIn, pvaOut);
        }

        protected override void DoDefaultAction()
        {
            // Same action as the OpenProperties command, so both routes end in the settings
            // window.
            ProjectMgr.OpenSettingsWindow();
        }
    }
}
