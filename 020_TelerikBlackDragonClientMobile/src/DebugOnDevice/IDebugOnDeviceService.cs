/*
 * Declares one asynchronous call that shows on-device debugging for a device, its version and a
 * remote debuggable.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    public interface IDebugOnDeviceService
    {
        Task ShowAsync(string deviceId, Version deviceVersion, IRemoteDebuggable remoteWebView);
    }
}
