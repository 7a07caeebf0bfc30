/*
 * Gives the publish menu a fixed id and caption, plus a per-project caption. For example, if the
 * project file name is "App", the caption is "&Publish App"; the ampersand marks the access key.
 */
using Telerik.BlackDragon.Client.WelmelinProject;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;

namespace Telerik.BlackDragon.Client.Menus
{
    public class PublishMenu : IProjectDependentNameMenu
    {
        public int MenuId
        {
            get
            {
                return 8201;
            }
        }

        public string DefaultCaption
        {
            get
            {
                return "&Publish";
            }
        }

        public string GetCaptionForProject(WelmelinProjectNode project)
        {
            return string.Format("&Publish {0}", project.GetProjectFileName());
        }
    }
}
