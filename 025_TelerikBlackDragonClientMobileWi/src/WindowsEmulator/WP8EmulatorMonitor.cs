using Telerik.BlackDragon.Client.Mobile.WindowsPhone.Connectivity;
using System;
using System.Reactive.Linq;

namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone.WindowsEmulator
{
    /// <summary>
    /// Represents the WP8 emulator monitor.
    /// </summary>
    internal class WP8EmulatorMonitor
    {

        /// <summary>
        /// Start monitoring the emulator state and raise event if it is closed.
        /// </summary>
        public void StartMonitor(WP8Connection connection)
        {
            // IsConnected is polled once per second, starting one second after subscribing.
            // TakeWhile completes on the first false result, and that completion raises
            // EmulatedDeviceLost exactly once.
            Observable
               .Interval(TimeSpan.FromSeconds(1))
               .TakeWhile((i) => connection.IsConnected())
               .Subscribe(
                        (i) => { },
                        () => { this.RaiseEmulatedDeviceLost(connection); }
                        );
        }

        /// <summary>
        /// Represents an event which is raised when a virtual device was lost.
        /// </summary>
        public event EventHandler<EventArgs<WP8Connection>> EmulatedDeviceLost;

        private void RaiseEmulatedDeviceLost(WP8Connection connection)
        {
            EventHandler<EventArgs<WP8Connection>> handler = this.EmulatedDeviceLost;
            if (handler != null)
            {
                handler(this, new EventArgs<WP8Connection>(connection));
            }
        }
    }
}
