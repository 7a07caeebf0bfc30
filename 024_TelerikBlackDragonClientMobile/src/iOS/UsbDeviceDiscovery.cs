/*
 * Finds iOS devices attached over USB through a usbmux listener that starts once MEF imports are
 * in place. Each found device gets a cancellation token source keyed by its serial number, and
 * only the first arrival for a serial starts creating it. Creating a device fetches a pair record,
 * builds an iOSDevice and adds it. A locked device prompts the user and retries, while other
 * failures retry after a delay and are logged once attempts run out. A lost device has any pending
 * creation cancelled and is removed if it was already added.
 */
using iMobileDeviceSharp.Discovery.USB;
using iMobileDeviceSharp.Lockdown;
using System.Reactive;
using System;
using System.Threading;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Core;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.Logging;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    [Export(typeof(IDeviceDiscovery))]
    internal class UsbDeviceDiscovery : DeviceDiscoveryBase<iOSDevice>, IPartImportsSatisfiedNotification
    {
        private UsbmuxDeviceListener listener;

        /// <summary>
        /// An entry exists while creation for that serial is pending. It lets DeviceLost cancel the
        /// work and blocks a second creation for the same device.
        /// </summary>
        private readonly ConcurrentDictionary<string, CancellationTokenSource> connectionCancellationTokens =
            new ConcurrentDictionary<string, CancellationTokenSource>();

        [Import]
        internal PairRecordProvider PairRecordProvider
        {
            get;
            set;
        }

        [Import]
        internal ILogger Logger
        {
            get;
            set;
        }

        [Import]
        internal IMessageDisplayService MessageDisplayService
        {
            get;
            set;
        }

        /// <summary>
        /// MEF calls this after setting the imported properties, so the handlers can rely on
        /// PairRecordProvider, Logger and MessageDisplayService. The listening task is not awaited.
        /// </summary>
        public void OnImportsSatisfied()
        {
            this.listener = new UsbmuxDeviceListener();
            this.listener.DeviceFound += this.OnListenerDeviceFound;
            this.listener.DeviceLost += this.OnListenerDeviceLost;

            this.listener.StartListeningAsync().IgnoreExceptions();
        }

        private void OnListenerDeviceFound(UsbmuxDevice device)
        {
            var deviceCancellationToken = new CancellationTokenSource();
            // TryAdd fails when the serial is already pending, so a repeated DeviceFound starts no
            // second creation. The call below is not awaited.
            if (this.connectionCancellationTokens.TryAdd(device.SerialNumber, deviceCancellationToken))
            {
                // With 3 tries, a device that keeps failing is attempted four times, with tries at
                // 3, 2, 1 and 0, before the exception is logged.
                this.CreateAndAddDevice(device, 3, deviceCancellationToken.Token);
            }
        }

        private void OnListenerDeviceLost(UsbmuxDevice device)
        {
            var serialNumber = device.SerialNumber;

            CancellationTokenSource cancellationTokenSource;
            if (this.connectionCancellationTokens.TryRemove(serialNumber, out cancellationTokenSource))
            {
                // The token is only checked at the start of each attempt, so cancelling stops
                // later retries but not an attempt already running.
                cancellationTokenSource.Cancel();
            }
            if (this.ContainsDevice(serialNumber))
            {
                this.RemoveDevice(serialNumber);
            }
        }

        private async Task CreateAndAddDevice(UsbmuxDevice device, int tries, CancellationToken cancellationToken)
        {
            var shouldWaitForDeviceToBeUnlocked = false;
            Exception exception = null;
            try
            {
                // When the token was cancelled by DeviceLost, the method falls through with no
                // exception and does nothing.
                if (!cancellationToken.IsCancellationRequested)
                {
                    var pairRecord = await this.PairRecordProvider.ProvidePairRecordForDeviceAsync(device).OnDefaultScheduler();
                    var mobileDevice = await iOSDevice.CreateAsync(device, pairRecord).OnDefaultScheduler();
                    this.AddDevice(mobileDevice);
                    // Dropping the entry after a successful add lets a later DeviceFound for this
                    // serial start a fresh creation.
                    this.connectionCancellationTokens.Remove(device.SerialNumber);
                }
            }
            catch(DeviceLockedException)
            {
                shouldWaitForDeviceToBeUnlocked = true;
            }
            catch (Exception ex)
            {
                // we need to wait until async methods are available in catch blocks
                exception = ex;
            }

            if (shouldWaitForDeviceToBeUnlocked)
            {
                // The user's answer is awaited here, outside the catch block.
                var result = await this.MessageDisplayService.ShowMessage(
                    "Unlock the iOS device screen, confirm that you trust the computer (if prompted), and click OK.",
                    "The iOS device is locked",
                    MessageBoxButton.OKCancel,
                    NotificationImage.Information);

                if (result == MessageBoxResult.OK)
                {
                    // OK retries with the same tries count, so waiting for an unlock does not use
                    // up attempts. The retry is not awaited, and this call returns at once.
                    this.CreateAndAddDevice(device, tries, cancellationToken);
                }

                return;
            }

            if (exception != null)
            {
                if (tries > 0)
                {
                    // Waits 10000 ms before the next attempt. For example, tries 1 retries with 0,
                    // and a failure then reaches the log branch.
                    await Task.Delay(10000).OnDefaultScheduler();
                    this.CreateAndAddDevice(device, --tries, cancellationToken);
                }
                else
                {
                    this.Logger.LogException(exception);
                }
            }
        }
    }
}
