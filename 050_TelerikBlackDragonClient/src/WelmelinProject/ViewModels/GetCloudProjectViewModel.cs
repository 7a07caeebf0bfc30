/*
 * Lists the cloud applications returned by CloudProjectsService, filters them by name and
 * downloads the chosen one into ProjectsLocation under ProjectName. After imports, the base sets
 * the location, the list loads in a busy action and selection changes are wired to refresh the
 * suggested name. A load failure puts the base into its error state, which disables fetching.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.WelmelinProject.ViewModels
{
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class GetCloudProjectViewModel : CreateProjectViewModelBase<TapApplication>
    {
        private string nameFilter;

        [Import]
        public ICloudProjectsService CloudProjectsService { get; set; }

        [Import]
        public ISolutionExplorerSelectionService SelectionService { get; set; }

        public string NameFilter
        {
            get
            {
                return this.nameFilter;
            }

            set
            {
                if (this.nameFilter != value)
                {
                    this.nameFilter = value;
                    this.RaisePropertyChanged("NameFilter");
                    this.OnItemsFilterUpdated();
                }
            }
        }

        protected override Predicate<TapApplication> ItemsFilter
        {
            get
            {
                return this.MatchesNameFilter;
            }
        }

        public GetCloudProjectViewModel()
            : base()
        {
            // Starts in the busy state before the load begins, which keeps GetProjectCommand
            // disabled.
            this.IsBusy = true;
        }

        /// <inheritdoc />
        public override void OnImportsSatisfied()
        {
            // The base sets ProjectsLocation first, so a location exists before items load and
            // before a selection change can suggest a name.
            base.OnImportsSatisfied();
            this.ExecuteBusyActionAsync(this.LoadCloudProjectsAsync);
            this.RegisterProjectNameUpdateOnSelectedItemChanged(this);
        }

        protected override async Task GetProjectCore(TapApplication project)
        {
            // Exceptions from the download propagate to GetProject, which shows and logs them.
            await this.CloudProjectsService.DownloadCloudProjectAsync(project.Id, this.ProjectsLocation, this.ProjectName);

            // Linking relies on the downloaded project being the active one in Solution Explorer.
            // If it is not an WelmelinProjectNode, the link step is skipped.
            WelmelinProjectNode welmelinProject = this.SelectionService.ActiveProject<WelmelinProjectNode>();

            if (welmelinProject != null)
            {
                welmelinProject.UpdateAdditionalFiles();
                // The link uses the ProjectName stored in the project's metadata, not the dialog's
                // ProjectName.
                welmelinProject.LinkWithCloudApp(project.Id, welmelinProject.Metadata.GetProperty("ProjectName"));
            }
        }

        protected override void UpdateSuggestedProjectName()
        {
            // With no selection the current ProjectName is kept. Otherwise the selected app's name
            // is used, unless a folder with that name already exists in ProjectsLocation; in that
            // case the solution service generates another name.
            if (this.SelectedItem != null)
            {
                var solution = this.GetSolutionService();
                this.ProjectName = solution.SuggestNameIfExists(this.SelectedItem.Name, this.ProjectsLocation);
            }
        }

        private async Task LoadCloudProjectsAsync()
        {
            try
            {
                // Clearing first lets a repeated load start without a stale error.
                this.ClearErrorState();
                IEnumerable<TapApplication> cloudApplications = await this.CloudProjectsService.GetCloudApplicationsAsync();

                this.LoadItems(cloudApplications);
            }
            catch (Exception ex)
            {
                this.SetErrorState(ex.Message);
                this.Logger.LogSilently(ex);
            }
        }

        private bool MatchesNameFilter(TapApplication solution)
        {
            // An empty filter matches every item; otherwise this is a case-insensitive substring
            // test, so shop matches MyShop.
            return string.IsNullOrEmpty(this.NameFilter) || solution.Name.Contains(this.NameFilter, StringComparison.OrdinalIgnoreCase);
        }
    }
}
