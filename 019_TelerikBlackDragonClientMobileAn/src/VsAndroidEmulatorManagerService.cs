/*
 * Adapts the shared emulator manager base to Android: it parses device lines from the manager tool
 * and, after a launch, works out which adb device the started emulator became. While listening,
 * each DeviceFound event for an emulator triggers repeated runs of the manager tool with the
 * launched device's id. The adb serial number the tool prints is compared with the found device's
 * identifier, and a match completes the shared TaskCompletionSource with that identifier. The
 * listening flag and the stored handler are shared by the start, stop and matching paths, so
 * stopping ends retry loops and unsubscribes the same delegate.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Logging;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    [Export(typeof(IVsAndroidEmulatorManagerService))]
    public class VsAndroidEmulatorManagerService : VsEmulatorManagerServiceBase<IVsAndroidVirtualDevice>, IVsAndroidEmulatorManagerService
    {
        /// <summary>
        /// Milliseconds waited between attempts while the tool reports no serial number; with ten
        /// tries, this bounds the polling for one found device to roughly ten seconds.
        /// </summary>
        private const int TryGetAdbSerialNumberDelay = 1000;
        private const int GetAdbSerialNumberMaxTries = 10;

        private EventHandler<EventArgs<IMobileDevice>> onDeviceFound;
        private bool listenForDeviceFound;

        protected override DevicePlatform Platform
        {
            get { return DevicePlatform.Android; }
        }

        protected override string DeviceIdPropertyName
        {
            get { return "AdbSerialNumber"; }
        }

        protected override void ParseAndAddDevice(IList<IVsAndroidVirtualDevice> devices, string deviceData)
        {
            // A line must split on '|' into exactly three trimmed fields: "a | b | c" gives a, b
            // and c, while any other field count is logged silently and skipped.
            var splittedStr = deviceData.Split(new[] { '|' });
            var trimmedSplittedStr = splittedStr.Select(item => item.Trim()).ToArray();

            if (trimmedSplittedStr.Length == 3)
            {
                var avd = new VsAndroidVirtualDevice(trimmedSplittedStr[0], trimmedSplittedStr[1], trimmedSplittedStr[2]);
                devices.Add(avd);
            }
            else
            {
                this.Logger.LogSilently(string.Format("Invalid Android emulator device: {0}", deviceData));
            }
        }

        protected override void StartListeningForDeviceFound(string vsEmulatorManagerDeviceId, TaskCompletionSource<string> emulatorIdTaskCompletionSource)
        {
            this.listenForDeviceFound = true;

            this.onDeviceFound = async (s, e) =>
                {
                    await this.TryGetEmulatorId(e.Value, vsEmulatorManagerDeviceId, emulatorIdTaskCompletionSource);
                };

            this.DeviceService.DeviceFound += this.onDeviceFound;
        }

        protected override void StopListeningForDeviceFound(TaskCompletionSource<string> emulatorIdTaskCompletionSource, bool isAlreadyRunning)
        {
            this.DeviceService.DeviceFound -= this.onDeviceFound;
            this.listenForDeviceFound = false;

            // An already running emulator faults the task with VsEmulatorAlreadyRunningException;
            // any other stop cancels it.
            if (isAlreadyRunning)
            {
                emulatorIdTaskCompletionSource.SetException(new VsEmulatorAlreadyRunningException());
            }
            else
            {
                emulatorIdTaskCompletionSource.SetCanceled();
            }
        }

        private async Task TryGetEmulatorId(IMobileDevice device, string vsEmulatorManagerDeviceId, TaskCompletionSource<string> emulatorIdTaskCompletionSource)
        {
            if (device.IsEmulator)
            {
                var deviceId = device.Identifier;

                // null means the tool has not reported a serial number yet, so the check is
                // retried. false ends the loop for this device but leaves the handler waiting for
                // other devices. true completes the task and unsubscribes.
                bool? matches = null;
                int i = 0;
                while (this.listenForDeviceFound && !matches.HasValue && i++ < GetAdbSerialNumberMaxTries)
                {
                    matches = await this.MatchesVsDeviceIdAsync(vsEmulatorManagerDeviceId, deviceId);
                    if (matches.HasValue)
                    {
                        if (matches.Value)
                        {
                            this.DeviceService.DeviceFound -= this.onDeviceFound;
                            this.onDeviceFound = null;
                            emulatorIdTaskCompletionSource.SetResult(deviceId);
                        }
                    }
                    else if (this.listenForDeviceFound)
                    {
                        await Task.Delay(TryGetAdbSerialNumberDelay);
                    }
                }

                // After ten unanswered tries, i ends above the limit and the task is cancelled. If
                // the tenth try matched, the task is already completed and the guard skips
                // cancelling.
                if (i >= GetAdbSerialNumberMaxTries)
                {
                    if (!emulatorIdTaskCompletionSource.Task.IsCompleted)
                    {
                        emulatorIdTaskCompletionSource.SetCanceled();
                    }
                }
            }
        }

        private Task<bool?> MatchesVsDeviceIdAsync(string vsEmulatorManagerDeviceId, string adbDeviceId)
        {
            var checkDeviceIdArgsString = string.Format(this.DeviceIdArgsFormat, vsEmulatorManagerDeviceId);
            var observable = ProcessHelper.StartProcess(this.EmulatorManagerCmdFilePath, checkDeviceIdArgsString, this.Logger);

            var checkResultTaskCompletionSource = new TaskCompletionSource<bool?>();

            observable.Subscribe(processOutput =>
                {
                    try
                    {
                        // The second '|' field of the output line is the adb serial number; output
                        // without a '|' throws here and is reported as no match.
                        var adbDeviceIdFromCommandResult = processOutput.Split(new[] { '|' })[1].Trim();
                        if (string.IsNullOrEmpty(adbDeviceIdFromCommandResult))
                        {
                            checkResultTaskCompletionSource.SetResult(null);
                        }
                        else
                        {
                            checkResultTaskCompletionSource.SetResult(adbDeviceIdFromCommandResult == adbDeviceId);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Logger.LogException(ex);
                        checkResultTaskCompletionSource.SetResult(false);
                    }
                });

            return checkResultTaskCompletionSource.Task;
        }
    }
}
