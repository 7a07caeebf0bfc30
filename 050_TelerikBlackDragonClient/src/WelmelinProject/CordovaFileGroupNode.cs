/*
 * Project hierarchy node for a single virtual folder captioned with the cordova.js file name. Its
 * type GUID, context menu and icons are fixed. It refuses exclusion from the project and offers no
 * editable label.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Identifiers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [Guid(CordovaFileGroupNodeGuid)]
    public class CordovaFileGroupNode : VirtualFolderNode
    {
        /// <summary>
        /// ItemTypeGuid parses this same constant, so the node's type GUID and the class's Guid
        /// attribute always match.
        /// </summary>
        public const string CordovaFileGroupNodeGuid = "44986AEA-A8CF-47E7-96F0-ED135C61E429";
        public static readonly String CordovaJSFileName = "cordova.js";

        public CordovaFileGroupNode(ProjectNode projectNode) : base(projectNode)
        {
        }

        public override System.ComponentModel.Design.CommandID MenuCommand { get; }= WelmelinMenuIdentifiers.CordovaContextMenu;

        public override string Caption
        {
            get { return CordovaJSFileName; }
        }

        protected override int ImageIndex
        {
            get
            {
                // Excluded nodes use fixed indices from the start of the image list, while
                // included nodes are shifted by CommonProjectNode.ImageOffset.
                if (IsExcluded)
                {
                    return 9;
                }
                
                return CommonProjectNode.ImageOffset + 8; 
            }
        }

        protected override int OpenImageIndex
        {
            get
            {
                // Same split as ImageIndex, one index further on for the open state.
                if (IsExcluded)
                {
                    return 10;
                }
                return CommonProjectNode.ImageOffset + 9; 
            }
        }

        protected override int ExcludeFromProjectOverride()
        {
            // Answers the exclude command with OLECMDERR_E_NOTSUPPORTED instead of removing the
            // node.
            return OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }

        public override Guid ItemTypeGuid
        {
            get { return new Guid(CordovaFileGroupNodeGuid); }
        }

        public override string GetEditLabel()
        {
            // A null edit label leaves nothing to edit, so the caption is not offered for in-place
            // renaming.
            return null;
        }
    }
}
