/*
 * Tracks discovered devices of one type in a thread-safe dictionary keyed by identifier. Additions
 * and removals are announced through the imported synchronization context. Derived classes call
 * AddDevice and RemoveDevice from any thread. An event is posted only when the set actually
 * changes, so adding or removing the same identifier twice raises nothing the second time.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel.Composition;
    using System.Threading;

    public class DeviceDiscoveryBase<T> : IDeviceDiscovery where T : IMobileDevice
    {
        /// <summary>
        /// Set by MEF composition, and it must be set before AddDevice or RemoveDevice runs,
        /// because both post through it.
        /// </summary>
        [Import]
        public SynchronizationContext SyncContext { get; set; }

        /// <summary>
        /// Keys use the default ordinal string comparison, so identifiers that differ only in case
        /// are separate entries.
        /// </summary>
        private readonly ConcurrentDictionary<String, T> devices = new ConcurrentDictionary<String, T>();

        protected IEnumerable<T> Devices
        {
            get
            {
                return this.devices.Values;
            }
        }

        public event EventHandler<EventArgs<IMobileDevice>> DeviceFound;

        public event EventHandler<EventArgs<IMobileDevice>> DeviceLost;

        protected void AddDevice(T device)
        {
            Boolean added = this.devices.TryAdd(device.Identifier, device);

            if (!added)
            {
                return;
            }

            // The event is posted to the context rather than raised inline, so subscribers are
            // notified through the context and not on the discovering thread.
            this.SyncContext.Post(() => this.RaiseDeviceFound(device));
        }

        protected void RemoveDevice(String identifier)
        {
            T device;
            Boolean removed = this.devices.TryRemove(identifier, out device);

            if (!removed)
            {
                return;
            }

            this.SyncContext.Post(() => this.RaiseDeviceLost(device));
        }

        protected Boolean ContainsDevice(String identifier)
        {
            Boolean result = this.devices.ContainsKey(identifier);
            return result;
        }

        private void RaiseDeviceFound(IMobileDevice device)
        {
            // Copying the event to a local means the null check and the invocation both see the
            // same delegate.
            EventHandler<EventArgs<IMobileDevice>> handler = this.DeviceFound;

            if (handler != null)
            {
                handler(this, new EventArgs<IMobileDevice>(device));
            }
        }

        private void RaiseDeviceLost(IMobileDevice device)
        {
            EventHandler<EventArgs<IMobileDevice>> handler = this.DeviceLost;

            if (handler != null)
            {
                handler(this, new EventArgs<IMobileDevice>(device));
            }
        }
    }
}
