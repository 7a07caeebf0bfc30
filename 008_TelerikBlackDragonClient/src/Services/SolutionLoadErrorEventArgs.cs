namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using Telerik.BlackDragon.Common.Data;

    /// <summary>
    /// Defines the arguments for <see cref="IApplicationContextService.LoadSolutionError" /> event.
    /// </summary>
    public class SolutionLoadErrorEventArgs : EventArgs
    {
        /// <summary>
        /// Both values are fixed at construction so handlers cannot change what other handlers see.
        /// </summary>
        private readonly ApplicationInfo applicationInfo;

        private readonly Exception exception;

        /// <summary>
        /// Initializes a new instance of the SolutionLoadErrorEventArgs class.
        /// </summary>
        /// <param name="applicationInfo">The user application description.</param>
        /// <param name="exception">The exception.</param>
        public SolutionLoadErrorEventArgs(ApplicationInfo applicationInfo, Exception exception)
        {
            this.applicationInfo = applicationInfo;
            // Neither argument is checked, so handlers should be prepared for a null application
            // or exception.
            this.exception = exception;
        }

        /// <summary>
        /// Gets the user application description.
        /// </summary>
        public ApplicationInfo ApplicationInfo
        {
            get
            {
                return this.applicationInfo;
            }
        }

        /// <summary>
        /// Gets the exception.
        /// </summary>
        public Exception Exception
        {
            get
            {
                return this.exception;
            }
        }
    }
}
