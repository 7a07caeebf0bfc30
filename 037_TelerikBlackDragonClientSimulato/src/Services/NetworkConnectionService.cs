/*
 * Exposes the selected network connection type, which is stored in the imported simulator
 * settings, and raises NetworkConnectionTypeChanged after each assignment.
 */
using System;
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Simulator.Services
{
    [Export(typeof(INetworkConnectionService))]
    public class NetworkConnectionService : INetworkConnectionService
    {
        [Import]
        public ISimulatorSettings Settings { get; private set; }

        #region INetworkConnectionService Members

        public event EventHandler NetworkConnectionTypeChanged;

        public NetworkConnectionType CurrentNetworkConnectionType 
        {
            get
            {
                return this.Settings.SelectedNetworkConnection;
            }
            set
            {
                // The event fires on every set, even when the value is unchanged. It fires only
                // after the setting is stored, so handlers read the new value.
                this.Settings.SelectedNetworkConnection = value;
                this.RaiseNetworkConnectionChanged();
            }
        }

        private void RaiseNetworkConnectionChanged()
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // instance if the last subscriber detaches in between.
            var handler = this.NetworkConnectionTypeChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
        #endregion
    }
}
