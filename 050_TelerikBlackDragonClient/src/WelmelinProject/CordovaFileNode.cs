/*
 * A read-only project file node that refuses to be excluded, cut or renamed and puts nothing on
 * the clipboard. QueryStatusOnNode marks Exclude From Project and Cut as not supported and rejects
 * commands from any other command group outright. Remaining commands from the two standard command
 * sets go to the base class. RenameDocument reports failure, and clipboard preparation yields
 * null.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Guid(CordovaFileNodeGuid)]
    public class CordovaFileNode : FileNode
    {
        public const string CordovaFileNodeGuid = "87555691-BD75-4EE4-92BE-99B87473AB6A";

        public CordovaFileNode(ProjectNode root, ProjectElement element)
            : base(root, element)
        {
            // Set once in the constructor, so every instance is read-only from creation.
            this.IsReadOnly = true;
        }

        public override int QueryStatusOnNode(Guid cmdGroup, uint cmd, IntPtr pCmdText, ref QueryStatusResult result)
        {
            // Flags are OR-ed into result rather than assigned, so flags the caller already set
            // are kept.
            if (cmdGroup == VsMenus.guidStandardCommandSet2K)
            {
                var cmdId = (VSConstants.VSStd2KCmdID)cmd;
                if (cmdId == VSConstants.VSStd2KCmdID.EXCLUDEFROMPROJECT)
                {
                    result |= QueryStatusResult.NOTSUPPORTED;
                    // Returning S_OK after adding NOTSUPPORTED answers the query here, so the base
                    // class never gets a chance to enable Exclude From Project.
                    return VSConstants.S_OK;
                }
            }
            else if (cmdGroup == VsMenus.guidStandardCommandSet97)
            {
                var cmdId = (VSConstants.VSStd97CmdID)cmd;
                if (cmdId == VSConstants.VSStd97CmdID.Cut)
                {
                    result |= QueryStatusResult.NOTSUPPORTED;
                    // Cut is handled the same way and never reaches the base class.
                    return VSConstants.S_OK;
                }
            }
            else
            {
                // Any command outside the two standard sets returns OLECMDERR_E_NOTSUPPORTED
                // without reaching the base class.
                return OleConstants.OLECMDERR_E_NOTSUPPORTED;
            }

            // Reached only by commands in the two standard sets other than Exclude From Project
            // and Cut.
            return base.QueryStatusOnNode(cmdGroup, cmd, pCmdText, ref result);
        }

        /// <summary>
        /// Returning false reports the rename as not done, so the file keeps its name.
        /// </summary>
        public override bool RenameDocument(string oldName, string newName)
        {
            // prevent renaming
            return false;
        }

        protected override string PrepareSelectedNodesForClipBoard()
        {
            // Returns null in place of the base class's clipboard text for the selected nodes.
            return null;
        }
    }
}
