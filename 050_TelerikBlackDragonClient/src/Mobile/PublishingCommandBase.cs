/*
 * Publishing commands always build "Release", overriding the build configuration after the base
 * context is filled while keeping Configuration.
 */
namespace Telerik.BlackDragon.Client.Mobile {
    using WelmelinProject;

    public abstract class PublishingCommandBase : DeploymentCommandBase {
        protected override DeploymentContext CreateDeploymentContext(WelmelinProjectNode project) {
            var context = base.CreateDeploymentContext(project);
            context.BuildConfiguration = "Release";
            return context;
        }
    }
}
