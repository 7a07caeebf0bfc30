/*
 * Disconnects a project from the cloud as menu command 292. It is enabled only when the base
 * checks pass and the project is linked. Running it removes the link and then asks a Yes/No
 * question. On Yes, it opens the address read from the remote general settings section.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using Telerik.Ice.Client.Configuration;
using Process = System.Diagnostics.Process;

namespace Telerik.BlackDragon.Client.CloudProjects.Commands
{
    [MenuCommand(292, RequiresAuthentication = true, RequiresActiveSubscription = true, VisibilityBehavior = InteractionItemVisibilityBehavior.HideDisabled)]
    public class RemoveLinkWithCloudCommand : LinkWithCloudCommandBase
    {
        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public IConfigurationService ConfigurationService { get; set; }

        protected override string DefaultCaption
        {
            get { return "Disconnect from Cloud"; }
        }

        protected override void ExecuteCommandForProjectCore(WelmelinProjectNode project)
        {
            // The returned Task is not awaited, so this method returns once the link is removed
            // and the question is shown.
            RemoveCloudLink(project);
        }

        public override bool CanExecute()
        {
            // IsLinkedWithCloud comes from the base class, and both checks must hold.
            return base.CanExecute() && IsLinkedWithCloud;
        }

        private async Task RemoveCloudLink(WelmelinProjectNode project)
        {
            // The link is removed before asking, so answering No still leaves the project
            // disconnected.
            project.RemoveCloudLink();

            var messageResult = await MessageDisplayService.ShowMessage(Resources.DisconnectFromCloudMessage,
                Resources.DisconnectFromCloudCaption, MessageBoxButton.YesNo, NotificationImage.Question);

            if (messageResult == MessageBoxResult.Yes)
            {
                var generalSectionSettings = await ConfigurationService.GetRemoteSectionAsync<IRemoteGeneralSection>();
                // Process.Start with an address hands it to the shell, which opens it with its
                // default handler.
                Process.Start(generalSectionSettings.TapApiAddress);
            }
        }
    }
}
