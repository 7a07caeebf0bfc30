namespace Telerik.BlackDragon.Client.Services
{
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using System.Threading.Tasks;

    using Telerik.BlackDragon.Common.Data;
    using System.Collections.Generic;
    using System.Linq;


    /// <summary>
    /// Additional methods for the <see cref="ISolutionManager"/> interface.
    /// </summary>
    public static class SolutionManagerExtensions
    {
        #region Public Methods and Operators

        /// <summary>
        /// Gets the solution that corresponds to the provided data.
        /// </summary>
        /// <param name="applicationInfo"> The data of the application. </param>
        /// <returns> Solution that corresponds to the provided data. </returns>
        public static ISolutionModel GetSolution(this ISolutionManager solutionManager,  ApplicationInfo applicationInfo)
        {
            // Returns null when no solution has the AppId, and the first match when several do. A
            // null applicationInfo throws only once there is a solution to compare.
            return solutionManager.Solutions.FirstOrDefault(solution => solution.AppId == applicationInfo.AppId);
        }

        /// <summary>
        /// Reloads the solution that is currently loaded.
        /// </summary>
        public static void ReloadSolution(this ISolutionManager solutionManager)
        {
            // Shorthand for the overload with true.
            solutionManager.ReloadSolution(true);
        }

        /// <summary>
        /// Tries to unload the currently loaded solution.
        /// </summary>
        /// <returns>
        /// Indication whether unloading was performed.
        /// </returns>
        public static Task<bool> TryUnloadSolution(this ISolutionManager solutionManager)
        {
            // Shorthand for the overload with true; the returned task is passed through unchanged.
            return solutionManager.TryUnloadSolution(true);
        }

        public static IEnumerable<string> GetSolutionNames(this ISolutionManager solutionManager)
        {
            // Select is deferred, so the names reflect Solutions at enumeration time, not at call
            // time.
            return solutionManager.Solutions.Select(s => s.Name);
        }

        #endregion
    }
}
