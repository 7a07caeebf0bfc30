namespace Telerik.BlackDragon.Client.Mobile.iOS.Inspector
{
    using System;
    using System.Collections.ObjectModel;
    using iMobileDeviceSharp.NotificationProxy;
    using Telerik.BlackDragon.Client.Mobile.WebInspector;
    using Telerik.BlackDragon.Common.Collections;

    /// <summary>
    /// A NativeScript app found through device notifications. It has no list of pages: its one
    /// view is the app's script runtime, reached through the same notifications.
    /// </summary>
    internal class NativeScriptApplication : IInspectableApplication
    {
        private const string DisplayNameFormat = "{0} (NativeScript)";

        private readonly NativeScriptWebView view;

        public NativeScriptApplication(string applicationIdentifier, NotificationProxyClient notificationClient, iOSDevice device)
        {
            this.ApplicationIdentifier = applicationIdentifier;
            this.DisplayName = string.Format(DisplayNameFormat, applicationIdentifier);
            this.view = new NativeScriptWebView(applicationIdentifier, notificationClient, device);
            this.Views = new ObservableCollection<IRemoteDebuggable> { this.view }.ToObservableEnumerable();
        }

        /// <summary>
        /// Raised when the runtime's connection fails, so the inspector drops the app.
        /// </summary>
        public event EventHandler Faulted
        {
            add { this.view.Faulted += value; }
            remove { this.view.Faulted -= value; }
        }

        /// <summary>
        /// The bundle identifier, so one app is listed once.
        /// </summary>
        public string Identifier
        {
            get { return this.ApplicationIdentifier; }
        }

        public string ApplicationIdentifier { get; private set; }

        public string DisplayName { get; private set; }

        public IObservableEnumerable<IRemoteDebuggable> Views { get; private set; }

        public void Dispose()
        {
            this.view.Dispose();
        }
    }
}
