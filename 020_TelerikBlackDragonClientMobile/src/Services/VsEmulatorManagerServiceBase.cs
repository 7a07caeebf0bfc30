/*
 * Drives the Visual Studio Emulator Manager tools for one device platform. The constructor builds
 * argument strings from the derived class's overrides, and the tool folder is resolved lazily from
 * the registry. Listing devices and launching an emulator both run emulatorcmd.exe and consume its
 * output lines as an observable. Derived classes parse the device lines and complete the launch
 * task through their device-found listeners.
 */
namespace Telerik.BlackDragon.Client.Mobile.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Reactive.Linq;
    using System.Threading.Tasks;
    using Microsoft.Win32;
    using Common.Helpers;
    using Common.Data.MobileService;
    using Logging;

    public abstract class VsEmulatorManagerServiceBase<TVirtualDevice> : IVsEmulatorManagerService<TVirtualDevice>
    {
        /// <summary>
        /// Shared with derived classes for splitting the fields of a device output line.
        /// </summary>
        protected const char DeviceDataSeparator = '|';

        private const string EmulatorManagerCmdFileName = "emulatorcmd.exe";
        private const string EmulatorManagerFileName = "emulatormgr.exe";
        private const string ArgsSeparator = " ";
        private const string TypeDeviceArg = "/type:device";
        private const string NoHeaderArg = "/noheader";
        private const string DeviceIdFormat = "/id:{0}";
        /// <summary>
        /// The probing line also contains the already-running text, so it must be excluded. Both
        /// texts are lowercase because output is compared after ToLowerInvariant.
        /// </summary>
        private const string DetermineEmulatorIsAlreadyRunningMessage = "determining if emulator is already running";
        private const string EmulatorIsAlreadyRunningMessage = "emulator is already running";

        private readonly string skuArg;
        private readonly string devicesListArgs;

        private readonly string deviceLaunchArgsFormat;

        private Lazy<string> emulatorManagerFolderPath;
        private Lazy<string> emulatorManagerCmdFilePath;
        private Lazy<string> emulatorManagerFilePath;

        /// <summary>
        /// This and DeviceIdPropertyName are read from the base constructor, so overrides run
        /// before the derived constructor body and must not rely on its state.
        /// </summary>
        protected abstract Common.Data.MobileService.DevicePlatform Platform { get; }

        protected abstract string DeviceIdPropertyName { get; }

        /// <summary>
        /// Derived classes must complete the given source with the emulator identifier when the
        /// device appears, because RunEmulatorAsync never sets it itself.
        /// </summary>
        protected abstract void StartListeningForDeviceFound(
            string deviceId,
            TaskCompletionSource<string> emulatorIdTaskCompletionSource);

        /// <summary>
        /// Called with true when the tool reports the emulator is already running, and with false
        /// when the process fails.
        /// </summary>
        protected abstract void StopListeningForDeviceFound(
            TaskCompletionSource<string> emulatorIdTaskCompletionSource,
            bool isAlreadyRunning);

        /// <summary>
        /// Receives each raw output line of the list command and appends a device when the line
        /// yields one.
        /// </summary>
        protected abstract void ParseAndAddDevice(IList<TVirtualDevice> devices, string deviceData);

        public VsEmulatorManagerServiceBase()
        {
            // For a platform whose enum name is X this gives "/sku:X", and the list arguments
            // become "/sku:X /type:device list /noheader /state:installed".
            this.skuArg = string.Format("/sku:{0}", this.Platform.ToString());
            this.devicesListArgs = string.Join(ArgsSeparator, new[] { this.skuArg, TypeDeviceArg, "list", NoHeaderArg, "/state:installed" });

            // {0} survives the Join as a placeholder, giving "/sku:X launch /id:{0}" for a later
            // string.Format.
            this.deviceLaunchArgsFormat = string.Join(ArgsSeparator, new[] { this.skuArg, "launch", DeviceIdFormat });
            this.DeviceIdArgsFormat = string.Join(ArgsSeparator, new[] { this.skuArg, TypeDeviceArg, "detail", string.Format("/property:{0}", this.DeviceIdPropertyName), NoHeaderArg, DeviceIdFormat });

            // Creates the lazy path fields; without this the path properties would throw. No
            // registry read happens until first access.
            this.RefreshIsEmulatorManagerInstalled();
        }

        [Import]
        public IDeviceService DeviceService { get; set; }

        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        protected string EmulatorManagerFolderPath
        {
            get { return this.emulatorManagerFolderPath.Value; }
        }

        protected string EmulatorManagerCmdFilePath
        {
            get { return this.emulatorManagerCmdFilePath.Value; }
        }

        protected string EmulatorManagerFilePath
        {
            get { return this.emulatorManagerFilePath.Value; }
        }

        protected string DeviceIdArgsFormat { get; private set; }

        /// <summary>
        /// The empty-folder check comes first and short-circuits, so a missing registry entry
        /// yields false without probing bare file names.
        /// </summary>
        public bool IsEmulatorManagerInstalled()
        {
            return !string.IsNullOrEmpty(this.EmulatorManagerFolderPath) &&
                   this.FileSystemHelper.FileExists(this.EmulatorManagerCmdFilePath) &&
                   this.FileSystemHelper.FileExists(this.EmulatorManagerFilePath);
        }

        /// <summary>
        /// New Lazy instances discard the cached values, so the next path access re-reads the
        /// registry. Both file paths derive from the folder value.
        /// </summary>
        public void RefreshIsEmulatorManagerInstalled()
        {
            this.emulatorManagerFolderPath = new Lazy<string>(this.GetEmulatorManagerFolderPath);

            this.emulatorManagerCmdFilePath = new Lazy<string>(
                () => Path.Combine(this.EmulatorManagerFolderPath, EmulatorManagerCmdFileName));

            this.emulatorManagerFilePath = new Lazy<string>(
                () => Path.Combine(this.EmulatorManagerFolderPath, EmulatorManagerFileName));
        }

        public IObservable<string> RunEmulatorManager()
        {
            // Starts the manager executable with only the sku argument and returns its output
            // observable.
            return ProcessHelper.StartProcess(this.EmulatorManagerFilePath, this.skuArg, this.Logger);
        }

        public Task<string> RunEmulatorAsync(string deviceId, string deviceName)
        {
            var processArgs = string.Format(this.deviceLaunchArgsFormat, deviceId);
            // Listening starts before the process is launched, so the derived class is ready when
            // the device appears; the task completes only from those listeners.
            var emulatorIdTaskCompletionSource = new TaskCompletionSource<string>();
            this.StartListeningForDeviceFound(deviceId, emulatorIdTaskCompletionSource);

            var processObservable = ProcessHelper.StartProcess(this.EmulatorManagerCmdFilePath, processArgs, this.Logger);
            processObservable.Subscribe(
                (processStartMessage) =>
                    {
                        // The match ignores case: "Emulator is already running" counts, while
                        // "Determining if emulator is already running" is skipped.
                        if (processStartMessage.ToLowerInvariant().Contains(EmulatorIsAlreadyRunningMessage) &&
                            !processStartMessage.ToLowerInvariant().Contains(DetermineEmulatorIsAlreadyRunningMessage))
                        {
                            this.StopListeningForDeviceFound(emulatorIdTaskCompletionSource, true);

                            // Finds an XDE process whose window title ends with the device name
                            // and brings it to the front. If none is found, nothing is focused.
                            var emulatorProcess = Process.GetProcesses().FirstOrDefault(process => process.ProcessName == "XDE" && process.MainWindowTitle.EndsWith(deviceName));
                            if (emulatorProcess != null)
                            {
                                NativeMethods.SetForegroundWindow(emulatorProcess.MainWindowHandle);
                            }
                        }

                        this.LogDebugMessage(processStartMessage);
                    },
                error =>
                    {
                        this.StopListeningForDeviceFound(emulatorIdTaskCompletionSource, false);
                        this.LogDebugMessage(error.Message);
                    });

            return emulatorIdTaskCompletionSource.Task;
        }

        /// <summary>
        /// Each output line goes to ParseAndAddDevice. The list is handed over only on completion,
        /// and an error faults the returned task.
        /// </summary>
        public Task<IEnumerable<TVirtualDevice>> GetDevicesAsync()
        {
            var vmListTaskCompletionSource = new TaskCompletionSource<IEnumerable<TVirtualDevice>>();
            var processObservable = ProcessHelper.StartProcess(this.EmulatorManagerCmdFilePath, this.devicesListArgs, this.Logger);
            var devices = new List<TVirtualDevice>();
            processObservable.Subscribe(
                deviceData => this.ParseAndAddDevice(devices, deviceData),
                error => vmListTaskCompletionSource.TrySetException(error),
                () => vmListTaskCompletionSource.TrySetResult(devices));

            return vmListTaskCompletionSource.Task;
        }

        /// <summary>
        /// Reads HKLM Software\Microsoft\EmulatorManager, takes the highest-versioned subkey and
        /// returns the directory of its InstallPath value. A missing key, no subkeys or no
        /// InstallPath give an empty string.
        /// </summary>
        private string GetEmulatorManagerFolderPath()
        {
            var folder = string.Empty;
            using (var emulatorManagerKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\EmulatorManager\"))
            {
                if (emulatorManagerKey != null)
                {
                    var subKeyNames = emulatorManagerKey.GetSubKeyNames();
                    if (subKeyNames.Any())
                    {
                        // Sorting by Version puts "10.0" above "9.0", which string order would
                        // reverse. Unparseable names map to null and sort last.
                        var versionKeys = subKeyNames.OrderByDescending(this.ParseVersionKey);
                        using (var versionKey = emulatorManagerKey.OpenSubKey(versionKeys.First()))
                        {
                            var filePath = versionKey.GetValue("InstallPath") as string;
                            if (filePath != null)
                            {
                                folder = Path.GetDirectoryName(filePath);
                            }
                        }
                    }
                }
            }

            return folder;
        }

        /// <summary>
        /// Logs the name and returns null when it is not a valid version.
        /// </summary>
        private Version ParseVersionKey(string versionKey)
        {
            Version version;
            if (!Version.TryParse(versionKey, out version))
            {
                this.LogDebugMessage(string.Format("Failed to handle version: {0}", versionKey));
            }

            return version;
        }

        private void LogDebugMessage(string message)
        {
            this.Logger.LogDebug("Visual Studio Emulator Manager: {0}", message);
        }
    }
}
