namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    /// <summary>
    /// Represents the deploying validation result.
    /// </summary>
    public class DeviceDeploymentValidationResult
    {
        /// <summary>
        /// Represents successfull validation result.
        /// </summary>
        public static readonly DeviceDeploymentValidationResult Successful = new DeviceDeploymentValidationResult(true, null);

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDeploymentValidationResult"/> class.
        /// </summary>
        /// <param name="error">The error.</param>
        public DeviceDeploymentValidationResult(string error)
            : this(false, error)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceDeploymentValidationResult" /> class.
        /// </summary>
        /// <param name="isSuccessful">if set to <c>true</c> [is successful].</param>
        /// <param name="error">The error.</param>
        private DeviceDeploymentValidationResult(bool isSuccessful, string error)
        {
            // The public constructor always passes false, so a success result can only come from
            // Successful, whose Error is null.
            this.IsSuccessful = isSuccessful;
            this.Error = error;
        }

        /// <summary>
        /// Gets value indicating if the validation was successful.
        /// </summary>
        public bool IsSuccessful { get; private set; }

        /// <summary>
        /// Gets the error.
        /// </summary>
        /// <value>
        /// The error.
        /// </value>
        public string Error { get; private set; }
    }
}
