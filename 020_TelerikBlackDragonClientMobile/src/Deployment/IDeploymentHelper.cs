/*
 * Takes a deployment context through Initialize and validates deployment, either for a given
 * device or with no device. It also adjusts build request data and exposes codesigning view and
 * view model objects, while CanDeployChanged signals changes in whether deployment is possible.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Mobile.Deployment
{
    public interface IDeploymentHelper
    {
        event EventHandler CanDeployChanged;

        object CodesigningOptionsView { get; }
        object CodesigningOptionsViewModel { get; }

        void Initialize(IDeploymentContext deploymentContext);

        Task<DeviceDeploymentValidationResult> ValidateDeployment(IMobileDevice mobileDevice);

        Task<DeviceDeploymentValidationResult> ValidateDeployment();

        Task ConfigureBuild(BuildRequestData buildRequestData);
    }
}
