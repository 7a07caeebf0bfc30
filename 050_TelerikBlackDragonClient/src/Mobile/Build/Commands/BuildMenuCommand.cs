/*
 * Registers menu command 258 and flags it as needing authentication and an active subscription.
 * Its caption embeds the project's file name, and the & marks B as the menu access key.
 */
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudioTools.Project;
using System.Windows;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Services;
using Color = System.Drawing.Color;

namespace Telerik.BlackDragon.Client.Mobile.Build.Commands
{
    [MenuCommand(258, RequiresAuthentication = true, RequiresActiveSubscription = true)]
    public class BuildMenuCommand : BuildMenuCommandBase
    {
        protected override string GetCaptionForProject(WelmelinProjectNode project)
        {
            return string.Format("&Build {0} in Cloud", project.GetProjectFileName());
        }
    }
}
