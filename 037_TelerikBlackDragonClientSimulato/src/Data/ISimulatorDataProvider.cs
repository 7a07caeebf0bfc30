/*
 * Exposes the current simulator data, plus an event signalling it changed.
 */
using System;

namespace Telerik.BlackDragon.Client.Simulator.Data
{
    public interface ISimulatorDataProvider
    {
        ISimulatorData SimulatorData
        {
            get;
        }

        event EventHandler SimulatorDataChanged;
    }
}
