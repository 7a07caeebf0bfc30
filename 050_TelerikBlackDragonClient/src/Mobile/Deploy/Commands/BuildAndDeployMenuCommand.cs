/*
 * A menu command for the project types in its attribute, flagged as needing an active subscription
 * and authentication. It only supplies the caption: a project file name Foo gives "Build Foo and
 * &Deploy", where & marks D as the access key.
 */
namespace Telerik.BlackDragon.Client.Mobile.Deploy.Commands
{
    using Telerik.BlackDragon.Client.Commands;
    using Telerik.BlackDragon.Client.WelmelinProject;
    using Telerik.BlackDragon.Client.Project;

    [ProjectType("070bcb52-5a75-4f8c-a973-144af0eafcc9", "f0a65104-d4f4-4012-b799-f612d75820f6")]
    [MenuCommand(259, RequiresActiveSubscription = true, RequiresAuthentication = true)]
    public class BuildAndDeployMenuCommand : BuildAndDeployMenuCommandBase
    {
        protected override string GetCaptionForProject(WelmelinProjectNode projectNode)
        {
            var projectName = projectNode.GetProjectFileName();
            return string.Format("Build {0} and &Deploy", projectName);
        }
    }
}
