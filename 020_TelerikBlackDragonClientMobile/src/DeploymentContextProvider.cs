/*
 * Exports the generic context provider base, unchanged, as the MEF provider for the deployment
 * context.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System.ComponentModel.Composition;
    using Telerik.BlackDragon.Client.Mobile.Deployment;

    [Export(typeof(IContextProvider<IDeploymentContext>))]
    internal class DeploymentContextProvider : ContextProviderBase<IDeploymentContext>
    {
    }
}
