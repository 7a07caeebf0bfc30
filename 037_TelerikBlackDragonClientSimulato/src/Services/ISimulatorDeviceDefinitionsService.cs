/*
 * Contract that loads every available simulator device definition at once and returns them as an
 * enumerable.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    public interface ISimulatorDeviceDefinitionsService
    {
        /// <summary>
        /// Load all device definitions.
        /// </summary>
        IEnumerable<ISimulatorDeviceDefinition> LoadDeviceDefinitions();
    }
}
