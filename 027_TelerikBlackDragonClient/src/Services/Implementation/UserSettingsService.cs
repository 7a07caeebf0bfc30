using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Settings;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    /// <summary>
    /// A service implementation for getting and saving the settings of the currently logged in user
    /// </summary>
    [Export(typeof(IUserSettingsService))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class UserSettingsService : UserSettingsServiceBase
    {
        /// <summary>
        /// Gets or sets the remote settings service.
        /// </summary>
        /// <value>The remote settings service.</value>
        [Import]
        public IRemoteSettingsService RemoteSettingsService { get; set; }

        /// <summary>
        /// Gets or sets the authentication service.
        /// </summary>
        /// <value>
        /// The authentication service.
        /// </value>
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        /// <summary>
        /// Gets or sets the client storage settings path provider.
        /// </summary>
        /// <value>
        /// The client storage settings path provider
        /// </value>
        [Import]
        public IClientSettingsPathProvider ClientSettingsPathProvider { get; set; }

        /// <summary>
        /// Gets or sets the file system helper.
        /// </summary>
        /// <value>
        /// The file system helper.
        /// </value>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Called when the current user is logged in.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnLoggedIn(object sender, EventArgs e)
        {
            this.LoadSettingsAsync();
        }

        /// <summary>
        /// Called when the current user loggs out.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void OnLoggedOut(object sender, EventArgs e)
        {
            // GetSettingsOrDefault stays safe while this is null, because it uses defaults until
            // the new source completes.
            this.userSettings = null;

            // A fresh, uncompleted source makes later GetSettings calls wait for the next login's
            // load instead of returning the cleared value.
            this.settingsLoadedCompletionSource = new TaskCompletionSource();
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public override async Task SaveSettings()
        {
            // The local file is written first because SaveRemoteSettingsAsync uploads whatever is
            // on disk, not the in-memory object.
            await this.SettingsStorageProvider.SaveSettings("user-settings.xml", this.userSettings, this.UserSettingTypes);
            await this.SaveRemoteSettingsAsync();
            this.RaiseSettingsChanged();
        }

        /// <summary>
        /// Called when imports are satisfied.
        /// </summary>
        public override void OnImportsSatisfied()
        {
            base.OnImportsSatisfied();

            // Handlers are attached before the authentication check so that a login right after
            // composition still triggers a load.
            this.AuthenticationService.LoggedIn += this.OnLoggedIn;
            this.AuthenticationService.LoggedOut += this.OnLoggedOut;

            // Covers a user who was already signed in before this service was composed, when no
            // LoggedIn event will arrive.
            if (this.AuthenticationService.IsUserAuthenticated())
            {
                this.LoadSettingsAsync();
            }
        }

        /// <summary>
        /// Loads the user settings.
        /// Called from the webcontrolview core to 
        /// force loading the user settins as web settings types 
        /// are loaded here, because errors are sometimes thrown during initialization of the views
        /// </summary>
        /// <returns>The user settings</returns>
        protected override async Task<ISettings> LoadSettingsCore()
        {
            try
            {
                // Try to save the remote user settings to the local storage
                await this.SynchronizeRemoteSettingsToDisk();

                // Then use the storage provider to load them
                return await this.SettingsStorageProvider.LoadSettings("user-settings.xml", this.UserSettingTypes);
            }
            catch
            {
                // Any failure while reading the local file becomes null, which the caller replaces
                // with default settings.
                return null;
            }
        }

        /// <summary>
        /// Saves the remote settings asynchronously.
        /// </summary>
        /// <returns></returns>
        protected virtual async Task SaveRemoteSettingsAsync()
        {
            using (var stream = new MemoryStream())
            {
                var path = this.ClientSettingsPathProvider.GetClientPath("user-settings.xml");

                // Holds the provider's lock for this path while reading so that a concurrent write
                // to the same file cannot be read halfway.
                lock (this.SettingsStorageProvider.GetSyncRoot(path))
                {
                    var content = FileContents.FromFilePath(path);
                    using (var source = content.OpenRead())
                    {
                        source.CopyTo(stream);
                    }

                    // Rewound while still inside the lock so the upload reads the whole buffered
                    // copy from the start.
                    stream.Seek(0, SeekOrigin.Begin);
                }

                // The upload happens outside the lock, so a slow network call never blocks local
                // readers or writers of the file.
                await this.RemoteSettingsService.SaveUserSettings("user-settings.xml", stream);
            }
        }

        /// <summary>
        /// Synchronize the local file contents with the remote settings.
        /// </summary>
        /// <returns>Nothing</returns>
        private async Task SynchronizeRemoteSettingsToDisk()
        {
            try
            {
                using (var stream = await this.RemoteSettingsService.GetUserSettings("user-settings.xml"))
                {
                    var memoryStream = stream.ToMemoryStream();
                    // An empty remote response leaves the existing local file in place instead of
                    // writing over it with nothing.
                    if (memoryStream.Length > 0)
                    {
                        var path = this.ClientSettingsPathProvider.GetClientPath("user-settings.xml");

                        lock (this.SettingsStorageProvider.GetSyncRoot(path))
                        {
                            // Shares the same per-path lock used when reading for upload, so this
                            // write and that read never overlap.
                            this.FileSystemHelper.Save(path, memoryStream);
                        }
                    }
                }
            }
            catch
            {
            }
        }
    }
}
