/*
 * Backs a conflict-resolution view in which each file difference can be opened in the diff
 * service, comparing the local file with its cached remote copy. ShowDiffCommand routes to
 * ShowDiffExecute, which labels the two sides with "(Local)" and "(Cloud)" suffixes, or shows an
 * information message when diffs are unavailable. OnClosed closes every diff view the service has
 * open, so it should run when the view closes.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class FileResolutionViewModel : FileResolutionViewModelBase
    {
        /// <summary>
        /// Each format appends its suffix to the display name with no space; for example, a display
        /// name of app.js becomes app.js(Local).
        /// </summary>
        private const string LocalFileLabelFormat = "{0}(Local)";
        private const string CloudFileLabelFormat = "{0}(Cloud)";
        private readonly DelegateCommand<FileDifferenceViewModel> showDiffCommand;

		[Import]
		public IDiffService DiffService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        public DelegateCommand<FileDifferenceViewModel> ShowDiffCommand
        {
            get { return this.showDiffCommand; }
        }

        public FileResolutionViewModel()
        {
            this.showDiffCommand = new DelegateCommand<FileDifferenceViewModel>(this.ShowDiffExecute);
        }

        private void ShowDiffExecute(FileDifferenceViewModel diffViewModel)
        {
            if (this.DiffService.CanDiff)
            {
                var fileDifference = diffViewModel.FileDifference;

                var local = fileDifference.LocalFileReference;
                // The remote side comes from the cached copy, whose Path is handed to the diff
                // service in the same way as the local path.
                var cache = fileDifference.CachedRemoteFileReference;

                var localLabel = string.Format(LocalFileLabelFormat, local.DisplayName);
                var cloudLabel = string.Format(CloudFileLabelFormat, cache.DisplayName);

                this.DiffService.DiffFiles(local.Path, cache.Path, localLabel, cloudLabel);
            }
            else
            {
                this.MessageDisplayService.ShowMessage(
                    "Your version of Visual Studio does not support diffs.",
                    "Cannot show diff",
                    MessageBoxButton.OK,
                    NotificationImage.Information);
            }
        }

        public void OnClosed()
        {
            this.DiffService.CloseAllActiveDiffViews();
        }
    }
}
