/*
 * Keeps one package.json model per project and raises DependenciesChanged when a model is first
 * created or when a rebuilt model differs from the stored one. Callers are expected to call
 * CreatePackageJsonModelAsync before UpdatePackageJsonModelAsync for the same project, and
 * DestroyPackageJsonModel to forget it. Every model comes from the imported factory. An update
 * compares the new model with the stored one, using validity and the names and versions of the
 * dependency and devDependency maps, and the result becomes the flags carried by the event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    [Export(typeof(IPackageJsonService))]
    [Export(typeof(IPackageJsonLifecycleService))]
    public class PackageJsonService :
        IPackageJsonService,
        IPackageJsonLifecycleService
    {
        /// <summary>
        /// Holds the latest model for each project that has been created and not yet destroyed.
        /// Only the lifecycle methods read or write it.
        /// </summary>
        private readonly IDictionary<IWelmelinProject, IPackageJsonModel> projectPackageJsonModelDictionary =
            new Dictionary<IWelmelinProject, IPackageJsonModel>();

        [Import]
        public IPackageJsonModelFactory PackageJsonModelFactory { get; set; }

        #region IPackageJsonService implementation

        public event EventHandler<DependenciesChangedEventArgs> DependenciesChanged;

        /// <summary>
        /// Builds a fresh model through the factory on every call. It does not read or update the
        /// stored models and raises no event.
        /// </summary>
        public Task<IPackageJsonModel> GetPackageJsonModelAsync(IWelmelinProject project)
        {
            return this.PackageJsonModelFactory.CreateAsync(project);
        }

        #endregion

        #region IPackageJsonLifecycleService implementation

        public async Task<IPackageJsonModel> CreatePackageJsonModelAsync(IWelmelinProject project)
        {
            // ConfigureAwait(true) resumes on the captured context, so the store update and the
            // event below run there rather than on a pool thread.
            IPackageJsonModel packageJsonModel = await this.PackageJsonModelFactory.CreateAsync(project).ConfigureAwait(true);
            this.projectPackageJsonModelDictionary[project] = packageJsonModel;

            // A new model has no earlier state to diff against, so it reports every kind of change
            // at once.
            var flags = PackageJsonFlags.DependenciesAdded | PackageJsonFlags.DependenciesRemoved | PackageJsonFlags.DependenciesVersionChanged;

            if (!packageJsonModel.IsValid)
            {
                flags |= PackageJsonFlags.Invalid;
            }

            EventHelper.RaiseEvent(this, this.DependenciesChanged, new DependenciesChangedEventArgs(project, packageJsonModel, flags));

            return packageJsonModel;
        }

        /// <summary>
        /// Removing a project that was never created does nothing.
        /// </summary>
        public void DestroyPackageJsonModel(IWelmelinProject project)
        {
            this.projectPackageJsonModelDictionary.Remove(project);
        }

        public async Task<IPackageJsonModel> UpdatePackageJsonModelAsync(IWelmelinProject project)
        {
            IPackageJsonModel packageJsonModel = await this.PackageJsonModelFactory.CreateAsync(project).ConfigureAwait(true);
            // The project must have been created first, because the Dictionary indexer throws
            // KeyNotFoundException for a key it does not hold.
            IPackageJsonModel oldPackageJsonModel = this.projectPackageJsonModelDictionary[project];

            this.projectPackageJsonModelDictionary[project] = packageJsonModel;
            // The new model is stored before the diff, so even an update that raises no event
            // replaces the stored model.
            PackageJsonFlags packageJsonFlags = CalculatePackageJsonFlags(packageJsonModel, oldPackageJsonModel);

            // No event is raised when validity is unchanged and no dependency was added, removed
            // or re-versioned.
            if (packageJsonFlags != PackageJsonFlags.None)
            {
                EventHelper.RaiseEvent(this, this.DependenciesChanged, new DependenciesChangedEventArgs(project, packageJsonModel, packageJsonFlags));
            }

            return packageJsonModel;
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Compares current package.json model information with the old one and returns info about the difference
        /// </summary>
        /// <param name="currentPackageJsonModel">Current package.json model</param>
        /// <param name="oldPackageJsonModel">Old package.json model</param>
        private static PackageJsonFlags CalculatePackageJsonFlags(IPackageJsonModel currentPackageJsonModel, IPackageJsonModel oldPackageJsonModel)
        {
            // The branches are checked in order. Going from invalid to valid reports all change
            // kinds. Any invalid new model reports only Invalid. Otherwise the two dependency maps
            // are diffed.
            var flags = PackageJsonFlags.None;

            // If the new model is valid and the old is not the changes inside the new mode
            // The IDE should not be halted whatsoever
            if (currentPackageJsonModel.IsValid && !oldPackageJsonModel.IsValid)
            {
                flags = PackageJsonFlags.DependenciesAdded | PackageJsonFlags.DependenciesRemoved | PackageJsonFlags.DependenciesVersionChanged;
            }
            else if (!currentPackageJsonModel.IsValid)
            {
                // Return all filters as invalid, should raise the event and the IDE to halt
                flags = PackageJsonFlags.Invalid;
            }
            else if (oldPackageJsonModel != null)
            {
                // Calculate dependency changes
                flags = CalculateDependencyChanges(currentPackageJsonModel.Contents.Dependencies, oldPackageJsonModel.Contents.Dependencies, flags);
                // The same flags value goes through both groups. For example, if Dependencies only
                // gains a package and DevDependencies only loses one, the result is
                // DependenciesAdded | DependenciesRemoved.
                flags = CalculateDependencyChanges(currentPackageJsonModel.Contents.DevDependencies, oldPackageJsonModel.Contents.DevDependencies, flags);
            }

            return flags;
        }

        /// <summary>
        /// Calculates added, removed and changed dependency in a given dependency group
        /// </summary>
        /// <param name="currentVersionDependencies">Current dependencies</param>
        /// <param name="oldVersionDependencies">Old dependencies</param>
        /// <param name="flags">package.json model flags</param>
        /// <returns>Changed package json flags so far</returns>
        private static PackageJsonFlags CalculateDependencyChanges(IDictionary<string, string> currentVersionDependencies, IDictionary<string, string> oldVersionDependencies, PackageJsonFlags flags)
        {
            // Only the package names are compared here. Versions are checked in the loop below.
            ICollection<string> currentVersionDependeciesPackageNames = currentVersionDependencies.Keys;
            ICollection<string> oldVersionDependeciesPackageNames = oldVersionDependencies.Keys;

            // For old {a:1.0, b:2.0} and current {a:1.1, c:1.0}, the name c sets DependenciesAdded
            // and the name b sets DependenciesRemoved.
            IEnumerable<string> missingDependenciesFromOld = currentVersionDependeciesPackageNames.Except(oldVersionDependeciesPackageNames);

            if (missingDependenciesFromOld.Any())
            {
                flags |= PackageJsonFlags.DependenciesAdded;
            }

            IEnumerable<string> missingDependenciesFromCurrent = oldVersionDependeciesPackageNames.Except(currentVersionDependeciesPackageNames);

            if (missingDependenciesFromCurrent.Any())
            {
                flags |= PackageJsonFlags.DependenciesRemoved;
            }

            // Only names found in both maps are compared. The loop stops at the first version that
            // differs, because one difference is enough to set the flag. In the example above, a
            // going from 1.0 to 1.1 sets DependenciesVersionChanged.
            foreach (string dependency in currentVersionDependencies.Keys)
            {
                string currentDependencyVersion = currentVersionDependencies[dependency];
                string oldDependencyVersion;

                if (oldVersionDependencies.TryGetValue(dependency, out oldDependencyVersion) && currentDependencyVersion != oldDependencyVersion)
                {
                    flags |= PackageJsonFlags.DependenciesVersionChanged;
                    break;
                }
            }

            return flags;
        }

        #endregion
    }
}
