/*
 * Event data that carries an ISimulatorData value, set once in the constructor.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    public class SimulatorUpdateRequestEventArgs : EventArgs
    {
        public SimulatorUpdateRequestEventArgs(ISimulatorData simulatorData)
        {
            this.SimulatorData = simulatorData;
        }

        public ISimulatorData SimulatorData { get; private set; }
    }
}
