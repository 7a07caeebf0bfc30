/*
 * Project tree node for tsconfig.json. Its Guid attribute is built from its own Guid constant; the
 * node stays visible and editable but refuses renames.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
	[Guid(TsConfigNode.Guid)]
    public class TsConfigNode : CommonFileNode
    {
        public const string Guid = "9724D572-68F9-4C44-A8A3-29636571A90A";

        public const string TsConfigFileName = @"tsconfig.json";

        public TsConfigNode(CommonProjectNode root, ProjectElement element)
            : base(root, element)
        {
            // Unlike ReferencesDtsNode, this node is both writable and shown in the tree.
            IsReadOnly = false;
            IsVisible = true;
        }

        public override bool RenameDocument(string oldName, string newName)
        {
            // This file must not be renamed
            return false;
        }
    }
}
