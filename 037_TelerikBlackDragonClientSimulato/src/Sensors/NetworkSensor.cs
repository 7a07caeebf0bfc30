/*
 * Simulates the NetworkStatus service. A getConnectionInfo call stores its invocator, and after
 * that every connection-type change raised by the imported network service sends the current short
 * connection name to that invocator. Analytics usage is recorded on each change, whether or not a
 * callback exists. The event subscription is made only once MEF imports are satisfied, because the
 * service is unavailable in the constructor.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
    using System;
    using System.ComponentModel.Composition;

    using Telerik.BlackDragon.Client.Mobile;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Client.Simulator.Analytics;
    using Telerik.BlackDragon.Client.Simulator.Services;

    public class NetworkSensor : SimulatorSensorBase, IPartImportsSatisfiedNotification
    {
        private const string SensorServiceName = "NetworkStatus";
        private const string GetConnectionInfoMethodName = "getConnectionInfo";

        /// <summary>
        /// Only the most recent getConnectionInfo invocator is kept. A later call replaces it, so
        /// earlier callers stop receiving updates.
        /// </summary>
        private CallbackInvocator networkCallback;

        public override string ServiceName
        {
            get
            {
                return SensorServiceName;
            }
        }

        [Import]
        public INetworkConnectionService NetworkConnectionService { get; set; }

        [Import]
        public IAnalyticsService AnalyticsService { get; set; }

        private string SelectedConnectionName
        {
            get
            {
                // The name is read fresh on each access, so it always reflects the service's
                // current connection type.
                return NetworkConnectionService.CurrentNetworkConnectionType.GetDisplayShortName();
            }
        }

        public NetworkSensor()
        {
            methods.Add(GetConnectionInfoMethodName, this.GetConnectionInfo);
        }

        public void OnImportsSatisfied()
        {
            // This subscribes to the event and never unsubscribes.
            this.NetworkConnectionService.NetworkConnectionTypeChanged += this.OnNetworkConnectionChanged;
        }

        private void GetConnectionInfo(CallbackInvocator invocator, string arguments)
        {
            this.networkCallback = invocator;
            this.GetConnectionInfoCore();
        }

        private void OnNetworkConnectionChanged(object sender, EventArgs e)
        {
            // Changes that arrive before any getConnectionInfo call are not forwarded, since there
            // is no invocator to reply to yet.
            if (this.networkCallback != null)
            {
                this.GetConnectionInfoCore();
            }

            this.AnalyticsService.TrackSimulatorFeatureUsage("Commands", "Change network type");
            this.AnalyticsService.TrackSimulatorFeatureUsage("NetworkTypes", this.SelectedConnectionName);
        }

        private void GetConnectionInfoCore()
        {
            TaskFactories.SynchronizationContextFactory.StartNew(() =>
                {
                    // The true flag is used for a callback that receives repeated results, as with
                    // the geolocation watch timers.
                    this.networkCallback.Success(this.SelectedConnectionName, true);
                });
        }
    }
}
