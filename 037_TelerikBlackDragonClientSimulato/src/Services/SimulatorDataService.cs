using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Telerik.BlackDragon.Client.Simulator.Data;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    /// <summary>
    /// SimulatorDataService raises the SimulatorDataChanged event when any of the SimulatorViewModels updates its value. It keeps track of all simulator data that came from any of the MEF exported SimulatorViewModels.
    /// </summary>
    [Export(typeof(ISimulatorDataService))]
    public class SimulatorDataService : ISimulatorDataService, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Keyed by the runtime type of the data, so a later object of the same concrete type
        /// replaces the earlier one and only the latest value per type is kept.
        /// </summary>
        private readonly IDictionary<Type, ISimulatorData> initialSimulatorDataByType;

        /// <summary>
        /// Raised when any of the integrated plugins has written simulator data in it.
        /// </summary>
        public event EventHandler<SimulatorDataChangedEventArgs> SimulatorDataChanged;

        [ImportMany]
        public IEnumerable<ISimulatorDataProvider> SimulatorDataViewModels { get; set; }

        public SimulatorDataService()
        {
            this.initialSimulatorDataByType = new Dictionary<Type, ISimulatorData>();
        }

        /// <summary>
        /// Hooks every imported provider and records its current data, so GetInitialSimulatorData
        /// has a value for each provider before any change is reported.
        /// </summary>
        public void OnImportsSatisfied()
        {
            foreach (ISimulatorDataProvider simulatorDataPlugin in this.SimulatorDataViewModels)
            {
                simulatorDataPlugin.SimulatorDataChanged += OnSimulatorDataUpdated;
                StoreSimulatorData(simulatorDataPlugin.SimulatorData);
            }
        }

        /// <summary>
        /// Returns the data from all available simulator data providers.
        /// </summary>
        /// <returns>List of key/value pairs containing name and values of the stored simulator data.</returns>
        public IDictionary<string, string> GetInitialSimulatorData()
        {
            // Merges the name/value pairs of all stored data. ToDictionary throws
            // ArgumentException if two data objects report the same key.
            return this.initialSimulatorDataByType.Values.SelectMany(simulatorData => simulatorData.GetData()).ToDictionary(pair => pair.Key, pair => pair.Value);
        }

        private void StoreSimulatorData(ISimulatorData simulatorData)
        {
            this.initialSimulatorDataByType[simulatorData.GetType()] = simulatorData;
        }

        private void RaiseSimulatorDataChanged(string updateScript)
        {
            // Copying to a local keeps a handler removed between the null check and the call from
            // causing a NullReferenceException.
            EventHandler<SimulatorDataChangedEventArgs> copy = this.SimulatorDataChanged;
            if (copy != null)
            {
                copy(this, new SimulatorDataChangedEventArgs(updateScript));
            }
        }

        private void OnSimulatorDataUpdated(object sender, EventArgs args)
        {
            // The sender must be an ISimulatorDataProvider; any other sender throws
            // InvalidCastException.
            ISimulatorDataProvider simulatorDataProvider = (ISimulatorDataProvider)sender;

            ISimulatorData simulatorData = simulatorDataProvider.SimulatorData;
            // Stored before raising, so handlers that read the initial data already see the new
            // value.
            StoreSimulatorData(simulatorData);

            RaiseSimulatorDataChanged(simulatorData.ToUpdateScript());
        }
    }
}
