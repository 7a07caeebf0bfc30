/*
 * Prepares a LiveSync folder on an Android device and asks the app, by broadcast, to apply it. The
 * constructor picks the folder, and how many of its trailing levels to create, from the protocol
 * version. EnsureLiveSyncStorageExistsAsync creates those levels. Callers enqueue the parent
 * folders of each path they push, and LiveSyncAsync makes those folders world-writable before it
 * sends the broadcast.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Mobile.MadBee;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    using IDevice = Telerik.BlackDragon.Client.Mobile.MadBee.IDevice;
    public class AndroidApplicationLiveSyncService
    {
        public const string LiveSyncGuid = "12590FAA-5EDD-4B12-856D-F52A0A1599F2";
        private const string AppIdentifierParameter = "app-id";
        private const string LiveSyncAction = "com.telerik.LiveSync";
        private const string LocationFormatV2 = "/data/local/tmp/12590FAA-5EDD-4B12-856D-F52A0A1599F2/{0}/";
        private const string LocationFormatV3 = "/mnt/sdcard/Android/data/{0}/files/12590FAA-5EDD-4B12-856D-F52A0A1599F2/";
        private static readonly FilePermissions fullAccessPermissions = new FilePermissions("drwxrwxrwx");
        private readonly string applicationIdentifier;
        private readonly string location;
        private readonly int locationDirectoryCount;
        private readonly IDevice device;
        private readonly ConcurrentBag<string> directories = new ConcurrentBag<string>();

        public AndroidApplicationLiveSyncService(IDevice device, string applicationIdentifier, int liveSyncVersion)
        {
            this.device = device;
            this.applicationIdentifier = applicationIdentifier;

            // Only versions 2 and 3 are accepted. Version 2 uses a folder under /data/local/tmp
            // and creates its last two levels; version 3 uses a folder in the app's external files
            // area and creates its last three.
            switch (liveSyncVersion)
            {
                case 2:
                    this.location = string.Format(LocationFormatV2, applicationIdentifier);
                    this.locationDirectoryCount = 2;
                    break;
                case 3:
                    this.location = string.Format(LocationFormatV3, applicationIdentifier);
                    this.locationDirectoryCount = 3;
                    break;
                default:
                    throw new Exception("Unsupported LiveSync version: " + liveSyncVersion);
            }
        }

        public string Location
        {
            get { return this.location; }
        }

        public Task EnsureLiveSyncStorageExistsAsync()
        {
            return Task.Run(() => this.EnsureDirectoryExists(this.Location, this.locationDirectoryCount));
        }

        public async Task<IntentResult> LiveSyncAsync(LiveSyncCommandsFile file)
        {
            this.EnsureDirectoriesHaveFullAccessPermissions();
            return await this.SendBroadcastAsync(LiveSyncAction).OnDefaultScheduler();
        }

        public void EnqueueDirectoriesForAccessRightsCheck(string relativePath)
        {
            // Walks up the relative path's parents, so "a/b/c.js" queues the full paths for "a/b"
            // and then "a". The same folder may be queued more than once.
            for (var directoryToCheck = Path.GetDirectoryName(relativePath); !string.IsNullOrEmpty(directoryToCheck); directoryToCheck = Path.GetDirectoryName(directoryToCheck))
            {
                this.directories.Add(this.GetFullPath(directoryToCheck));
            }
        }

        private void EnsureDirectoriesHaveFullAccessPermissions()
        {
            string directory;
            // Draining the bag means each queued folder is chmodded during this call and the queue
            // starts empty for the next one.
            while (this.directories.TryTake(out directory))
            {
                this.EnsureDirectoryHasFullAccessPermissions(directory);
            }
        }

        private Task<IntentResult> SendBroadcastAsync(string action)
        {
            var intent = new Intent(this.device);
            intent.Action = action;
            intent.ExtraStringValues.Add(AppIdentifierParameter, this.applicationIdentifier);

            return Task.Run(() =>
            {
                var result = intent.SendBroadcast();
                // A negative result code becomes an IOException with the reply's Data as its
                // message.
                if (result.Code < 0)
                {
                    throw new IOException(result.Data);
                }
                return result;
            });
        }

        /// <summary>
        /// Collects the last directoryCount levels of the path after trimming the trailing slash,
        /// then creates them parent first. For version 3 with app id com.example that is
        /// .../data/com.example, then .../files, then .../files/&lt;guid&gt;, each made fully
        /// accessible. Levels above these must already exist.
        /// </summary>
        private void EnsureDirectoryExists(string directory, int directoryCount)
        {
            directory = directory.TrimEnd('/');

            var directories = new System.Collections.Generic.List<string>(directoryCount);

            while (directoryCount > 0)
            {
                directories.Add(directory);
                directory = directory.Substring(0, directory.LastIndexOf('/'));
                directoryCount--;
            }

            directories.Reverse();

            foreach (var parentDirectory in directories)
            {
                this.EnsureDirectoryExists(parentDirectory);
            }
        }

        private void EnsureDirectoryExists(string directory)
        {
            if (!this.device.FileSystem.Exists(directory))
            {
                this.device.FileSystem.MakeDirectory(directory);
            }
            // The chmod also runs when the folder already existed, so permissions are reset on
            // every call.
            this.EnsureDirectoryHasFullAccessPermissions(directory);
        }

        private void EnsureDirectoryHasFullAccessPermissions(string directory)
        {
            this.device.FileSystem.Chmod(directory, fullAccessPermissions);
        }

        /// <summary>
        /// The result is converted to Unix separators because Path.Combine uses the host's
        /// separator.
        /// </summary>
        private string GetFullPath(string relativePath)
        {
            return Path.Combine(this.location, relativePath).ToUnixStyle();
        }
    }
}
