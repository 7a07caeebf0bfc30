/*
 * Hidden menu command that asks the update service whether a newer version exists and pushes a
 * notification with the answer. If an update is found, the notification carries an action that
 * downloads the VSIX and prompts to install it; otherwise it only reports that the extension is up
 * to date.
 */
using Telerik.BlackDragon.Client.Properties;
using Telerik.BlackDragon.Client.Services;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.ComponentModel;

namespace Telerik.BlackDragon.Client.Commands
{
    using CommandModel;

    [MenuCommand(321, VisibilityBehavior = InteractionItemVisibilityBehavior.Hidden)]
    internal sealed class CheckForUpdatesCommand : MenuCommandBase
    {
        [Import]
        public IUpdateService UpdateService { get; set; }

        [Import]
        public INotificationService NotificationService { get; set; }

        /// <summary>
        /// Because this is async void, Execute returns to its caller at the first await, and any
        /// exception thrown by the check is raised on the captured context rather than returned to
        /// the caller.
        /// </summary>
        public override async void Execute()
        {
            var updateAvailable = await UpdateService.CheckForUpdatesAsync();

            if (updateAvailable)
            {
                NotificationService.Push(Resources.UpdatesAvailableTitle, Resources.UpdateAvailable,
                    Core.NotificationImage.BlackDragon,
                    () => UpdateService.DownloadVsixAndPromptToInstallAsync());
            }
            else
            {
                NotificationService.Push(Resources.AppBuilder, Resources.UpToDate, Core.NotificationImage.BlackDragon);
            }
        }
    }
}
