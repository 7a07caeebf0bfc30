/*
 * Builds an on-device debugging view model from a device id, a device version and a remote
 * debuggable target.
 */
using System;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    public interface IDebugOnDeviceViewModelFactory
    {
        IDebugOnDeviceViewModel Create(string deviceId, Version deviceVersion, IRemoteDebuggable remoteDebuggable);
    }
}
