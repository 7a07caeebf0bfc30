using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Exposes methods and events for working with simulator supplemental data.
    /// </summary>
    public interface ISimulatorDataService
    {
        /// <summary>
        /// Occurs when a part or all of the simulator data has been changed.
        /// </summary>
        event EventHandler<SimulatorDataChangedEventArgs> SimulatorDataChanged;

        /// <summary>
        /// Gets the initial simulator data.
        /// </summary>
        /// <returns>The dictionary of key-value pairs representing the simulator data.</returns>
        IDictionary<string, string> GetInitialSimulatorData();
    }
}
