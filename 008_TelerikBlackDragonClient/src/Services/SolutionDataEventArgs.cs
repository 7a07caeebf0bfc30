namespace Telerik.BlackDragon.Client.Services
{
    using System;

    using Telerik.BlackDragon.Common.Data;

    /// <summary>
    ///     Provides data for solution data events.
    /// </summary>
    public class SolutionDataEventArgs : EventArgs
    {
        #region Fields

        private readonly SolutionData solution;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="SolutionDataEventArgs" /> class.
        /// </summary>
        /// <param name="solution"> The solution data. </param>
        public SolutionDataEventArgs(SolutionData solution)
        {
            // Stored as given with no null check, so Solution may be null for handlers.
            this.solution = solution;
        }

        #endregion

        #region Public Properties

        /// <summary>
        ///     Gets the new solution data.
        /// </summary>
        public SolutionData Solution
        {
            get
            {
                return this.solution;
            }
        }

        #endregion
    }
}
