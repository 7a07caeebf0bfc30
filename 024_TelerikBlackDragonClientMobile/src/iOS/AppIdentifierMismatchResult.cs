using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Mobile.iOS.Properties;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    /// <summary>
    /// Validation result reporting that the provisioned application identifier does not match the package application identifier.
    /// </summary>
    public class AppIdentifierMismatchResult : DeviceDeploymentValidationResult
    {
        /// <summary>
        /// The message is the localized ApplicationIdentifierMismatch resource in the current
        /// resource culture.
        /// </summary>
        public AppIdentifierMismatchResult()
        : base(Resources.ApplicationIdentifierMismatch)
        {
        }
    }
}
