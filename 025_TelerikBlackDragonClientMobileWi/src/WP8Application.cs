/*
 * Wraps one installed Windows Phone application so the mobile layer can launch it, read its
 * LiveSync settings and reach its isolated storage as remote storage. GetLiveSyncSettingsAsync
 * fills in a configuration only for debug builds, taking it from the project file the app keeps in
 * its LiveSync folder. GetStorageAsync then hands that configuration, with the app's isolated
 * storage, to WP8RemoteStorage. Calls to the remote application run on the thread pool through
 * Task.Run.
 */
namespace Telerik.BlackDragon.Client.Mobile.WindowsPhone
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading.Tasks;
    using Connectivity;
    using IO;
    using Project;

    internal class WP8Application : MobileApplicationBase
    {
        private readonly WP8RemoteApplication application;

        public WP8Application(WP8RemoteApplication application, IDevice device, ProjectFramework framework)
            : base(application.ProductIdString, device, framework)
        {
            this.application = application;
        }

        /// <summary>
        /// Virtual so derived applications can change when LiveSync is offered; when it is false
        /// the returned settings are left as a plain new LiveSyncSettings.
        /// </summary>
        protected virtual bool SupportsLiveSync
        {
            get
            {
                return this.application.IsDebugConfiguration();
            }
        }

        public override Task<ILiveSyncSettings> GetLiveSyncSettingsAsync()
        {
            var settings = new LiveSyncSettings();

            if (this.SupportsLiveSync)
            {
                settings.ProtocolVersion = 1; // Version for next generation of LiveSync
                settings.Configuration = this.GetLiveSyncConfiguration();
            }

            return Task.FromResult<ILiveSyncSettings>(settings);
        }

        /// <summary>
        /// Reads Configuration from the given settings, so callers are expected to pass what
        /// GetLiveSyncSettingsAsync produced for this application.
        /// </summary>
        public override Task<IRemoteStorage> GetStorageAsync(ILiveSyncContext liveSyncContext, ILiveSyncSettings liveSyncSettings)
        {
            var storage = new WP8RemoteStorage(liveSyncContext, liveSyncSettings.Configuration, this.application.IsolatedStorage);
            return Task.FromResult<IRemoteStorage>(storage);
        }

        public override Task StartApplicationAsync()
        {
            return Task.Run(() => this.application.Launch());
        }

        /// <summary>
        /// GetTempFileName already creates an empty file, so null or empty fileContents still sends
        /// a zero-length file to deviceTargetFile; the temporary copy is deleted once SendFile
        /// returns.
        /// </summary>
        protected Task SendFileAsync(string deviceTargetFile, string fileContents = null)
        {
            return Task.Run(() =>
            {
                var sourceFile = Path.GetTempFileName();

                if (!string.IsNullOrEmpty(fileContents))
                {
                    File.WriteAllText(sourceFile, fileContents);
                }

                this.application.IsolatedStorage.SendFile(sourceFile, deviceTargetFile);

                File.Delete(sourceFile);
            });
        }

        /// <summary>
        /// Takes the first entry in the LiveSync folder whose path ends in .abproject and uses its
        /// bare file name, so LiveSync/Release.abproject gives Release; with no such file the
        /// result is Debug.
        /// </summary>
        private string GetLiveSyncConfiguration()
        {
            IEnumerable<IRemoteFileSystemInfo> appFiles = this.application.IsolatedStorage.GetDirectoryListing("LiveSync");

            var projectFile = appFiles.FirstOrDefault(child => child.Path.EndsWith(".abproject"));
            var configuration = "Debug";

            if (projectFile != null)
            {
                configuration = Path.GetFileNameWithoutExtension(projectFile.Path);
            }

            return configuration;
        }
    }
}
