/*
 * Manages the set of solutions: reloading the observable list, loading a solution or a project,
 * and deleting, renaming or unloading solutions, with events for each stage including load and
 * create errors and a solution not being found.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Services
{
    public interface ISolutionManager
    {
        event EventHandler SolutionsLoading;

        event EventHandler SolutionsLoaded;

        event EventHandler<SolutionLoadedEventArgs> SolutionLoaded;

        event EventHandler<SolutionCreatedEventArgs> SolutionCreated;

        event EventHandler<SolutionUnloadingEventArgs> SolutionUnloading;

		event EventHandler<SolutionCreateErrorEventArgs> SolutionCreateError;

        event EventHandler<EventArgs<ISolutionModel>> SolutionDeleting;

        event EventHandler<SolutionLoadErrorEventArgs> SolutionLoadError;

        event EventHandler<EventArgs<ISolutionModel>> SolutionNotFound;

        event EventHandler<EventArgs<ProjectData>> ProjectLoaded;

        bool AreSolutionsLoaded { get; }

        IObservableItemEnumerable<ISolutionModel> Solutions { get; }

        Task ReloadSolutions();

        void LoadProject(ApplicationProjectInfo projectInfo);

        Task LoadSolution(ApplicationInfo applicationInfo);

        Task DeleteSolution(ApplicationInfo applicationInfo);

        Task RenameSolution(ApplicationInfo applicationInfo, string newSolutionName);

        void ReloadSolution(bool showConfirmation);

        void ClearSolutions();
        /// <summary>
        /// Unlike ReloadSolution and ClearSolutions, unloading reports through its Task&lt;bool&gt;
        /// whether it happened, and showConfirmation controls whether the user is asked first.
        /// </summary>
        Task<bool> TryUnloadSolution(bool showConfirmation);
    }
}
