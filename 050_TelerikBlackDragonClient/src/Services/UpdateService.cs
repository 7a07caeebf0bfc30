/*
 * Checks a server for a newer extension build and, on request, downloads the install package and
 * opens it. After composition, OnImportsSatisfied builds the check and install URIs from the
 * configured server address and extension version, and both later calls depend on them.
 * CheckForUpdatesAsync stores the HTTP result in UpdateCheckStatus and then raises
 * CheckForUpdatesCompleted. DownloadVsixAndPromptToInstallAsync downloads to a temp file under a
 * progress dialog and hands the file to the shell.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Diagnostics;
    using System.IO;
    using System.Net.Http;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Client.Core;
    using Telerik.BlackDragon.Client.Properties;
    using Telerik.BlackDragon.Common.ServiceModel.Http;
    using Core = Telerik.Ice.Client.Configuration;
    using Logging;
    using UI.Services;

    [Export(typeof(IUpdateService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class UpdateService : IUpdateService, IPartImportsSatisfiedNotification
    {
        private Uri updateCheckUri;
        private Uri installUri;

        private const string WelmelinVsGalleryUri = "http://visualstudiogallery.msdn.microsoft.com/d486edc5-aae3-4ad9-84c1-578efc0a32ed";
        private const string UpdateCheckUri = "checkupdate/vse";
        private const string InstallRelativeUri = "install/vse";

        public event EventHandler CheckForUpdatesCompleted;

        public UpdateCheckStatus UpdateCheckStatus { get; private set; }

        [Import]
        public Core.IConfigurationService ConfigurationService { get; set; }

        [Import]
        public IRemoteFileHelper RemoteFileHelper { get; set; }

        [Import]
        public INotificationService NotificationService { get; set; }

        [Import]
        public IProgressMonitor ProgressMonitor { get; set; }

        [Import]
        public IProgressDialogService ProgressDialogService { get; set; }

        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public void OnImportsSatisfied()
        {
            // This runs once, after MEF has set every import, so ConfigurationService is available
            // here. The version query lets the server answer for this exact build.
            var address = new Uri(this.ConfigurationService.GeneralSection.ServerAddress);
            this.updateCheckUri = new Uri(string.Format("{0}/{1}?version={2}",
                address,
                UpdateCheckUri,
                VersionHelper.ExtensionVersion));
            this.installUri = new Uri($"{address}/{InstallRelativeUri}");
        }

        public Task DownloadVsixAndPromptToInstallAsync()
        {
            return this.DownloadVsixAndPromptToInstallCoreAsync();
        }

        public async Task<bool> CheckForUpdatesAsync()
        {
            // On Visual Studio major version 10 the server is never contacted: the status becomes
            // up to date, false is returned and CheckForUpdatesCompleted is not raised.
            if (VSEnvironment.VisualStudioVersion.MajorVersion == 10)
            {
                this.UpdateCheckStatus = UpdateCheckStatus.UpToDate;
                return false;
            }
            else
            {
                await this.CheckForUpdatesCoreAsync();
                this.RaiseCheckForUpdatesCompleted();
            }

            return this.HasUpdates();
        }

        private async Task DownloadVsixAndPromptToInstallCoreAsync()
        {
            // A random name under the temp folder avoids clashing with earlier downloads. The
            // .vsix extension lets the shell pick the handler registered for that type.
            string tempFile = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".vsix");
            using (IInteractiveTaskDescriptor downloadTask = this.ProgressMonitor.BeginDeterminateTask("AppBuilder Update Download"))
            {
                this.ProgressDialogService.ShowDialog(downloadTask);

                // The continuation is marshalled back to the synchronization context, so starting
                // the process or pushing the notification happens there. The progress reporter and
                // cancellation token come from the dialog task.
                await this.RemoteFileHelper.DownloadFileAsync(this.installUri, tempFile, downloadTask.AsIProgress(), downloadTask.CancellationToken)
                    .ContinueOnSynchronizationContextWith(t => this.OnVsixFileDownloaded(downloadTask, t, tempFile));
            }
        }

        private void OnVsixFileDownloaded(IInteractiveTaskDescriptor downloadTaskDescriptor, Task downloadVsixFileTask, string downloadedFile)
        {
            downloadTaskDescriptor.Dispose();

            // A cancelled download matches neither branch, so it ends silently once the progress
            // task is disposed.
            if (downloadVsixFileTask.Status == TaskStatus.RanToCompletion)
            {
                Process.Start(downloadedFile);
            }
            else if (downloadVsixFileTask.IsFaulted)
            {
                this.Logger.LogException(downloadVsixFileTask.Exception);

                this.NotificationService.Push("Cannot Download AppBuilder Update", Resources.UpdateDownloadFailed, NotificationImage.Warning, () => Process.Start(WelmelinVsGalleryUri));
            }
        }

        private async Task CheckForUpdatesCoreAsync()
        {
            this.UpdateCheckStatus = UpdateCheckStatus.InProgress;

            try
            {
                using (HttpClient updateCheckClient = this.HttpClientFactory.CreateHttpClient())
                {
                    string responseContent = await updateCheckClient.GetStringAsync(this.updateCheckUri);
                    string isUpdateAvailable = responseContent;
                    // The body must be a boolean literal such as true or false, in any case and
                    // with surrounding whitespace allowed. Anything else throws FormatException
                    // and lands in the catch.
                    this.UpdateCheckStatus = bool.Parse(isUpdateAvailable) ?
                        UpdateCheckStatus.UpdatesAvailable :
                        UpdateCheckStatus.UpToDate;
                }
            }
            catch (Exception ex)
            {
                this.Logger.LogException(ex);
                // Any failure, from the network or from parsing, is logged and treated as no
                // update, so a failed check never offers an install.
                this.UpdateCheckStatus = UpdateCheckStatus.UpToDate;
            }
        }

        private void RaiseCheckForUpdatesCompleted()
        {
            // Copying the delegate first means that a handler removed between the null check and
            // the call cannot cause a NullReferenceException.
            var eventHandler = this.CheckForUpdatesCompleted;

            if (eventHandler != null)
            {
                eventHandler(this, EventArgs.Empty);
            }
        }
    }
}
