namespace Telerik.BlackDragon.Client.Mobile.Simulator
{
    using System;
    using System.ComponentModel.Composition;
    using System.Reactive.Linq;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// The simulator as a device: its log is what the simulated application writes to its console, which the
    /// simulator sends on the console channel.
    /// </summary>
    [Export(typeof(ISimulatorDevice))]
    internal class SimulatorDevice : ISimulatorDevice
    {
        /// <summary>
        /// Creating the log receiver here starts listening on the console channel as soon as the
        /// device is built.
        /// </summary>
        [ImportingConstructor]
        public SimulatorDevice(ICommunicationService communicationService)
        {
            this.LogReceiver = new SimulatorLogReceiver(this, communicationService);
        }

        public string Identifier
        {
            get { return "Simulator"; }
        }

        public string DisplayName
        {
            get { return "Simulator"; }
        }

        public ILogReceiver LogReceiver { get; private set; }

        public bool Equals(IDevice other)
        {
            // Devices are equal by Identifier alone, so any device reporting the same identifier
            // counts as this simulator.
            return other != null && other.Identifier == this.Identifier;
        }

        private class SimulatorLogReceiver : LogReceiverBase
        {
            private readonly ICommunicationService communicationService;
            private IDisposable subscription;

            public SimulatorLogReceiver(IDevice device, ICommunicationService communicationService)
            {
                this.communicationService = communicationService;
                // The subscription is made before listening starts, so messages sent as soon as
                // the channel opens already have a subscriber.
                this.subscription = communicationService.Messages
                    .Where(message => message.Channel == CommunicationConstants.ConsoleChannel)
                    .Subscribe(message => this.RaiseLogReceived(new MobileLogEventArgs(device, message.Message, string.Empty)));
                communicationService.StartListening(CommunicationConstants.ConsoleChannel);
            }

            public override void Close()
            {
                // The null check makes Close idempotent: StopListening runs once, matching the
                // single StartListening, and a Dispose after Close does nothing.
                if (this.subscription != null)
                {
                    this.subscription.Dispose();
                    this.subscription = null;
                    this.communicationService.StopListening(CommunicationConstants.ConsoleChannel);
                }
            }

            protected override void Dispose(bool disposing)
            {
                this.Close();
            }
        }
    }
}
