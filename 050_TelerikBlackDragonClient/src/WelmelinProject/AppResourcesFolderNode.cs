/*
 * Project folder node for app resources that adds nothing to its base folder node.
 */
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public class AppResourcesFolderNode : FolderNode
    {
        public AppResourcesFolderNode(CommonProjectNode project, ProjectElement element)
            : base(project,element)
        {
		}
    }
}
