/*
 * Provides the shared base for a connected mobile device. Derived classes supply its identity,
 * descriptive data, log receiver, web inspector and the async application operations. This base
 * adds default capability flags, equality by identifier and protected helpers that raise the
 * application and pairing events. Two devices are equal when their identifiers match ignoring
 * case, and the hash code uses the same comparer, so both agree in dictionaries and sets.
 * Disposing releases the log receiver.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;
    using Telerik.BlackDragon.Common.Helpers;
    using Telerik.BlackDragon.Client.Project;

    public abstract class DeviceBase : IMobileDevice
    {
        #region Properties
        public abstract String Identifier { get; }

        public abstract DevicePlatform Platform { get; }

        public abstract String DisplayName { get; }

        public abstract String Vendor { get; }

        public abstract String Model { get; }

        public abstract Version Version { get; }

        public abstract ILogReceiver LogReceiver { get; }

        public abstract Boolean HasWebInspector { get; }

        public abstract IWebInspector WebInspector { get; }

        public abstract Boolean IsTablet { get; }

        /// <summary>
        /// Defaults to true, so a device type that cannot live-sync over USB must override it.
        /// </summary>
        public virtual Boolean SupportsIonUsbLiveSync
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Defaults to false, so physical devices need no override and emulator types override it.
        /// </summary>
        public virtual Boolean IsEmulator
        {
            get
            {
                return false;
            }
        }
        #endregion Properties

        #region Methods

        #region Public methods

        public abstract System.Threading.Tasks.Task<System.Collections.Generic.IEnumerable<String>> GetInstalledApplicationIdentifiersAsync();

        public abstract System.Threading.Tasks.Task<Boolean> IsIonApplicationInstalledAsync(ProjectFramework targetFramework);

        public abstract System.Threading.Tasks.Task<IIonApplication> GetIonApplicationAsync(ProjectFramework targetFramework);

        public abstract System.Threading.Tasks.Task<Boolean> IsApplicationInstalledAsync(String applicationIdentifier);

        public abstract System.Threading.Tasks.Task<IMobileApplication> GetApplicationAsync(String applicationIdentifier, ProjectFramework targetFramework);

        public abstract System.Threading.Tasks.Task UninstallApplicationAsync(String applicationIdentifier);

        public abstract System.Threading.Tasks.Task DeployPackageAsync(System.IO.FileInfo package, IProgress<Percentage> progress, System.Threading.CancellationToken cancellationToken);
        #endregion Public methods

        /// <summary>
        /// This is an explicit implementation, so only callers holding the object as
        /// IEquatable&lt;IDevice&gt; reach it. The comparison is ordinal and case-insensitive, so
        /// "ABC" and "abc" are the same device.
        /// </summary>
        Boolean IEquatable<IDevice>.Equals(IDevice other)
        {
            return String.Equals(this.Identifier, other.Identifier, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Uses the same OrdinalIgnoreCase comparer as the equality check, so identifiers that
        /// differ only in case get equal hash codes.
        /// </summary>
        public override int GetHashCode()
        {
            return StringComparer.OrdinalIgnoreCase.GetHashCode(this.Identifier);
        }
        #endregion Methods

        public event EventHandler ApplicationsChanged;

        public event EventHandler<EventArgs<IDevice>> PairedDeviceFound;

        public event EventHandler<EventArgs<IDevice>> PairedDeviceLost;

        protected void RaiseApplicationsChanged()
        {
            // Reading the event into a local captures the current subscribers, so a concurrent
            // unsubscribe cannot change the list during the raise.
            EventHandler handler = this.ApplicationsChanged;
            EventHelper.RaiseEvent(this, handler);
        }

        protected void RaisePairedDeviceFound(IDevice device)
        {
            Func<EventArgs<IDevice>> createEventArgs = () => new EventArgs<IDevice>(device);
            EventHandler<EventArgs<IDevice>> handler = this.PairedDeviceFound;
            EventHelper.RaiseEvent(this, handler, createEventArgs);
        }

        protected void RaisePairedDeviceLost(IDevice device)
        {
            Func<EventArgs<IDevice>> createEventArgs = () => new EventArgs<IDevice>(device);
            EventHandler<EventArgs<IDevice>> handler = this.PairedDeviceLost;
            EventHelper.RaiseEvent(this, handler, createEventArgs);
        }

        #region Dispose
        /// <summary>
        /// Passes false so that managed members such as the log receiver are not touched during
        /// finalization.
        /// </summary>
        ~DeviceBase()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Once disposal has run explicitly, the finalizer is suppressed so Dispose does not
            // run a second time.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Overrides should release their own resources and then call this base so the log receiver
        /// is still disposed.
        /// </summary>
        protected virtual void Dispose(Boolean disposing)
        {
            if (disposing)
            {
                this.LogReceiver.Dispose();
            }
        }
        #endregion Dispose
    }
}
