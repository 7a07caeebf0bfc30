namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Common.Data;

    /// <summary>
    /// Represents the <see cref="EventArgs"/> for application deployment cycle events.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.SpacingRules", "SA1120:CommentsMustContainText", Justification = "Insert style stop/start comments.")]
    public class ApplicationDeploymentEventArgs : EventArgs
    {
        /// <summary>
        /// Both fields are readonly and set only in the constructor, so the args cannot change
        /// after they are raised. Either may be null.
        /// </summary>
        private readonly string applicationIdentifier;
        private readonly IMobileDevice targetDevice;

        /// <summary>
        /// Gets the identifier of the application.
        /// </summary>
        /// <value>The application identifier.</value>
        public string ApplicationIdentifier
        {
            get { return this.applicationIdentifier; }
        }

        /// <summary>
        /// Gets the identifier of the target device.
        /// </summary>
        /// <value>
        /// The identifier of the target device.
        /// </value>
        public IMobileDevice TargetDevice
        {
            // The documentation speaks of an identifier, but the full device object is returned.
            get { return this.targetDevice; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationDeploymentEventArgs" /> class.
        /// </summary>
        /// <param name="applicationIdentifier">The application identifier.</param>
        /// <param name="targetDevice">The identifier of the target device.</param>
        public ApplicationDeploymentEventArgs(string applicationIdentifier, IMobileDevice targetDevice)
        {
            // No validation is done; nulls are stored as given.
            this.applicationIdentifier = applicationIdentifier;
            this.targetDevice = targetDevice;
        }
    }
}
