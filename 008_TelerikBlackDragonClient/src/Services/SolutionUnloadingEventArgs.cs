namespace Telerik.BlackDragon.Client.Services
{
    using System;

    /// <summary>
    /// Defines the arguments for <see cref="IApplicationContextService.SolutionUnloading"/> event.
    /// </summary>
    public class SolutionUnloadingEventArgs : EventArgs
    {
        /// <summary>
        /// Fixed at construction so every handler sees the same solution and reload flag.
        /// </summary>
        private readonly ISolutionModel solution;
        private readonly bool isReload;

        /// <summary>
        /// Initializes a new instance of the <see cref="SolutionUnloadingEventArgs"/> class.
        /// </summary>
        /// <param name="solution">The solution.</param>
        /// <param name="isReload">if set to <c>true</c> [is reload].</param>
        public SolutionUnloadingEventArgs(ISolutionModel solution, bool isReload)
        {
            this.solution = solution;
            // Handlers can use this to keep state that should survive a reload instead of
            // discarding it.
            this.isReload = isReload;
        }

        /// <summary>
        /// Gets the solution.
        /// </summary>
        /// <value>
        /// The solution.
        /// </value>
        public ISolutionModel Solution
        {
            get
            {
                return this.solution;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the solution will be reloaded or not.
        /// </summary>
        /// <value>
        ///   <c>true</c> if the solution is reloading; otherwise, <c>false</c>.
        /// </value>
        public bool IsReload
        {
            get
            {
                return this.isReload;
            }
        }
    }
}
