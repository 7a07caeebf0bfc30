/*
 * Supports cloning cloud apps by finding remote URLs and running the clone dialogs. URL lookups go
 * to the local or remote version control service. The local lookup walks up the folder tree from a
 * file. Each dialog method fills in the dialog's view model, then turns the dialog's Closed event
 * into a task. That task completes with the dialog result and the chosen path or application.
 */
namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    using System.ComponentModel.Composition;
    using System.IO;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Client.CloudProjects.ViewModels;
    using Telerik.BlackDragon.Client.CloudProjects.Views;
    using Telerik.BlackDragon.Client.Modules.VersionControl.Services;
    using Telerik.BlackDragon.Common.Data;
    using Telerik.BlackDragon.Common.Data.VersionControlService;

    [Export(typeof(ICloudAppCloneService))]
    internal class CloudAppCloneService : ICloudAppCloneService
    {
        [Import]
        public IDialogService DialogService { get; set; }

        [Import]
        public ILocalVersionControlService LocalService { get; set; }

        [Import]
        public IRemoteVersionControlService RemoteService { get; set; }

        public async Task<string> GetLocalCloneUrlAsync(string filePath)
        {
            // The walk starts at the file and moves to each parent folder, returning the first
            // non-empty remote it finds. Path.GetDirectoryName gives null at a root, which ends
            // the loop. For example, C:\a\b.txt checks C:\a\b.txt, then C:\a, then C:\, and
            // returns null if none has a remote.
            while (!string.IsNullOrEmpty(filePath))
            {
                string remoteUrl = await this.LocalService.GetRemoteAsync(filePath).OnDefaultScheduler();
                if (!string.IsNullOrEmpty(remoteUrl))
                {
                    return remoteUrl;
                }

                filePath = Path.GetDirectoryName(filePath);
            }

            return null;
        }

        public Task<string> GetRemoteCloneUrlAsync(ApplicationInfo applicationInfo)
        {
            return this.RemoteService.GetRemoteAsync(applicationInfo);
        }

        public Task<CloudAppCloneLocalResult> ShowCloneLocalDialogAsync(string filePath, string remoteUrl)
        {
            var taskSource = new TaskCompletionSource<CloudAppCloneLocalResult>();

            // The task from ShowDialogAsync is not awaited here. The returned task completes only
            // from the Closed handler below, so it stays pending until the dialog closes.
            this.DialogService.ShowDialogAsync<CloudAppCloneLocalDialog>(cloneDialog =>
            {
                var viewModel = cloneDialog.ViewModel;

                viewModel.FilePath = filePath;
                viewModel.RemoteUrl = remoteUrl;
                viewModel.ShouldClone = true;

                // The view model is read when the dialog closes, so the result carries any path
                // the user edited.
                cloneDialog.Closed += (sender, eventArgs) =>
                {
                    var result = new CloudAppCloneLocalResult(viewModel.DialogResult, viewModel.FilePath);
                    // TrySetResult does not throw if Closed fires more than once, whereas
                    // SetResult would.
                    taskSource.TrySetResult(result);
                };
            });

            return taskSource.Task;
        }

        public Task<CloudAppCloneRemoteResult> ShowCloneRemoteDialogAsync(ApplicationCloneData cloneData, string remoteUrl)
        {
            var tasksSource = new TaskCompletionSource<CloudAppCloneRemoteResult>();

            this.DialogService.ShowDialogAsync<CloudAppCloneRemoteDialog>(cloneDialog =>
            {
                var viewModel = cloneDialog.ViewModel;

                viewModel.CloneData = cloneData;
                viewModel.RemoteUrl = remoteUrl;
                viewModel.ShouldClone = true;

                cloneDialog.Closed += (sender, eventArgs) =>
                {
                    // ApplicationData may be null, and HasApplication on the result reports that.
                    var result = new CloudAppCloneRemoteResult(viewModel.DialogResult, viewModel.ApplicationData);
                    tasksSource.TrySetResult(result);
                };
            });

            return tasksSource.Task;
        }
    }
}
