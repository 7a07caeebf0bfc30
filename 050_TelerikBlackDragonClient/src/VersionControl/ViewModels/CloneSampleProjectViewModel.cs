/*
 * View model for the sample project dialog. It offers two fixed repository lists built by
 * RepositoriesListViewModelBuilder and records a feature usage event before each sample download.
 * NonShared creation gives every importer its own instance, with its own lists and selection.
 */
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Modules.VersionControl;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.VersionControl.ViewModels
{
    [PartCreationPolicy(CreationPolicy.NonShared)]
    [Export]
    public class CloneSampleProjectViewModel : CloneRepositoryViewModelBase
    {
        private const string GetSampleProject = "GetSampleProject";

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        private readonly RepositoriesListViewModel cordovaSampleAppsList;
        private readonly RepositoriesListViewModel nativeScriptSampleAppsList;

        public CloneSampleProjectViewModel()
        {
            this.cordovaSampleAppsList = RepositoriesListViewModelBuilder.CreateCordovaSampleAppsList();
            this.nativeScriptSampleAppsList = RepositoriesListViewModelBuilder.CreateNativeScriptSampleAppsList();
        }

        /// <summary>
        /// The lists are loaded only after the base has processed the imports, because selecting
        /// the first list starts a load that uses the imported GithubService.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            this.InitializeRepositoriesLists();
        }

        protected override Task GetProjectCore(Github.Api.Models.Repository repository)
        {
            // The usage event, tagged with the repository's full name, is not awaited, so the
            // download starts without waiting for it.
            this.AnalyticsService.TrackFeatureUsageAsync(GetSampleProject, repository.FullName);
            return base.GetProjectCore(repository);
        }

        private void InitializeRepositoriesLists()
        {
            this.LoadRepositoriesLists(this.cordovaSampleAppsList, this.nativeScriptSampleAppsList);
        }
    }
}
