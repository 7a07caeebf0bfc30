namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Common.Data;

    /// <summary>
    /// Represents the <see cref="ApplicationDeploymentEventArgs"/> for an error during application deployment cycle.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1305:FieldNamesMustNotUseHungarianNotation", Justification = "Private variable.")]
    public class ApplicationDeploymentErrorEventArgs : ApplicationDeploymentEventArgs
    {
        /// <summary>
        /// The exception is stored as given and may be null; the base args hold the application and
        /// device.
        /// </summary>
        private readonly Exception deploymentException;

        /// <summary>
        /// Gets the exception report for the occured error during deployment
        /// </summary>
        /// <value>
        /// The deployment exception.
        /// </value>
        public Exception DeploymentException
        {
            get { return this.deploymentException; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationDeploymentErrorEventArgs" /> class.
        /// </summary>
        /// <param name="applicationIdentifier">The application identifier.</param>
        /// <param name="targetDevice">The identifier of the target device.</param>
        /// <param name="deploymentException">The deployment exception.</param>
        public ApplicationDeploymentErrorEventArgs(string applicationIdentifier, IMobileDevice targetDevice, Exception deploymentException) :
            base(applicationIdentifier, targetDevice)
        {
            // No check that the exception is non-null.
            this.deploymentException = deploymentException;
        }
    }
}
