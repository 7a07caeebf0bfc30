namespace Telerik.BlackDragon.Client.Simulator.Controllers
{
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Brings the simulator window to the front when Visual Studio asks for it on the lifetime channel.
    /// </summary>
    public abstract class BringToFrontControllerBase : MessageObservingControllerBase
    {
        protected override string CommunicationChannel
        {
            get { return CommunicationConstants.LifetimeChannel; }
        }

        protected override void OnMessageReceived(CommunicationMessage message)
        {
            if (message.Message == CommunicationConstants.LifetimeBringToFront)
            {
                this.BringToFront();
            }
        }

        protected abstract void BringToFront();
    }
}
