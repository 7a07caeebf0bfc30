/*
 * Project tree node for the references declaration file named by ReferencesDtsFileName. The node
 * is hidden and read-only, and every rename request is refused.
 */
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    public class ReferencesDtsNode : CommonFileNode
    {
        public const string Guid = "7384FBF7-377B-423F-A29B-E11B0743BFDA";

        public const string ReferencesDtsFileName = @".abreferences.d.ts";

        public ReferencesDtsNode(CommonProjectNode root, ProjectElement element)
            : base(root, element)
        {
            // These flags are set in the constructor, so every instance starts hidden and
            // read-only whatever the project element holds.
            IsReadOnly = true;
            IsVisible = false;
        }

        public override bool RenameDocument(string oldName, string newName)
        {
            // This file must not be renamed
            return false;
        }
    }
}
