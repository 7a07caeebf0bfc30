using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Collections;

namespace Telerik.BlackDragon.Client.Mobile.DeviceManagement
{
    /// <summary>
    /// The Service responsible for keeping track of currently connected mobile devices.
    /// </summary>
    [Export(typeof(IDeviceService))]
    internal class DeviceService : IDeviceService, IDeviceDiscovery, IDisposable, IPartImportsSatisfiedNotification
    {
        #region Fields

        /// <summary>
        /// Owns the devices it holds: each is disposed when lost or when the service is disposed.
        /// </summary>
        readonly ObservableCollection<IMobileDevice> devices;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceService" /> class.
        /// </summary>
        public DeviceService()
        {
            this.devices = new ObservableCollection<IMobileDevice>();
            // Devices wraps the private collection, so outside callers observe changes but only
            // this service adds or removes devices.
            this.Devices = this.devices.ToObservableEnumerable();

            this.DiscoveryDelegates = new RecomposableCollection<IDeviceDiscovery>();
            // Subscribed in the constructor, before composition fills the collection, so the first
            // imports already reach the attach logic.
            this.DiscoveryDelegates.CollectionChanged += this.OnDiscoveryDelegatesCollectionChanged;
        }

        #endregion // Constructor

        #region IDeviceService Members

        /// <summary>
        /// Gets all available devices.
        /// </summary>
        public IObservableEnumerable<IMobileDevice> Devices
        {
            get;
            private set;
        }

        /// <summary>
        /// An event fired when new device is found.
        /// </summary>
        public event EventHandler<System.EventArgs<IMobileDevice>> DeviceFound;

        /// <summary>
        /// An event fired when a device is lost.
        /// </summary>
        public event EventHandler<System.EventArgs<IMobileDevice>> DeviceLost;

        /// <summary>
        /// Contains different implementations of Device Discovery
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        public RecomposableCollection<IDeviceDiscovery> DiscoveryDelegates
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>The logger.</value>
        [Import]
        public Telerik.BlackDragon.Client.Logging.ILogger Logger
        {
            get;
            set;
        }

        #endregion // IDeviceService Members

        #region IPartImportsSatisfiedNotification

        /// <summary>
        /// Called when a recomposition is satisfied and the host's imports are set. 
        /// </summary>
        public void OnImportsSatisfied()
        {
            // Passes the notification on to the collection, which raises the change events that
            // attach this service to each discovery delegate.
            this.DiscoveryDelegates.OnImportsSatisfied();
        }

        #endregion // IPartImportsSatisfiedNotification

        #region IDisposable

        /// <summary>
        /// Performs application-defined tasks associated with freeing,
        /// releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Disposes every remaining device on shutdown; delegates stay subscribed, so a device
            // reported after this is added to the emptied list again.
            foreach (IMobileDevice mobileDevice in this.devices)
            {
                mobileDevice.Dispose();
            }

            // Cleared after the loop, because clearing inside the foreach would change the
            // collection while it is being enumerated and throw.
            this.devices.Clear();
        }

        #endregion // IDisposable

        #region Private Methods

        /// <summary>
        /// Called when [discovery delegates collection changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="System.Collections.Specialized.NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        private void OnDiscoveryDelegatesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    // Only the first new item is attached; an Add carrying several delegates
                    // leaves the rest unsubscribed.
                    this.AttachToDiscoveryDelegateEvents((IDeviceDiscovery)e.NewItems[0]);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    // Only the first old item is detached, mirroring the Add case.
                    this.DetachFromDiscoveryDelegateEvents((IDeviceDiscovery)e.OldItems[0]);
                    break;

                case NotifyCollectionChangedAction.Reset:
                // Reset and any other action attach to every current delegate, detaching first so
                // a delegate already attached keeps a single subscription.
                default:
                    foreach (IDeviceDiscovery discoveryDelegate in this.DiscoveryDelegates)
                    {
                        this.DetachFromDiscoveryDelegateEvents(discoveryDelegate);
                        this.AttachToDiscoveryDelegateEvents(discoveryDelegate);
                    }

                    break;
            }
        }

        /// <summary>
        /// Attaches to discovery delegate events.
        /// </summary>
        /// <param name="discoveryDelegate">The discovery delegate.</param>
        private void AttachToDiscoveryDelegateEvents(IDeviceDiscovery discoveryDelegate)
        {
            discoveryDelegate.DeviceFound += this.OnDiscoveryDelegateDeviceFound;
            discoveryDelegate.DeviceLost += this.OnDiscoveryDelegateDeviceLost;
        }

        /// <summary>
        /// Detaches from discovery delegate events.
        /// </summary>
        /// <param name="discoveryDelegate">The discovery delegate.</param>
        private void DetachFromDiscoveryDelegateEvents(IDeviceDiscovery discoveryDelegate)
        {
            discoveryDelegate.DeviceFound -= this.OnDiscoveryDelegateDeviceFound;
            discoveryDelegate.DeviceLost -= this.OnDiscoveryDelegateDeviceLost;
        }

        /// <summary>
        /// Called when a device is found in the discovery delegate.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        private void OnDiscoveryDelegateDeviceFound(object sender, System.EventArgs<IMobileDevice> eventArgs)
        {
            IMobileDevice device = eventArgs.Value;

            // Logger is filled in by composition, so a device reported before imports are
            // satisfied throws here on a null Logger.
            this.Logger.Log("Found device " + device.DisplayName, Logging.Category.Info, Logging.Priority.Medium);
            // Added before DeviceFound is raised, so listeners already see the device in Devices;
            // a device reported twice appears twice.
            this.devices.Add(device);
            this.RaiseDeviceFound(device);
        }

        /// <summary>
        /// Called when a device is lost in the discovery delegate.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event args.</param>
        private void OnDiscoveryDelegateDeviceLost(object sender, System.EventArgs<IMobileDevice> eventArgs)
        {
            IMobileDevice device = eventArgs.Value;

            this.Logger.Log("Lost device " + device.DisplayName, Logging.Category.Info, Logging.Priority.Medium);
            // Remove matches by equality; a lost device never added is not in the list, yet it is
            // still reported through DeviceLost and disposed.
            this.devices.Remove(device);
            this.RaiseDeviceLost(device);

            // Disposed only after DeviceLost listeners have run, so handlers still receive a live
            // device; disposing earlier would hand them a released object.
            device.Dispose();
        }

        #endregion // Private Methods

        #region Raise Events

        void RaiseDeviceFound(IMobileDevice device)
        {
            // Copied to a local so a handler removed on another thread between the null check and
            // the call cannot cause a null invocation.
            EventHandler<System.EventArgs<IMobileDevice>> tempHandler = this.DeviceFound;

            if (tempHandler != null)
            {
                System.EventArgs<IMobileDevice> eventArgs = new System.EventArgs<IMobileDevice>(device);
                tempHandler(this, eventArgs);
            }
        }

        void RaiseDeviceLost(IMobileDevice device)
        {
            // Same local copy as in RaiseDeviceFound, for the same reason.
            EventHandler<System.EventArgs<IMobileDevice>> tempHandler = this.DeviceLost;

            if (tempHandler != null)
            {
                System.EventArgs<IMobileDevice> eventArgs = new System.EventArgs<IMobileDevice>(device);
                tempHandler(this, eventArgs);
            }
        }

        #endregion // Raise Events
    }
}
