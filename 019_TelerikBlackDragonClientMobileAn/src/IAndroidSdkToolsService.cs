/*
 * Lists virtual devices asynchronously, and runs the AVD manager or an emulator as observable
 * streams of output lines.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    public interface IAndroidSdkToolsService
    {
        Task<IEnumerable<IAndroidVirtualDevice>> GetAndroidVirtualDevicesAsync();

        IObservable<string> RunAvdManager();

        IObservable<string> RunEmulator(IAndroidVirtualDevice avd);
    }
}
