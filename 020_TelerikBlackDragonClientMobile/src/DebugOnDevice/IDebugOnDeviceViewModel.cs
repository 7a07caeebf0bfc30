/*
 * A disposable view model for one device debugging session. It exposes the device id, the debug
 * target and its content, and raises events when the connection closes or faults.
 */
using System;
using Telerik.BlackDragon.Client.Mobile.WebInspector;

namespace Telerik.BlackDragon.Client.Mobile.DebugOnDevice
{
    public interface IDebugOnDeviceViewModel : IDisposable
    {
        event EventHandler ConnectionClosed;
        event EventHandler ConnectionFaulted;

        string DeviceId { get; }
        IRemoteDebuggable RemoteDebuggable { get; }

        object Content { get; }
    }
}
