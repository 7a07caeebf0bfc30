/*
 * Drives a conflict-resolution list in which each row wraps a FileDifference, letting the user
 * keep either the client copy or the server copy of the selected files. Init must run first. It
 * stores the IFileResolutionService, turns its differences into view models, clears the selected
 * and protected collections, and then loads items and selection. The take commands pass only the
 * selected files that have the chosen side to the service, then drop those files from selection
 * and from the protected items. Once no protected items remain, DialogResultOnClose becomes true.
 * Both take commands recompute CanExecute whenever the selection collection changes.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    public abstract class FileResolutionViewModelBase : ItemSelectionViewModel<FileDifferenceViewModel>
    {
        private readonly DelegateCommand takeClientCommand;
        private readonly DelegateCommand takeServerCommand;
        private readonly DelegateCommand<FileDifferenceViewModel> showClientCommand;
        private readonly DelegateCommand<FileDifferenceViewModel> showServerCommand;

        /// <summary>
        /// Null until every file is resolved. RemoveSelectedFiles then sets it to true, and it is
        /// exposed with change notification.
        /// </summary>
        private bool? dialogResultOnClose;

        private IFileResolutionService fileResolutionService;

        public ICommand TakeClientCommand
        {
            get
            {
                return this.takeClientCommand;
            }
        }

        public ICommand TakeServerCommand
        {
            get
            {
                return this.takeServerCommand;
            }
        }

        public ICommand ShowClientCommand
        {
            get
            {
                return this.showClientCommand;
            }
        }

        public ICommand ShowServerCommand
        {
            get
            {
                return this.showServerCommand;
            }
        }

        /// <summary>
        /// Returns false here. The initial selection is set by LoadSelection inside
        /// LoadFileDifferences instead.
        /// </summary>
        protected override bool SelectFirstItemOnLoad
        {
            get
            {
                return false;
            }
        }

        public bool? DialogResultOnClose
        {
            get
            {
                return this.dialogResultOnClose;
            }
            set
            {
                if (this.dialogResultOnClose != value)
                {
                    this.dialogResultOnClose = value;
                    this.RaisePropertyChanged("DialogResultOnClose");
                }
            }
        }

        public FileResolutionViewModelBase()
        {
            this.takeClientCommand = new DelegateCommand(this.TakeClientExecute, this.CanTakeClient);
            this.takeServerCommand = new DelegateCommand(this.TakeServerExecute, this.CanTakeServer);
            this.showClientCommand = new DelegateCommand<FileDifferenceViewModel>(this.ShowClientExecute);
            this.showServerCommand = new DelegateCommand<FileDifferenceViewModel>(this.ShowServerExecute);
        }

        public void Init(IFileResolutionService fileResolutionService)
        {
            this.fileResolutionService = fileResolutionService;

            var differences = this.fileResolutionService.GetFileDifferences();
            this.LoadFileDifferences(differences);
        }

        /// <summary>
        /// Virtual so derived classes with extra commands can extend the refresh. It is called
        /// after every change to the selected items collection.
        /// </summary>
        protected virtual void RefreshCommandsCanExecute()
        {
            this.takeClientCommand.RaiseCanExecuteChanged();
            this.takeServerCommand.RaiseCanExecuteChanged();
        }

        protected override void OnSelectedItemsCollectionChanged(NotifyCollectionChangedEventArgs eventArgs)
        {
            base.OnSelectedItemsCollectionChanged(eventArgs);
            this.RefreshCommandsCanExecute();
        }

        private void LoadFileDifferences(System.Collections.Generic.IEnumerable<FileDifference> fileDifferences)
        {
            // Materialized to an array so that LoadItems and LoadSelection receive the same view
            // model instances. A deferred query would create new instances on every enumeration.
            var viewModelsCollection = (from f in fileDifferences select new FileDifferenceViewModel(f)).ToArray();

            this.SelectedItems.Clear();
            this.ProtectedItems.Clear();
            this.LoadItems(viewModelsCollection);
            this.LoadSelection(viewModelsCollection);
        }

        private void TakeClientExecute()
        {
            // Materialized before the service call so RemoveSelectedFiles iterates a snapshot
            // instead of SelectedItems while removing from it. For example, with a
            // RemoteVersioOnly file and a Modified file selected, only the Modified one goes to
            // TakeClientVersion and gets removed. The remote-only file stays selected.
            var selectedItems = (from item in this.SelectedItems where item.HasLocalVersion select item).ToArray();

            this.fileResolutionService.TakeClientVersion(from item in selectedItems select item.FileDifference);

            this.RemoveSelectedFiles(selectedItems);
        }

        private void TakeServerExecute()
        {
            // Mirror of TakeClientExecute. LocalVersionOnly files are skipped because they have no
            // server copy.
            var selectedItems = (from item in this.SelectedItems where item.HasRemoteVersion select item).ToArray();

            this.fileResolutionService.TakeServerVersion(from item in selectedItems select item.FileDifference);

            this.RemoveSelectedFiles(selectedItems);
        }

        /// <summary>
        /// Enabled when at least one selected file has a local copy, even if others in the
        /// selection do not. An empty selection disables it.
        /// </summary>
        private bool CanTakeClient()
        {
            return this.SelectedItems.Any(item => item.HasLocalVersion);
        }

        private bool CanTakeServer()
        {
            return this.SelectedItems.Any(item => item.HasRemoteVersion);
        }

        /// <summary>
        /// Acts on the single file passed as the command parameter, independent of the current
        /// selection.
        /// </summary>
        private void ShowClientExecute(FileDifferenceViewModel fileDifferenceViewModel)
        {
            this.fileResolutionService.ShowClientContents(fileDifferenceViewModel.FileDifference);
        }

        private void ShowServerExecute(FileDifferenceViewModel fileDifferenceViewModel)
        {
            this.fileResolutionService.ShowServerContents(fileDifferenceViewModel.FileDifference);
        }

        private void RemoveSelectedFiles(System.Collections.Generic.IEnumerable<FileDifferenceViewModel> fileDifferenceViewModels)
        {
            foreach (var item in fileDifferenceViewModels)
            {
                this.SelectedItems.Remove(item);
                this.ProtectedItems.Remove(item);
            }

            // Set only when the last protected item is resolved. Partial resolutions leave the
            // dialog result unchanged.
            if (this.ProtectedItems.Count() == 0)
            {
                this.DialogResultOnClose = true;
            }
        }
    }
}
