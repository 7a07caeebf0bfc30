namespace Telerik.BlackDragon.Client.Mobile.Simulator.Services
{
    using System;
    using System.Threading.Tasks;

    /// <summary>
    /// Starts and stops the simulator process; one simulator runs at a time.
    /// </summary>
    public interface ISimulatorService
    {
        /// <summary>
        /// Occurs when the simulator process has exited.
        /// </summary>
        event EventHandler SimulatorExited;

        /// <summary>
        /// Gets a value indicating whether a simulator process is running.
        /// </summary>
        bool IsSimulatorRunning { get; }

        /// <summary>
        /// Gets the id of the running simulator process (its channels are prefixed with it), or null.
        /// </summary>
        int? RunningSimulatorProcessId { get; }

        /// <summary>
        /// Runs the simulator with the given configuration.
        /// </summary>
        Task RunSimulatorAsync(SimulatorConfiguration configuration);

        /// <summary>
        /// Closes the running simulator.
        /// </summary>
        void ShutdownSimulator();
    }
}
