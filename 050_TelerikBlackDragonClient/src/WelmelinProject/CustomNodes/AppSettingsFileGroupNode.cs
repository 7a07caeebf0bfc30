using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject.CustomNodes
{
    /// <summary>
    /// Groups the per-configuration variants of a JSON settings file.
    /// </summary>
    public class AppSettingsFileGroupNode : TargetingFileGroupNode
    {
        public AppSettingsFileGroupNode(ProjectNode projectNode, string itemName)
            : base(projectNode, itemName)
        {
        }
    }
}
