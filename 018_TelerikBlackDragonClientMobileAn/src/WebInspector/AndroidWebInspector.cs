/*
 * Keeps a live list of the inspectable apps on an Android device. A three-second Rx interval asks
 * the implementation object to refresh. Its connected and disconnected events add or remove apps
 * in a synchronized collection, which callers see only as an observable enumerable. Dispose stops
 * the polling, unhooks the events and disposes the implementation.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    internal class AndroidWebInspector : IWebInspector, IDisposable
    {
        private static readonly TimeSpan pollInterval = TimeSpan.FromSeconds(3);

        private readonly SynchronizedObservableCollection<IInspectableApplication> connectedApplications;

        private AndroidWebInspectorImplementation webInspectorImpl;
        private IDisposable webInspectorPoll;

        public Common.Collections.IObservableEnumerable<IInspectableApplication> ConnectedApplications { get; private set; }

        public AndroidWebInspector(AndroidDevice device)
        {
            this.connectedApplications = new SynchronizedObservableCollection<IInspectableApplication>();
            this.ConnectedApplications = this.connectedApplications.ToObservableEnumerable();

            this.webInspectorImpl = new AndroidWebInspectorImplementation(device);
            this.webInspectorImpl.ApplicationConnected += this.OnApplicationConnected;
            this.webInspectorImpl.ApplicationDisconnected += this.OnApplicationDisconnected;

            // The first refresh comes one interval after construction, not immediately. Ticks run
            // on Rx's default scheduler rather than on the caller's thread.
            this.webInspectorPoll = Observable.Interval(pollInterval).Subscribe(currentTime =>
                {
                    this.webInspectorImpl.RefreshApplications();
                }
            );
        }

        public void Dispose()
        {
            // The poll is stopped before the implementation is released so that no new tick
            // reaches a disposed object. The null checks let Dispose be called more than once.
            if (this.webInspectorPoll != null)
            {
                this.webInspectorPoll.Dispose();
                this.webInspectorPoll = null;
            }

            if (this.webInspectorImpl != null)
            {
                this.webInspectorImpl.ApplicationConnected -= this.OnApplicationConnected;
                this.webInspectorImpl.ApplicationDisconnected -= this.OnApplicationDisconnected;
                this.webInspectorImpl.Dispose();
                this.webInspectorImpl = null;
            }
        }

        private void OnApplicationConnected(object sender, System.EventArgs<IInspectableApplication> eventArgs)
        {
            this.connectedApplications.Add(eventArgs.Value);
        }

        private void OnApplicationDisconnected(object sender, System.EventArgs<IInspectableApplication> eventArgs)
        {
            this.connectedApplications.Remove(eventArgs.Value);
        }
    }
}
