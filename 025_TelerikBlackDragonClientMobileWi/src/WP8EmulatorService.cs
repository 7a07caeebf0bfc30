/*
 * Keeps the list of Windows Phone emulators and launches them on request, exported through MEF as
 * both IWP8EmulatorService and its concrete type. Emulator connections are loaded once from
 * WP8ConnectionProvider and stored by a WP8VirtualDeviceModel key built from each connection's
 * name and ID. Launching looks up the connection, connects it, starts monitoring it, queues it for
 * deployment and then raises EmulatorLaunched. When the monitor reports an emulator as lost, that
 * is passed on as EmulatorClosed.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Linq;
    using System.Threading.Tasks;
    using Connectivity;
    using Common;
    using WindowsEmulator;
    using Core.UI.Services;

    [Export(typeof(IWP8EmulatorService))]
    [Export]
    internal class WP8EmulatorService : IWP8EmulatorService
    {
        private readonly WP8EmulatorMonitor monitor = new WP8EmulatorMonitor();
        /// <summary>
        /// Concurrent so lookups and listing can happen from several threads; the keys here are the
        /// models handed out by GetEmulatorDevicesAsync.
        /// </summary>
        private readonly IDictionary<WP8VirtualDeviceModel, WP8Connection> emulatorConnections = new ConcurrentDictionary<WP8VirtualDeviceModel, WP8Connection>();

        public event EventHandler<EventArgs<WP8Connection>> EmulatorLaunched;

        public event EventHandler<EventArgs<WP8Connection>> EmulatorClosed;

        public WP8EmulatorService()
        {
            // Routes every emulator loss detected by the monitor to EmulatorClosed subscribers.
            this.monitor.EmulatedDeviceLost += this.OnDeviceLost;
        }

        [Import]
        public IEmulatorDeploymentService EmulatedDevicesService
        {
            get;
            set;
        }

        /// <summary>
        /// Order matters: the emulator must be connected before monitoring starts and before it is
        /// queued for deployment by connection Id; an unknown device throws ArgumentException
        /// before anything starts.
        /// </summary>
        public async Task LaunchEmulatorAsync(WP8VirtualDeviceModel emulatorDevice)
        {
            var connection = this.GetConnection(emulatorDevice);
            await this.LaunchEmulatorCoreAsync(connection);
            this.monitor.StartMonitor(connection);
            this.EmulatedDevicesService.EnqueueForDeployment(connection.Id);
            this.RaiseWP8EmulatorLaunched(new EventArgs<WP8Connection>(connection));
        }

        public async Task<IEnumerable<WP8VirtualDeviceModel>> GetEmulatorDevicesAsync()
        {
            // An empty dictionary also means the provider returned no emulators last time, so the
            // list is queried again on the next call.
            if (this.emulatorConnections.Count == 0) // Call InitializeEmulatorConnections() just once when we access the emulators for the first time
            {
                await this.InitializeEmulatorConnections();
            }

            return this.emulatorConnections.Keys;
        }

        private Task LaunchEmulatorCoreAsync(WP8Connection connection)
        {
            return Task.Run(() => connection.Connect());
        }
        
        private async Task InitializeEmulatorConnections()
        {
            var connections = await WP8ConnectionProvider.GetEmulatorConnections();
            // Clearing first keeps the Add in AddConnection from throwing on keys left over from
            // an earlier load.
            this.emulatorConnections.Clear();
            connections.ToList().ForEach(this.AddConnection);
        }

        private WP8Connection GetConnection(WP8VirtualDeviceModel emulatorDevice)
        {
            Argument.MustNotBeNull(emulatorDevice, "emulatorDevice");

            WP8Connection emulatedConnection;
            // The device must match a key created in AddConnection, so models from
            // GetEmulatorDevicesAsync are the expected input.
            if (!this.emulatorConnections.TryGetValue(emulatorDevice, out emulatedConnection))
            {
                throw new ArgumentException(string.Format("No emulator device with Name: '{0}' and Id: '{1}' found!", emulatorDevice.Name, emulatorDevice.Id));
            }

            return emulatedConnection;
        }

        private void RaiseWP8EmulatorLaunched(EventArgs<WP8Connection> e)
        {
            // Copying the delegate to a local keeps a subscriber removed between the null check
            // and the call from causing a NullReferenceException.
            var handler = this.EmulatorLaunched;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void OnDeviceLost(object sender, EventArgs<WP8Connection> e)
        {
            this.RaiseWP8EmulatorClosed(e);
        }

        private void RaiseWP8EmulatorClosed(EventArgs<WP8Connection> e)
        {
            var handler = this.EmulatorClosed;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        private void AddConnection(WP8Connection connection)
        {
            // Add throws ArgumentException if two connections give the same name and Id key.
            this.emulatorConnections.Add(new WP8VirtualDeviceModel(connection.Name, connection.Id), connection);
        }
    }
}
