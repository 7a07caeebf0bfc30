/*
 * Keeps an observable list of inspectable applications on one iOS device, fed from two sources.
 * The web inspector service client reports the applications it sees, and these become
 * WebInspectorApplication entries. Separately, for every installed bundle identifier, device
 * notifications named identifier plus a NativeScript suffix are observed through the notification
 * proxy and turn into NativeScriptApplication entries. Entries are unique by identifier across
 * both sources. The NativeScript side is rebuilt each time the device reports that its
 * applications changed: old entries and subscriptions are dropped, new subscriptions are made, and
 * then an attach availability query is posted to each application.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using iMobileDeviceSharp;
using iMobileDeviceSharp.NotificationProxy;
using Telerik.BlackDragon.Client.Collections;
using Telerik.BlackDragon.Client.ComponentModel;
using Telerik.BlackDragon.Client.Mobile.iOS.Inspector;
using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Common.Collections;
using Telerik.BlackDragon.Common.Helpers;
using WebInspectorServiceApplication = iMobileDeviceSharp.WebInspectorRemote.Application;
using WebInspectorServiceClient = iMobileDeviceSharp.WebInspectorRemote.WebInspectorClient;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    internal class iOSWebInspector : IWebInspector
    {
        #region Fields

        private const string NativeScriptDebuggablePropertyKey = "NativeScriptDebuggable";
        private const string AppLaunchingNotificationSuffix = ":NativeScript.Debug.AppLaunching";
        private const string AttachAvailabilityQueryNotificationSuffix = ":NativeScript.Debug.AttachAvailabilityQuery";
        private const string AttachAvailableNotificationSuffix = ":NativeScript.Debug.AttachAvailable";
        private const string AttachRequestNotificationSuffix = ":NativeScript.Debug.AttachRequest";
        private const string AttachResponseNotificationSuffix = ":NativeScript.Debug.ReadyForAttach";
        private const string AppDisconnectedNotificationSuffix = ":NativeScript.Debug.AppDisconnected";
        private const string AppDidBecomeActiveNotificationSuffix = ":NativeScript.Debug.ApplicationDidBecomeActive";
        private const string AppWillResignActiveNotificationSuffix = ":NativeScript.Debug.ApplicationWillResignActive";

        private readonly WebInspectorServiceClient webInspector;
        private readonly NotificationProxyClient notificationClient;
        /// <summary>
        /// Shared by both sources and exposed read-only through ConnectedApplications; each add
        /// checks for an existing identifier first.
        /// </summary>
        private readonly SynchronizedObservableCollection<IInspectableApplication> connectedApplications;
        private readonly iOSDevice device;

        /// <summary>
        /// Composite of the five notification subscriptions made by the last rescan; it is null
        /// until the first rescan subscribes and again after UnsubscribeObservers.
        /// </summary>
        private IDisposable notificationsObserver;

        #endregion

        #region Construction

        internal iOSWebInspector(iOSDevice device, NotificationProxyClient notificationProxy)
        {
            this.notificationClient = notificationProxy;
            this.device = device;
            device.ApplicationsChanged += OnApplicationsChanged;

            webInspector = new WebInspectorServiceClient(device, notificationProxy);
            webInspector.ApplicationConnected += OnWebInspectorApplicationConnected;
            webInspector.ApplicationDisconnected += OnWebInspectorApplicationDisconnected;

            // Applications the service client already lists at construction are wrapped here;
            // later ones arrive through the ApplicationConnected handler.
            this.connectedApplications =
                new SynchronizedObservableCollection<IInspectableApplication>(webInspector.ConnectedApplications.Select(a => new WebInspectorApplication(a)));
            this.ConnectedApplications = this.connectedApplications.ToObservableEnumerable();

            // The returned task is not awaited, so the constructor returns before the
            // installed-application scan and the notification subscriptions finish.
            this.AddNativeScriptApplications();
        }

        #endregion

        #region IWebInspector implementation

        public IObservableEnumerable<IInspectableApplication> ConnectedApplications { get; private set; }

        public void Dispose()
        {
            this.webInspector.Dispose();
            this.UnsubscribeObservers();
        }

        #endregion

        #region Methods

        private void OnApplicationsChanged(object sender, EventArgs e)
        {
            this.AddNativeScriptApplications();
        }

        private void SubscribeObservers(IEnumerable<string> applicationIdentifiers)
        {
            var subscriptions = this.SubscribeObserversCore(applicationIdentifiers);
            // CompositeDisposable enumerates the iterator right away, so all five subscriptions
            // are created here and disposed together.
            this.notificationsObserver = new CompositeDisposable(subscriptions);
        }

        private IEnumerable<IDisposable> SubscribeObserversCore(IEnumerable<string> applicationIdentifiers)
        {
            // Launching, attach available and became active each add the application; the two
            // kinds below, disconnected and will resign active, remove it.
            yield return this.ObserveNotifications(applicationIdentifiers, AppLaunchingNotificationSuffix, this.OnApplicationConnectedNotification);
            yield return this.ObserveNotifications(applicationIdentifiers, AttachAvailableNotificationSuffix, this.OnApplicationConnectedNotification);
            yield return this.ObserveNotifications(applicationIdentifiers, AppDidBecomeActiveNotificationSuffix, this.OnApplicationConnectedNotification);

            yield return this.ObserveNotifications(applicationIdentifiers, AppDisconnectedNotificationSuffix, this.OnApplicationDisconnectedNotification);
            yield return this.ObserveNotifications(applicationIdentifiers, AppWillResignActiveNotificationSuffix, this.OnApplicationDisconnectedNotification);
        }

        private IDisposable ObserveNotifications(IEnumerable<string> applicationIdentifiers, string notificationSuffix, Action<string, string> notificationObserver)
        {
            // Each identifier gets the suffix appended, so org.demo.app with
            // :NativeScript.Debug.AppLaunching becomes
            // org.demo.app:NativeScript.Debug.AppLaunching; one subscription covers all of them.
            var notificationsToObserver = applicationIdentifiers
                .Select(applicationIdentifier => applicationIdentifier + notificationSuffix)
                .ToArray();

            return this.notificationClient.ObserveNotifications(notificationsToObserver)
                                          .Subscribe(notification => notificationObserver(notification, notificationSuffix));
        }

        private void UnsubscribeObservers()
        {
            if (this.notificationsObserver != null)
            {
                this.notificationsObserver.Dispose();
                // Nulling the field keeps a repeated call from disposing the same composite twice.
                this.notificationsObserver = null;
            }
        }

        private void RemoveNativeScriptApplications()
        {
            var nativeScriptApplications = this.connectedApplications.OfType<NativeScriptApplication>();
            foreach (var application in nativeScriptApplications)
            {
                this.RemoveRemoteApplication(application);
            }
        }

        private async Task AddNativeScriptApplications()
        {
            // Bundle identifiers are read from each installed application's CFBundleIdentifier
            // entry.
            var installedApplications = await this.device.GetInstalledApplicationsAsync();
            var applicationIdentifiers = installedApplications.Select(plist => plist.GetValue<string>("CFBundleIdentifier")).ToArray();

            // Existing NativeScript entries and subscriptions are dropped before new ones are
            // made, so applications no longer installed disappear and the rest are added again as
            // their notifications arrive.
            this.RemoveNativeScriptApplications();
            this.UnsubscribeObservers();
            this.SubscribeObservers(applicationIdentifiers);

            // Queries go out only after subscribing, so an AttachAvailable notification that
            // follows a query is already being observed; each post is awaited before the next.
            var attachAvailabilityQueryNotifications = applicationIdentifiers.Select(identifier => identifier + AttachAvailabilityQueryNotificationSuffix);
            foreach (var notification in attachAvailabilityQueryNotifications)
            {
                await this.notificationClient.PostNotificationAsync(notification);
            }
        }

        private void OnApplicationConnectedNotification(string notification, string notificationSuffix)
        {
            var applicationId = GetApplicationId(notification, notificationSuffix);
            this.AddRemoteApplication(applicationId);
        }

        private void OnApplicationDisconnectedNotification(string notification, string notificationSuffix)
        {
            var applicationId = GetApplicationId(notification, notificationSuffix);
            // Removal by identifier is not limited to NativeScript entries: a web inspector entry
            // with the same identifier is removed and disposed too.
            this.RemoveRemoteApplication(applicationId);
        }

        private void OnWebInspectorApplicationConnected(object sender, iMobileDeviceSharp.WebInspectorRemote.ApplicationEventArgs e)
        {
            this.AddRemoteApplication(e.Application);
        }

        private void OnWebInspectorApplicationDisconnected(object sender, iMobileDeviceSharp.WebInspectorRemote.ApplicationEventArgs e)
        {
            this.RemoveRemoteApplication(e.Application.Identifier);
        }

        private void AddRemoteApplication(WebInspectorServiceApplication remoteApplication)
        {
            // Skipped when any entry of either kind already has this identifier.
            if (!this.HasRemoteApplication(remoteApplication.Identifier))
            {
                var application = new WebInspectorApplication(remoteApplication);
                this.connectedApplications.Add(application);
            }
        }

        private void AddRemoteApplication(string applicationIdentifier)
        {
            if (!this.HasRemoteApplication(applicationIdentifier))
            {
                var remoteApplication = new NativeScriptApplication(applicationIdentifier, this.notificationClient, this.device);
                // Wires a Faulted handler that removes and disposes this entry, using the add and
                // remove delegates given to HandleOnce.
                EventHelper.HandleOnce(
                    (sender, eventArgs) => this.RemoveRemoteApplication(remoteApplication),
                    eventHandler => remoteApplication.Faulted += eventHandler,
                    eventHandler => remoteApplication.Faulted -= eventHandler);

                this.connectedApplications.Add(remoteApplication);
            }
        }

        private void RemoveRemoteApplication(string applicationIdentifier)
        {
            var application = this.GetRemoteApplication(applicationIdentifier);
            if (application != null)
            {
                this.RemoveRemoteApplication(application);
            }
        }

        private void RemoveRemoteApplication(IInspectableApplication remoteApplication)
        {
            // The entry is disposed only after it leaves the list, so list observers never see a
            // disposed entry still listed.
            this.connectedApplications.Remove(remoteApplication);
            remoteApplication.Dispose();
        }

        private bool HasRemoteApplication(string applicationIdentifier)
        {
            return this.GetRemoteApplication(applicationIdentifier) != null;
        }

        private IInspectableApplication GetRemoteApplication(string applicationIdentifier)
        {
            // Identifiers are compared with ordinal string equality, and the first match wins.
            return this.connectedApplications.FirstOrDefault(application => application.Identifier == applicationIdentifier);
        }

        private static string GetApplicationId(string notification, string notificationSuffix)
        {
            // Assumes the name ends with the suffix: org.demo.app:NativeScript.Debug.AppLaunching
            // is 44 characters and the suffix is 32, so Substring(0, 12) gives org.demo.app.
            return notification.Substring(0, notification.Length - notificationSuffix.Length);
        }

        #endregion
    }
}
