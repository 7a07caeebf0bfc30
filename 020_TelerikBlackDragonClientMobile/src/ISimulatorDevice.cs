namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Backing simulator device definition.
    /// </summary>
    public interface ISimulatorDevice : IDevice
    {
        /// <summary>
        /// Source of log messages from the backing simulator.
        /// </summary>
        ILogReceiver LogReceiver { get; }
    }
}
