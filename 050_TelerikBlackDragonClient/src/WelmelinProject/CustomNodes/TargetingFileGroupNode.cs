using Microsoft.VisualStudio;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    /// <summary>
    /// Groups the targeted variants of one file (for example "app.ios.js" and "app.android.js"
    /// under "app.js"). No folder on disk stands behind it, so it can be neither renamed nor
    /// excluded.
    /// </summary>
    public class TargetingFileGroupNode : VirtualFolderNode
    {
        private readonly string itemName;

        public TargetingFileGroupNode(ProjectNode projectNode, string itemName)
            : base(projectNode)
        {
            this.itemName = itemName;
        }

        public override string Caption
        {
            get { return this.itemName; }
        }

        public override string GetEditLabel()
        {
            return null;
        }

        protected override int ExcludeFromProjectOverride()
        {
            return OleConstants.OLECMDERR_E_NOTSUPPORTED;
        }
    }
}
