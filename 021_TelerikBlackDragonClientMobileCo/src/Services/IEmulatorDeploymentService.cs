/*
 * Interface for queuing an identifier for deployment to an emulator.
 */
namespace Telerik.BlackDragon.Client.Mobile.Core.UI.Services
{
    public interface IEmulatorDeploymentService
    {
        void EnqueueForDeployment(string identifier);
    }
}
