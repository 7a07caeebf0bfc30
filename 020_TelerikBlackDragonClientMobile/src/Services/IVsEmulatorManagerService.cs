/*
 * Reports and refreshes whether an emulator manager is installed, and runs it as an observable
 * string stream. It also starts one emulator by id and name and lists devices of the generic type.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.Services
{
    public interface IVsEmulatorManagerService<TVirtualDevice>
    {
        bool IsEmulatorManagerInstalled();

        void RefreshIsEmulatorManagerInstalled();

        IObservable<string> RunEmulatorManager();

        Task<string> RunEmulatorAsync(string deviceId, string deviceName);

        Task<IEnumerable<TVirtualDevice>> GetDevicesAsync();
    }
}
