using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Simulator
{
    /// <summary>
    /// Interface defining a Mobile Simulator specific supplemental data.
    /// </summary>
    public interface ISimulatorData
    {
        /// <summary>
        /// Gets the key-value pairs representing the simulator data.
        /// </summary>
        /// <returns>The dictionary of key-value pairs representing the simulator data.</returns>
        IDictionary<string, string> GetData();

        /// <summary>
        /// Gets a JavaScript command that updates the simulator with the stored data.
        /// </summary>
        /// <returns>String, representing a simulator interface update command.</returns>
        string ToUpdateScript();
    }
}
