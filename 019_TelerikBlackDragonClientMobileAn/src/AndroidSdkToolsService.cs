/*
 * Exported through MEF as the Android SDK tools service: it lists Android virtual devices and
 * launches the AVD manager and the emulator. Listing takes the AVD home from the location service
 * and collects the top-level *.ini files there. On a thread-pool task, each file is parsed, its
 * config.ini is resolved through the path or path.rel key, and a device is built from that config
 * and the ini's target value. Devices that cannot be resolved or parsed are dropped from the
 * result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Client.Mobile.Services;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.IO;

namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    [Export(typeof(IAndroidSdkToolsService))]
    internal class AndroidSdkToolsService : IAndroidSdkToolsService
    {
        private const string AvdIniFilePattern = "*.ini";

        private const string AvdConfigFileName = "config.ini";
        private const string PathKey = "path";
        private const string RelPathKey = "path.rel";
        private const string TargetKey = "target";
        private const string RunAvdManagerArg = "avd";

        [Import]
        public ILocalStorage LocalStorage { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public Task<IEnumerable<IAndroidVirtualDevice>> GetAndroidVirtualDevicesAsync()
        {
            var avdHome = this.AndroidSdkToolsLocationService.GetAndroidVirtualDevicesHomeDirectory();
            return this.GetAndroidVirtualDevices(avdHome);
        }

        private Task<IEnumerable<IAndroidVirtualDevice>> GetAndroidVirtualDevices(string avdHomeDir)
        {
            // The directory listing runs before Task.Run, so a missing AVD home throws
            // DirectoryNotFoundException to the caller synchronously instead of through the
            // returned task.
            var avdsFiles = this.GetAndroidVirtualDevicesFilesList(avdHomeDir);

            return this.CreateAndroidVirtualDevices(avdsFiles);
        }

        private IEnumerable<FileSystemReference> GetAndroidVirtualDevicesFilesList(string avdHome)
        {
            var avdHomeDir = FileSystemReference.FromPath(avdHome);
            if (this.LocalStorage.Exists(avdHomeDir))
            {
                // Only the top directory is searched; each device name later comes from its ini
                // file name without the extension, so Foo.ini gives Foo.
                return System.IO.Directory.GetFiles(avdHome, AvdIniFilePattern, SearchOption.TopDirectoryOnly)
                    .Select(path => FileSystemReference.FromPath(path));
            }

            throw new DirectoryNotFoundException("avd declarations' parent directory not found");
        }

        private Task<IEnumerable<IAndroidVirtualDevice>> CreateAndroidVirtualDevices(IEnumerable<FileSystemReference> avdFiles)
        {
            return Task.Run<IEnumerable<IAndroidVirtualDevice>>(() =>
                {
                    // ToArray forces every file to be read inside the background task, and null
                    // results are filtered out.
                    return avdFiles.Select(this.CreateAndroidVirtualDevice).Where(avd => avd != null).ToArray();
                });
        }

        private IAndroidVirtualDevice CreateAndroidVirtualDevice(FileSystemReference avdIniFile)
        {
            try
            {
                string avdName = avdIniFile.FileNameWithoutExtension;

                var avdPropertiesMap = IniFileParser.Parse(this.LocalStorage.GetContents(avdIniFile)); // main properties

                var avdConfigFile = this.GetAndroidVirtualDeviceConfigFileSystemReference(avdIniFile, avdPropertiesMap);
                // With no existing config.ini there is nothing to build the device from, so the
                // file is skipped without logging.
                if (avdConfigFile == null || !this.LocalStorage.Exists(avdConfigFile))
                {
                    return null;
                }

                AndroidVirtualDevice avd;

                string target = avdPropertiesMap[TargetKey];
                avd = AndroidVirtualDevice.CreateFrom(this.LocalStorage.GetContents(avdConfigFile), avdName, target);

                if (avd == null)
                {
                    this.Logger.LogMessage(string.Format("Unable to retrieve Android Virtual Device with name '{0}' and target '{1}'.", avdName, target));
                }

                return avd;
            }
            catch (Exception ex)
            {
                // Any exception while reading, parsing or looking up keys for one file is logged
                // and that file yields null, so one bad file does not fail the whole list.
                this.Logger.LogException(ex);
            }

            return null;
        }

        private FileSystemReference GetAndroidVirtualDeviceConfigFileSystemReference(FileSystemReference avdIniFile, IDictionary<string, string> mainPropertiesMap)
        {
            string absolutePath;
            FileSystemReference avdInfoIni = null;
            if (mainPropertiesMap.TryGetValue(PathKey, out absolutePath))
            {
                avdInfoIni = FileSystemReference.FromPath(Path.Combine(absolutePath, AvdConfigFileName));
            }

            // The absolute path is abandoned when the key is missing or empty, or when its
            // config.ini does not exist. If path.rel is also missing, the reference is returned
            // anyway (possibly null or nonexistent), and the caller's existence check rejects it.
            if (string.IsNullOrEmpty(absolutePath) || !this.LocalStorage.Exists(avdInfoIni))
            {
                // if path does not exist, try get relative path
                string relativePath;
                if (mainPropertiesMap.TryGetValue(RelPathKey, out relativePath))
                {
                    // path.rel is resolved against the ini file's grandparent: for
                    // C:\h\.android\avd\Foo.ini and path.rel avd\Foo.avd, the result is
                    // C:\h\.android\avd\Foo.avd\config.ini.
                    var avdSdkHomeDir = avdIniFile.GetParentDirectory().GetParentDirectory();

                    avdInfoIni = FileSystemReference.FromPath(Path.Combine(avdSdkHomeDir.Path, relativePath, AvdConfigFileName));
                }
            }

            return avdInfoIni;
        }

        [Import]
        public IAndroidSdkToolsLocationService AndroidSdkToolsLocationService { get; set; }

        [Import]
        public IAndroidEmulator AndroidEmulator { get; set; }

        public IObservable<string> RunAvdManager()
        {
            // Runs android.bat from the SDK tools directory with the single argument avd and
            // returns its output stream.
            return ProcessHelper.StartProcess(this.GetAndroidFilePath(), RunAvdManagerArg, this.Logger);
        }

        public IObservable<string> RunEmulator(IAndroidVirtualDevice avd)
        {
            return this.AndroidEmulator.Run(avd);
        }

        private string GetAndroidFilePath()
        {
            return Path.Combine(this.AndroidSdkToolsLocationService.GetSdkToolsHomeDirectory(), AndroidSdkToolsHelper.Android);
        }
    }
}
