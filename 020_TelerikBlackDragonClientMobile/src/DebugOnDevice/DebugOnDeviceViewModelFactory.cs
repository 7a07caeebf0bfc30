/*
 * Builds a debug-on-device view model for a device id, device version and remote debuggable
 * target, then has the composition service satisfy its imports once before returning it to the
 * caller.
 */
using System;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    [Export(typeof(IDebugOnDeviceViewModelFactory))]
    public class DebugOnDeviceViewModelFactory : IDebugOnDeviceViewModelFactory
    {
        [Import]
        public ICompositionService CompositionService { get; set; }

        public IDebugOnDeviceViewModel Create(string deviceId, Version deviceVersion, IRemoteDebuggable remoteDebuggable)
        {
            var viewModel = new DebugOnDeviceViewModel(deviceId, deviceVersion, remoteDebuggable);
            this.CompositionService.SatisfyImportsOnce(viewModel);

            return viewModel;
        }
    }
}
