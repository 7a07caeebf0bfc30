namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudioTools.Project;

    /// <summary>
    ///  Changes from UI are not supported (mostly bugs). Remove the node completely.
    /// </summary>
    [Guid("AB03FDA9-61F2-405B-B57A-5A679EA2AD1A")]
    public class JsonProjFileNode : CommonFileNode
    {
        /// <summary>
        /// Read-only and hidden, so the JSON project file cannot be edited or seen in the project
        /// tree.
        /// </summary>
        public JsonProjFileNode(CommonProjectNode root, ProjectElement element)
            : base(root, element)
        {
            this.IsReadOnly = true;
            this.IsVisible = false;
        }

        /// <summary>
        /// Returning false refuses renames of the JSON project file.
        /// </summary>
        public override bool RenameDocument(string oldName, string newName)
        {
            return false;
        }
    }
}
