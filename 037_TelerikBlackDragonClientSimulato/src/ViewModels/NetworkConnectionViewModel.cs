/*
 * Lets a view pick the simulated network connection type. The selection is not stored here: it is
 * read from and written to the imported network connection service.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Simulator.Services;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Simulator.ViewModels
{
    [Export]
    public class NetworkConnectionViewModel : SimulatorPaneBarViewModel
    {
        [Import]
        internal INetworkConnectionService NetworkConnectionService { get; set; }

        /// <summary>
        /// Every connection type the simulated device can have, to choose from.
        /// </summary>
        public IEnumerable<NetworkConnectionType> NetworkConnections
        {
            // A new sequence of the enum values is produced on every read.
            get { return EnumHelper.GetValues<NetworkConnectionType>(); }
        }

        public NetworkConnectionType SelectedNetworkConnection
        {
            get
            {
                return this.NetworkConnectionService.CurrentNetworkConnectionType;
            }

            set
            {
                // Writes and notifies only when the value differs; a change made directly on the
                // service is not announced by this view model.
                if (this.NetworkConnectionService.CurrentNetworkConnectionType != value)
                {
                    this.NetworkConnectionService.CurrentNetworkConnectionType = value;
                    this.RaisePropertyChanged(() => this.SelectedNetworkConnection);
                }
            }
        }
    }
}
