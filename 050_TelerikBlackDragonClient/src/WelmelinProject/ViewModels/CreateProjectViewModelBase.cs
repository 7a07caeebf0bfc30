/*
 * Base view model for dialogs that let the user pick an item of type T and turn it into a project
 * under a chosen folder. MEF fills the imported services, then OnImportsSatisfied seeds
 * ProjectsLocation, whose setter validates the path, asks the subclass for a suggested name and
 * takes a snapshot of the existing folder names. GetProjectCommand runs GetProject, which awaits
 * the subclass's GetProjectCore inside a busy action and sets DialogResultOnClose on success. The
 * command's availability depends on validation errors, IsBusy and HasLoadError, and a change to
 * any of these re-raises CanExecuteChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.VisualStudio.Shell.Interop;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Validators;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.WelmelinProject.ViewModels
{
    public abstract class CreateProjectViewModelBase<T> : ItemSelectionViewModel<T>, IPartImportsSatisfiedNotification, IValidationSupportViewModel
    {
        private const string DefaultErrorMessage = "The projects cannot be loaded. Please make sure that you are connected to the Internet.";

        /// <summary>
        /// Null until a project is fetched successfully; GetProject sets it to true and nothing
        /// here sets it back.
        /// </summary>
        private bool? dialogResultOnClose;
        private string projectsLocation;
        private string projectName;
        private bool hasLoadError;
        private string errorMessage;

        public DelegateCommand<T> GetProjectCommand { get; private set; }

        public DelegateCommand BrowseForProjectLocationCommand { get; private set; }

        /// <summary>
        /// Names of the subfolders already in ProjectsLocation, refreshed on each location change;
        /// empty when that folder does not exist.
        /// </summary>
        public IEnumerable<string> UsedItemNames { get; private set; }

        /// <summary>
        /// Called on every location change and, through
        /// RegisterProjectNameUpdateOnSelectedItemChanged, after selection changes; subclasses set
        /// ProjectName from it.
        /// </summary>
        protected abstract void UpdateSuggestedProjectName();

        protected abstract Task GetProjectCore(T project);

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public IFileDialogService FileDialogService { get; set; }

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        [Import]
        public IVsSolutionHelper VsSolutionHelper { get; set; }

        [Import]
        public SynchronizationContext SynchronizationContext { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// The path must be non-empty and, through ProjectPathValidator, an existing directory.
        /// </summary>
        [Required]
        [CustomValidation(typeof(ProjectPathValidator), "ValidateProjectsLocation")]
        public string ProjectsLocation
        {
            get
            {
                return this.projectsLocation;
            }

            set
            {
                if (this.projectsLocation != value)
                {
                    // The field is stored before the follow-up calls because
                    // UpdateSuggestedProjectName and UpdateUsedItemNames read ProjectsLocation.
                    this.projectsLocation = value;
                    this.ValidateAndRaisePropertyChanged(() => this.ProjectsLocation, value);
                    this.UpdateSuggestedProjectName();
                    this.UpdateUsedItemNames();
                }
            }
        }

        [Required]
        [CustomValidation(typeof(ProjectNameValidator), "ValidateProjectName")]
        public string ProjectName
        {
            get
            {
                return this.projectName;
            }

            set
            {
                if (this.projectName != value)
                {
                    this.projectName = value;
                    this.ValidateAndRaisePropertyChanged(() => this.ProjectName, value);
                }
            }
        }

        public bool HasLoadError
        {
            get
            {
                return this.hasLoadError;
            }

            set
            {
                if (this.hasLoadError != value)
                {
                    this.hasLoadError = value;
                    this.RaisePropertyChanged("HasLoadError");
                    this.GetProjectCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public string ErrorMessage
        {
            get
            {
                return this.errorMessage;
            }

            set
            {
                if (this.errorMessage != value)
                {
                    this.errorMessage = value;
                    this.RaisePropertyChanged("ErrorMessage");
                }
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

        public CreateProjectViewModelBase()
        {
            this.BrowseForProjectLocationCommand = new DelegateCommand(this.BrowseForSolutionPath);
            // CanGetProject gates the command; the setters and overrides that change its inputs
            // each call RaiseCanExecuteChanged.
            this.GetProjectCommand = new DelegateCommand<T>(this.GetProject, this.CanGetProject);
            this.UsedItemNames = Enumerable.Empty<string>();
        }

        /// <inheritdoc />
        public virtual void OnImportsSatisfied()
        {
            // Setting the property here, after imports, runs the setter with FileSystemHelper and
            // the subclass services in place; a default of C:\Projects, for example, fills
            // UsedItemNames with that folder's subfolder names.
            this.ProjectsLocation = this.VsSolutionHelper.GetProjectsDefaultLocation();
        }

        /// <summary>
        /// Sets HasLoadError first, which disables GetProjectCommand, then the message; with no
        /// argument the connectivity message is used.
        /// </summary>
        protected void SetErrorState(string errorMessage = DefaultErrorMessage)
        {
            this.HasLoadError = true;
            this.ErrorMessage = errorMessage;
        }

        /// <summary>
        /// Resets the message to an empty string rather than null.
        /// </summary>
        protected void ClearErrorState()
        {
            this.HasLoadError = false;
            this.ErrorMessage = string.Empty;
        }

        protected IVsSolution GetSolutionService()
        {
            return this.SelnoRex.GetService<IVsSolution, SVsSolution>();
        }

        protected IDisposable RegisterProjectNameUpdateOnSelectedItemChanged(ItemSelectionViewModelBase<T> viewModel)
        {
            // Throttle waits for 300 ms of quiet: selection changes at 0, 100 and 200 ms give a
            // single name update about 500 ms in, for the last selection. ObserveOn posts that
            // update to the imported SynchronizationContext, because Throttle emits on a timer
            // thread. Disposing the returned object detaches the handler.
            return Observable.FromEventPattern(
                eventHandler => viewModel.SelectedItemChanged += eventHandler,
                eventHandler => viewModel.SelectedItemChanged -= eventHandler)
                .Throttle(TimeSpan.FromMilliseconds(300))
                .ObserveOn(this.SynchronizationContext)
                .Subscribe(e => this.UpdateSuggestedProjectName());
        }

        protected void GetProject(T project)
        {
            // Runs inside the busy action, so IsBusy disables the command while the subclass
            // works. Any exception is shown to the user and logged, and DialogResultOnClose keeps
            // its value.
            this.ExecuteBusyActionAsync(async () =>
            {
                try
                {
                    await this.GetProjectCore(project);
                    this.DialogResultOnClose = true;
                }
                catch (Exception ex)
                {
                    this.MessageDisplayService.ShowErrorMessage(ex.Message, "Cannot get project");
                    this.Logger.LogSilently(ex);
                }
            });
        }

        protected virtual bool CanGetProject(T project)
        {
            // All three must hold: no validation errors, no running busy action and no failed
            // load. The project argument is not inspected.
            return !this.HasErrors && !this.IsBusy && !this.HasLoadError;
        }

        protected override void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            this.GetProjectCommand.RaiseCanExecuteChanged();
            base.OnErrorsChanged(e);
        }

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            this.GetProjectCommand.RaiseCanExecuteChanged();
        }

        private void BrowseForSolutionPath()
        {
            // Starts the folder dialog at the current location; a cancelled dialog or a result
            // that is not a FileInfoWrapper gives null and leaves the location unchanged.
            var folder = this.FileDialogService.BrowseForFolder(this.ProjectsLocation, string.Empty) as FileInfoWrapper;
            if (folder != null)
            {
                this.ProjectsLocation = folder.FullPath;
            }
        }

        private void UpdateUsedItemNames()
        {
            // Only the last path segment of each subfolder is kept, so C:\Projects\App1 becomes
            // App1; ToArray takes a snapshot so later reads do not enumerate the disk again.
            if (this.FileSystemHelper.DirectoryExists(this.ProjectsLocation))
            {
                var projectDirectories = this.FileSystemHelper.EnumerateDirectories(this.ProjectsLocation);
                this.UsedItemNames = projectDirectories.Select(Path.GetFileName).ToArray();
            }
            else
            {
                this.UsedItemNames = Enumerable.Empty<string>();
            }
        }
    }
}
