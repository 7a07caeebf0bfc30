/*
 * Lets callers check, by type test, whether a deployment validation result is the application
 * identifier mismatch result.
 */
using Telerik.BlackDragon.Client.Mobile.Deployment;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public static class DeviceDeploymentValidationResultExtensions
    {
        public static bool IsAppIdentifierMismatch(this DeviceDeploymentValidationResult result)
        {
            return result is AppIdentifierMismatchResult;
        }
    }
}
