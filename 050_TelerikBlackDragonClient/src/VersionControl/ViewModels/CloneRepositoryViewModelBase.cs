/*
 * Base view model for choosing a GitHub repository from one of several lists and creating a
 * project from it. Selecting a list subscribes to its item changes, so the suggested project name
 * follows the chosen repository. It also joins the list to an aggregator whose busy state and busy
 * text are copied onto this model. The list's repositories are loaded on first selection, and a
 * load failure is logged and shown as an error state. Creating the project downloads the chosen
 * repository into ProjectsLocation under ProjectName.
 */
using Github.Api.Models;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.WelmelinProject.ViewModels;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.VersionControl;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.VersionControl.ViewModels
{
    public class CloneRepositoryViewModelBase : CreateProjectViewModelBase<Repository>
    {
        /// <summary>
        /// Backed by an ObservableCollection, so bound views see the lists being replaced.
        /// </summary>
        private readonly ICollection<RepositoriesListViewModel> repositoriesLists;
        private RepositoriesListViewModel selectedRepositoriesList;
        /// <summary>
        /// Holds only the selected list, because lists are added on selection and removed on
        /// deselection.
        /// </summary>
        private readonly BusyViewModelsAggregator busyViewModelsAggregator;

        [Import]
        public IGithubService GithubService { get; set; }

        [Import]
        public GithubHelper GithubHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public IEnumerable<RepositoriesListViewModel> RepositoriesLists
        {
            get { return this.repositoriesLists; }
        }

        public RepositoriesListViewModel SelectedRepositoriesList
        {
            get { return this.selectedRepositoriesList; }
            // When the value is unchanged, nothing runs, so re-selecting the same list neither
            // resubscribes nor reloads.
            set
            {
                if (this.selectedRepositoriesList != value)
                {
                    var oldValue = this.selectedRepositoriesList;
                    this.selectedRepositoriesList = value;

                    this.OnSelectedRepositoriesListChanged(oldValue, value);
                    this.UpdateSuggestedProjectName();
                }
            }
        }

        /// <summary>
        /// Holds at most one entry, for the selected list. Add never meets a duplicate key, because
        /// the setter fires only on a change and the old list's token is removed first.
        /// </summary>
        private readonly Dictionary<RepositoriesListViewModel, IDisposable> selectedItemChangedSubscriptionTokens =
            new Dictionary<RepositoriesListViewModel, IDisposable>();

        public CloneRepositoryViewModelBase()
        {
            this.repositoriesLists = new ObservableCollection<RepositoriesListViewModel>();
            this.busyViewModelsAggregator = new BusyViewModelsAggregator();
            this.busyViewModelsAggregator.PropertyChanged += this.OnBusyViewModelsAggregatorPropertyChanged;
        }

        protected override Task GetProjectCore(Repository repository)
        {
            return this.GithubHelper.DownloadAndOpenAsync(repository.FullName, this.ProjectsLocation, this.ProjectName);
        }

        /// <summary>
        /// Copies both values whenever any aggregator property changes, so this model mirrors the
        /// selected list's loading state.
        /// </summary>
        private void OnBusyViewModelsAggregatorPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.BusyContent = this.busyViewModelsAggregator.BusyContent;
            this.IsBusy = this.busyViewModelsAggregator.IsBusy;
        }

        /// <summary>
        /// Steps run in this order: notify the binding, tear down the old list's subscription and
        /// busy tracking, then set up the new list's. The error state is cleared on each non-null
        /// selection, so an error from a previous list does not linger.
        /// </summary>
        private void OnSelectedRepositoriesListChanged(RepositoriesListViewModel oldValue, RepositoriesListViewModel newValue)
        {
            this.RaisePropertyChanged(() => this.SelectedRepositoriesList);

            if (oldValue != null)
            {
                IDisposable subscriptionToken;
                if (this.selectedItemChangedSubscriptionTokens.TryGetValue(oldValue, out subscriptionToken))
                {
                    subscriptionToken.Dispose();
                    this.selectedItemChangedSubscriptionTokens.Remove(oldValue);
                }

                this.busyViewModelsAggregator.RemoveBusyViewModel(oldValue);
            }

            if (newValue != null)
            {
                IDisposable subscriptionToken = this.RegisterProjectNameUpdateOnSelectedItemChanged(newValue);
                this.selectedItemChangedSubscriptionTokens.Add(newValue, subscriptionToken);

                this.busyViewModelsAggregator.AddBusyViewModel(newValue);

                this.ClearErrorState();

                // Loads only a list that is empty and not already loading. Switching back to a
                // loaded list, or to one still loading, does not start a second load.
                if (!newValue.Repositories.Any() && !newValue.IsBusy)
                {
                    // The continuation runs on the captured synchronization context, so
                    // SetErrorState runs there rather than on a pool thread; the load itself is
                    // not awaited.
                    newValue.LoadRepositoriesAsync(this.GithubService).ContinueOnSynchronizationContextWith(task =>
                    {
                        if (task.IsFaulted)
                        {
                            this.Logger.LogException(task.Exception.Flatten());
                            this.SetErrorState("The projects cannot be loaded. Please make sure that you are connected to the Internet.");
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Leaves ProjectName unchanged when no list or no repository is selected; otherwise
        /// derives it from the repository's clone URL against ProjectsLocation.
        /// </summary>
        protected override void UpdateSuggestedProjectName()
        {
            var currentlySelectedRepositoriesList = this.SelectedRepositoriesList;
            if (currentlySelectedRepositoriesList != null)
            {
                var currentlySelectedRepository = currentlySelectedRepositoriesList.SelectedItem;
                if (currentlySelectedRepository != null)
                {
                    this.ProjectName = this.GithubHelper.GetProjectName(currentlySelectedRepository.CloneUrl, this.ProjectsLocation);
                }
            }
        }

        /// <summary>
        /// Selecting the first list goes through the setter, which subscribes to it and starts its
        /// load. With no arguments, the selection becomes null and the previous list is released.
        /// If the first list is already the selected one, the setter does nothing.
        /// </summary>
        protected void LoadRepositoriesLists(params RepositoriesListViewModel[] repositoriesLists)
        {
            this.repositoriesLists.Clear();
            this.repositoriesLists.AddRange(repositoriesLists);
            this.SelectedRepositoriesList = this.repositoriesLists.FirstOrDefault();
        }
    }
}
