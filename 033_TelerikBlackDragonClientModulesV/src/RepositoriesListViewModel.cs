using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Github.Api.Models;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.Modules.VersionControl.Helpers;

namespace Telerik.BlackDragon.Client.Modules.VersionControl
{
    /// <summary>
    /// Lists repositories for selection; the visible set is decided by ItemsFilter, which combines
    /// the selected category with the name search.
    /// </summary>
    public class RepositoriesListViewModel : ItemSelectionViewModel<Repository>
    {
        private string nameFilter;
        private bool isFilteredByName;
        private RepositoriesCategory selectedCategory;

        private readonly IRepositoriesListLoadRequest loadRequest;

        /// <summary>
        /// Filter for repository name.
        /// </summary>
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
                    // The field is stored before the filter refresh so IsRepositoryInFilter reads
                    // the new text; IsFilteredByName is updated only after the list is refreshed.
                    this.nameFilter = value;
                    this.RaisePropertyChanged("NameFilter");
                    this.OnItemsFilterUpdated();

                    this.IsFilteredByName = !string.IsNullOrEmpty(value);
                }
            }
        }

        public bool IsFilteredByName
        {
            get
            {
                return this.isFilteredByName;
            }
            set
            {
                if (this.isFilteredByName != value)
                {
                    this.isFilteredByName = value;
                    this.RaisePropertyChanged("IsFilteredByName");
                }
            }
        }

        /// <summary>
        /// Available categories for filtering the repositories.
        /// </summary>
        public IEnumerable<RepositoriesCategory> Categories { get; private set; }

        public string Title { get; private set; }

        /// <summary>
        /// Gets or sets the currently selected repositories category.
        /// A change updates the items filter and selects the first displayed repository.
        /// </summary>
        public RepositoriesCategory SelectedCategory
        {
            get
            {
                return this.selectedCategory;
            }

            set
            {
                if (this.selectedCategory != value)
                {
                    // The field must be set before the filter refresh and before selecting the
                    // first item, otherwise both would use the previous category.
                    this.selectedCategory = value;

                    this.OnItemsFilterUpdated();
                    this.OnSelectedCategory();
                }
            }
        }

        private void OnSelectedCategory()
        {
            // Picks from the already filtered Items, so the selection becomes null when the new
            // category shows nothing.
            this.SelectedItem = this.Items.OfType<Repository>().FirstOrDefault();
        }

        /// <summary>
        /// Gets the repositories displayed in the list.
        /// </summary>
        public IEnumerable<Repository> Repositories
        {
            get
            {
                return this.ProtectedItems;
            }
        }

        protected override Predicate<Repository> ItemsFilter
        {
            get
            {
                // A new delegate is returned on every read; callers should not compare instances
                // to detect a change.
                return new Predicate<Repository>(this.IsRepositoryInFilter);
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoriesListViewModel" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="loadRequest">The load request.</param>
        public RepositoriesListViewModel(string title, IRepositoriesListLoadRequest loadRequest)
            : this(title, loadRequest, Enumerable.Empty<RepositoriesCategory>())
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RepositoriesListViewModel" /> class.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <param name="loadRequest">The load request.</param>
        /// <param name="categories">The categories.</param>
        public RepositoriesListViewModel(string title, IRepositoriesListLoadRequest loadRequest, IEnumerable<RepositoriesCategory> categories)
        {
            this.Title = title;
            this.loadRequest = loadRequest;
            this.Categories = categories;
            // Goes through the property so the filter is applied and a first item selected; with
            // no categories this stays null, which IsRepositoryInCategory treats as "show
            // everything".
            this.SelectedCategory = categories.FirstOrDefault();
        }

        /// <summary>
        /// Clears the repositories from the list.
        /// </summary>
        public void ClearRepositories()
        {
            this.ProtectedItems.Clear();
        }

        /// <summary>
        /// Loads the repositories through the load request using the given service.
        /// </summary>
        /// <param name="service">The VC service.</param>
        public async Task LoadRepositoriesAsync(IGithubService service)
        {
            // The busy wrapper covers both the remote call and the list update, so the busy state
            // lasts until the items are replaced.
            await this.ExecuteBusyActionAsync(async () =>
            {
                var repositories = await this.loadRequest.LoadRepositoriesAsync(service);

                // Items keep the order the load request returns; no sorting is done here.
                this.LoadItems(repositories);
            });
        }

        /// <summary>
        /// Determines whether the <paramref name="repository"/> satisfies the current repository category filter.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <returns>
        ///   <c>true</c> if the repository matches the filter; otherwise <c>false</c>.
        /// </returns>
        private bool IsRepositoryInCategory(Repository repository)
        {
            // A null category means no category filter, so every repository passes.
            return this.SelectedCategory == null || this.SelectedCategory.Filter(repository);
        }

        /// <summary>
        /// Determines whether the <paramref name="repository"/> satisfies any of the repository category filters.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <returns>
        ///   <c>true</c> if there are no categories or the repository matches any of them; otherwise <c>false</c>.
        /// </returns>
        private bool IsRepositoryInAnyCategory(Repository repository)
        {
            // An empty category list means nothing is excluded; otherwise the repository must
            // belong to at least one category.
            return !this.Categories.Any() || this.Categories.Any(category => category.Filter(repository));
        }

        /// <summary>
        /// Determines whether the <paramref name="repository"/> is in the name filter.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <returns>
        ///   <c>true</c> if the <paramref name="repository"/> is in the name filter; otherwise <c>false</c>.
        /// </returns>
        private bool IsRepositoryInNameFilter(Repository repository)
        {
            // The converted display name is matched rather than the raw one, so the search text
            // applies to what the user sees.
            var repositoryName = RepositoryHelper.ConvertRepositoryName(repository.Name, CultureInfo.CurrentCulture);
            // Only reached with a non-empty NameFilter, so Contains is never given null from here.
            return repositoryName.Contains(this.NameFilter, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Determines whether this instance is repository in filter the specified repository.
        /// </summary>
        /// <param name="repository">The repository.</param>
        /// <returns>
        ///   <c>true</c> if the specified repository is in filter; otherwise, <c>false</c>.
        /// </returns>
        private bool IsRepositoryInFilter(Repository repository)
        {
            // If name filter is empty - return only repositories from the selected category
            if (string.IsNullOrEmpty(this.NameFilter))
            {
                return this.IsRepositoryInCategory(repository);
            }

            // While searching, the selected category is ignored and the search runs across all
            // categories, e.g. typing "api" still finds a repository outside the selected
            // category.
            return this.IsRepositoryInAnyCategory(repository) && this.IsRepositoryInNameFilter(repository);
        }
    }
}
