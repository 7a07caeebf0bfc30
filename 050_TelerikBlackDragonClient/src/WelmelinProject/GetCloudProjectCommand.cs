/*
 * Menu command 338, marked as needing authentication and an active subscription, opens the
 * GetCloudProjectDialog through the imported dialog service.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Commands;
using Telerik.BlackDragon.Client.WelmelinProject.Views;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [MenuCommand(338, RequiresAuthentication = true, RequiresActiveSubscription = true)]
    public class GetCloudProjectCommand : MenuCommandBase
    {
        [Import]
        public IDialogService DialogService { get; set; }

        public override string GetCaption()
        {
            return Properties.Resources.GetCloudProjectCommand;
        }

        public override void Execute()
        {
            // The returned task is not awaited, so Execute returns without waiting for the dialog
            // to close.
            DialogService.ShowDialogAsync<GetCloudProjectDialog>("MainWindow");
        }
    }
}
