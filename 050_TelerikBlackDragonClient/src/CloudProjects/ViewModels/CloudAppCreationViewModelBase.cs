/*
 * Base class for dialogs that list cloud applications and link the selected project to one. After
 * MEF satisfies the imports, the applications are fetched inside a busy action, passed through the
 * FilterApps hook, wrapped as TapApplicationModel items and followed by OnApplicationsLoaded; if
 * loading fails, the message is stored in LoadingError instead. LinkAppCommand runs the subclass's
 * LinkWithCloudAppCore for the current project, also as a busy action, and logs and displays any
 * exception. The command is enabled only when there are no validation errors, no busy action and
 * no loading error, and it is re-evaluated whenever any of these change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.CloudProjects.ViewModels
{
    public abstract class CloudAppCreationViewModelBase : ItemSelectionViewModel<TapApplicationModel>, IPartImportsSatisfiedNotification
    {
        private string hintsTitle;
        private bool? dialogResultOnClose;
        private string loadingError;

        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public ICloudProjectsService CloudProjectsService { get; set; }

        [Import]
        public IMessageDisplayService MessageDisplayService { get; set; }

        protected override bool SelectFirstItemOnLoad
        {
          get { return true; }
        }

        public string HintsTitle
        {
            get
            {
                return this.hintsTitle;
            }
            set
            {
                if (this.hintsTitle != value)
                {
                    this.hintsTitle = value;
                    this.RaisePropertyChanged("HintsTitle");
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

        /// <summary>
        /// A non-empty value disables LinkAppCommand for as long as it is set, so the setter
        /// refreshes the command.
        /// </summary>
        public string LoadingError
        {
            get
            {
                return this.loadingError;
            }
            set
            {
                if (this.loadingError != value)
                {
                    this.loadingError = value;
                    this.RaisePropertyChanged("LoadingError");
                    this.LinkAppCommand.RaiseCanExecuteChanged();
                }
            }
        }

        public DelegateCommand LinkAppCommand { get; set; }

        public ObservableCollection<string> Hints { get; set; }

        /// <summary>
        /// LinkAppCommand is created here, before any import callback, because the LoadingError
        /// setter and the change overrides call it.
        /// </summary>
        public CloudAppCreationViewModelBase()
        {
            this.LinkAppCommand = new DelegateCommand(() => this.LinkWithCloudApp(), this.CanExecute);
            this.Hints = new ObservableCollection<string>();
        }

        /// <summary>
        /// Loading starts here rather than in the constructor, because CloudProjectsService is only
        /// available once imports are satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.InitApplications();
        }

        private async Task LinkWithCloudApp()
        {
            // Without a selected project, the command does nothing and no dialog result is set.
            var project = this.SelectionService.CurrentProject<WelmelinProjectNode>();
            if (project == null)
            {
                return;
            }

            try
            {
                await this.ExecuteBusyActionAsync(() => this.LinkWithCloudAppCore(project));
            }
            catch (Exception ex)
            {
                // Exceptions from linking are logged and shown with a fixed caption, and
                // DialogResultOnClose is left unchanged.
                this.Logger.LogException(ex);

                this.MessageDisplayService.ShowErrorMessage(ex.Message, "Error");
            }
        }

        protected abstract Task LinkWithCloudAppCore(WelmelinProjectNode project);

        protected override void OnIsBusyChanged()
        {
            base.OnIsBusyChanged();
            this.LinkAppCommand.RaiseCanExecuteChanged();
        }

        protected override void OnErrorsChanged(DataErrorsChangedEventArgs e)
        {
            base.OnErrorsChanged(e);
            this.LinkAppCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Example: with HasErrors and IsBusy both false, a LoadingError of "timeout" still returns
        /// false.
        /// </summary>
        private bool CanExecute()
        {
            return !this.HasErrors && !this.IsBusy && String.IsNullOrEmpty(this.LoadingError);
        }

        private void InitApplications()
        {
            this.ExecuteBusyActionAsync(async () =>
            {
                try
                {
                    var apps = await this.CloudProjectsService.GetCloudApplicationsAsync();
                    var filteredApps = await this.FilterApps(apps);
                    // OnApplicationsLoaded runs only after the items are loaded; if fetching,
                    // filtering or loading throws, it is skipped and only LoadingError is set.
                    this.LoadItems(filteredApps.Select(TapApplicationModel.FromTapApplication));
                    this.OnApplicationsLoaded();
                }
                catch (Exception ex)
                {
                    this.LoadingError = ex.Message;
                }
            });
        }

        /// <summary>
        /// The default keeps every application, and overrides may filter asynchronously.
        /// </summary>
        protected virtual Task<IEnumerable<TapApplication>> FilterApps(IEnumerable<TapApplication> apps)
        {
            return Task.FromResult(apps);
        }

        /// <summary>
        /// Empty hook for subclasses, called right after LoadItems.
        /// </summary>
        protected virtual void OnApplicationsLoaded()
        {
        }
    }
}
