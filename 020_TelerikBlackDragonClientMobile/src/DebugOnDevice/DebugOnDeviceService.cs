/*
 * Opens one DevTools window per device and debuggable application, and reuses an open window by
 * focusing it. ShowAsync first awaits the bootstrapper, then looks the window up by a key built
 * from the device id and the application identifier. A new window gets a view model from the
 * factory, is stored in the dictionary, and closes itself the first time its view model reports
 * the connection closed or faulted. OnClosed removes the entry with the same key, recomputed from
 * the view model, and then disposes the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using Telerik.BlackDragon.Client.Mobile.WebInspector;
using Telerik.BlackDragon.Client.UI.DevTools;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    [Export(typeof(IDebugOnDeviceService))]
    public class DebugOnDeviceService : IDebugOnDeviceService
    {
        /// <summary>
        /// Open windows keyed by GetDebugOnDeviceViewId; an entry lives from its creation in
        /// ShowAsync until that window's Closed event.
        /// </summary>
        private readonly Dictionary<string, IDevToolsView> debugOnDeviceViews = new Dictionary<string, IDevToolsView>();

        [Import]
        public DebugOnDevicesBootstrapper DebugOnDevicesBootstrapper { get; set; }

        [Import]
        public IDebugOnDeviceViewModelFactory DebugOnDeviceViewModelFactory { get; set; }

        [Import]
        public ExportFactory<IDevToolsView> DevToolsViewFactory { get; set; }

        public async Task ShowAsync(string deviceId, Version deviceVersion, IRemoteDebuggable remoteDebuggable)
        {
            // The bootstrapper is awaited on every call, before the lookup, whether or not a
            // window already exists.
            await DebugOnDevicesBootstrapper.BootstrapAsync();

            var debugOnDeviceId = GetDebugOnDeviceViewId(deviceId, remoteDebuggable);

            IDevToolsView debugOnDeviceView;
            if (debugOnDeviceViews.TryGetValue(debugOnDeviceId, out debugOnDeviceView))
            {
                debugOnDeviceView.Focus();
            }
            else
            {
                debugOnDeviceView = DevToolsViewFactory.CreateExport().Value;

                // The entry is added before Show, so a later call with the same key focuses this
                // window instead of creating another one.
                debugOnDeviceViews.Add(debugOnDeviceId, debugOnDeviceView);
                debugOnDeviceView.Closed += this.OnClosed;

                var debugOnDeviceViewModel = DebugOnDeviceViewModelFactory.Create(deviceId, deviceVersion, remoteDebuggable);
                debugOnDeviceView.ViewModel = debugOnDeviceViewModel;

                debugOnDeviceView.Show();

                // A closed connection and a faulted connection both close the window; the add and
                // remove delegates let EventHelper.HandleOnce attach the handler to the view
                // model's event and detach it.
                EventHandler handleViewModelConnectionClosed = (_, args) => debugOnDeviceView.Close();
                EventHelper.HandleOnce(
                    handleViewModelConnectionClosed,
                    handler => debugOnDeviceViewModel.ConnectionClosed += handler,
                    handler => debugOnDeviceViewModel.ConnectionClosed -= handler);

                EventHandler handleViewModelConnectionFaulted = (_, args) => debugOnDeviceView.Close();
                EventHelper.HandleOnce(
                    handleViewModelConnectionFaulted,
                    handler => debugOnDeviceViewModel.ConnectionFaulted += handler,
                    handler => debugOnDeviceViewModel.ConnectionFaulted -= handler);
            }
        }

        private static string GetDebugOnDeviceViewId(string deviceId, IRemoteDebuggable remoteDebuggable)
        {
            // Example: device "abc" and application identifier "com.app" give the key
            // "abc_com.app", which is used both to find a window and to remove it.
            return string.Format("{0}_{1}", deviceId, remoteDebuggable.ApplicationIdentifier);
        }

        private void OnClosed(object sender, EventArgs e)
        {
            var debugOnDeviceView = (IDevToolsView)sender;
            // Unsubscribing first means OnClosed cannot run a second time for this view.
            debugOnDeviceView.Closed -= this.OnClosed;

            var debugOnDeviceViewModel = debugOnDeviceView.ViewModel as IDebugOnDeviceViewModel;
            // The key is rebuilt from the view model's DeviceId and RemoteDebuggable, so it
            // matches the stored key only if these hold the values given to ShowAsync.
            var debugOnDeviceViewId = GetDebugOnDeviceViewId(debugOnDeviceViewModel.DeviceId, debugOnDeviceViewModel.RemoteDebuggable);
            this.debugOnDeviceViews.Remove(debugOnDeviceViewId);

            debugOnDeviceViewModel.Dispose();
        }
    }
}
