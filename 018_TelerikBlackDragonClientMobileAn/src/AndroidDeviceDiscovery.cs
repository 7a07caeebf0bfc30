/*
 * Discovers Android devices through a debug bridge and reports them to the discovery base as
 * AndroidDevice instances. When composition completes, it creates a session-local shared counter
 * and mutex, starts the bridge on a background task, and hooks application exit to stop it. The
 * counter tracks how many instances have started a bridge, so the instance that brings it to zero
 * also kills the adb server. Connect and disconnect events from the bridge are handed to
 * background tasks, which add devices or remove them by serial number.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using System;
    using System.ComponentModel.Composition;
    using System.IO.MemoryMappedFiles;
    using System.Threading;
    using Telerik.BlackDragon.Client.Logging;
    using Telerik.BlackDragon.Client.Mobile.MadBee;
    using Telerik.BlackDragon.Client.Multithreading;
    using Telerik.BlackDragon.Client.Services;

    /// <summary>
    /// Shared creation policy gives one discovery instance per container, so the bridge is started
    /// once per composition.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IDeviceDiscovery))]
    public class AndroidDeviceDiscovery : DeviceDiscoveryBase<AndroidDevice>, IPartImportsSatisfiedNotification
    {
        #region Static readonly fields

        /// <summary>
        /// A fixed value that gives the memory-mapped file and mutex the same names in every
        /// process, which lets processes share one counter.
        /// </summary>
        private static readonly Guid memoryMappedFileGuid = new Guid("E15D48D8-CBE8-4D9E-A636-34535B7AE694");
        private static readonly string memoryMappedFileName = String.Format(@"Local\Welmelin_AndroidDeviceDiscovery_mmf_{0:N}", memoryMappedFileGuid);
        private static readonly string memoryMappedMutexName = String.Format(@"Local\Welmelin_AndroidDeviceDiscovery_mutex_{0:N}", memoryMappedFileGuid);

        #endregion

        #region Fields

        private MemoryMappedFile memoryMappedFile;
        private Mutex memoryMappedMutex;
        private AndroidDebugBridge adb;
        /// <summary>
        /// Written by the background start task and polled by StopBridge on the exit thread;
        /// volatile makes the polling loop see the write.
        /// </summary>
        private volatile bool bridgeStartEnded;

        #endregion

        #region Imports

        [Import]
        internal IApplicationService ApplicationService { get; set; }

        [Import]
        internal ILogger Logger { get; set; }

        #endregion

        #region IPartImportsSatisfiedNotification implementation

        /// <summary>
        /// The bridge starts in the background so composition does not block on bootstrapping adb.
        /// The finally block sets bridgeStartEnded even when the start throws, so StopBridge does
        /// not wait forever on a failed start.
        /// </summary>
        public void OnImportsSatisfied()
        {
            CreateMemoryMappedFile();

            TaskFactories.DefaultFactory.StartNew(() =>
            {
                try
                {
                    this.StartBridge();
                }
                finally
                {
                    this.bridgeStartEnded = true;
                }
            });

            this.ApplicationService.Exited += this.StopBridge;
        }

        #endregion

        #region Private methods

        private void CreateMemoryMappedFile()
        {
            if (MemoryMappedFileCreator.IsSupported)
            {
                // Holds one UInt32 at offset 0. When memory-mapped files are unsupported, both
                // fields stay null and the counter methods return 0.
                this.memoryMappedFile = MemoryMappedFileCreator.Create(memoryMappedFileName, sizeof(UInt32));
                this.memoryMappedMutex = MutexCreator.Create(memoryMappedMutexName);
            }
        }

        private void CloseMemoryMappedFile()
        {
            if (this.memoryMappedFile != null)
            {
                this.memoryMappedFile.Dispose();
                this.memoryMappedFile = null;
            }

            if (this.memoryMappedMutex != null)
            {
                this.memoryMappedMutex.Dispose();
                this.memoryMappedMutex = null;
            }
        }

        /// <summary>
        /// Reads, updates and writes the value under the named mutex, so concurrent processes do
        /// not lose updates; with a stored 2, a decrement writes and returns 1. Returns 0 when no
        /// file exists.
        /// </summary>
        private UInt32 UpdateAdbInstanceCount(Func<UInt32, UInt32> updateValueFunc)
        {
            if (this.memoryMappedFile != null)
            {
                using (new MutexLock(this.memoryMappedMutex))
                using (var accessor = this.memoryMappedFile.CreateViewAccessor())
                {
                    var value = accessor.ReadUInt32(0);

                    var newValue = updateValueFunc(value);
                    accessor.Write(0, newValue);

                    return newValue;
                }
            }

            return 0;
        }

        private UInt32 IncrementAdbInstanceCount()
        {
            // Pre-increment makes the lambda return the updated value. Arithmetic is unchecked, so
            // decrementing a stored 0 wraps to 4294967295.
            return this.UpdateAdbInstanceCount(value => ++value);
        }

        private UInt32 DecrementAdbInstanceCount()
        {
            return this.UpdateAdbInstanceCount(value => --value);
        }

        /// <summary>
        /// The null check makes repeat calls no-ops. The count is incremented only after the bridge
        /// is created and its handlers are attached; if creation throws, the count is untouched and
        /// adb stays null.
        /// </summary>
        private void StartBridge()
        {
            if (this.adb == null)
            {
                var adbPath = AdbBootstrapper.Bootstrap();

                this.adb = AndroidDebugBridge.CreateBridge(adbPath, restart: true);
                this.adb.DeviceConnected += this.OnDeviceConnected;
                this.adb.DeviceDisconnected += this.OnDeviceDisconnected;
                this.IncrementAdbInstanceCount();
            }
        }

        private void StopBridge(object sender, ApplicationExitedEventArgs e)
        {
            // Exit can arrive before the background start has created the bridge; this waits for
            // it, or for the start to end without one, since the count must be decremented
            // exactly once per increment.
            while (this.adb == null && !this.bridgeStartEnded)
            {
                Thread.Sleep(100);
            }

            if (this.adb == null)
            {
                this.CloseMemoryMappedFile();
                return;
            }

            // The adb server is killed only when this was the last counted instance, or when no
            // shared counter exists and the decrement returns 0.
            var isAdbClosingRequis = this.DecrementAdbInstanceCount() == 0;
            this.adb.Stop(killAdbServer: isAdbClosingRequis);

            this.CloseMemoryMappedFile();
        }

        private void OnDeviceConnected(object sender, DeviceEventArgs e)
        {
            TaskFactories.DefaultFactory.StartNew(() =>
            {
                // The AndroidDevice constructor reads properties and starts LogCat, so it runs off
                // the bridge's event thread.
                var device = new AndroidDevice(e.Device, this.Logger);
                this.AddDevice(device);
            });
        }

        private void OnDeviceDisconnected(object sender, DeviceEventArgs e)
        {
            TaskFactories.DefaultFactory.StartNew(() =>
            {
                // Removal is keyed by serial number, the same value AndroidDevice exposes as
                // Identifier.
                this.RemoveDevice(e.Device.SerialNumber);
            });
        }

        #endregion
    }
}
