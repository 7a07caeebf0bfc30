/*
 * Stores client settings as files under the local application data folder, in a subfolder per
 * signed-in user. GetClientPath maps settings-relative paths into that folder. Saving writes
 * synchronously under a per-path lock and returns an already completed task, and loading yields a
 * null result instead of failing.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common.Settings;
using Telerik.BlackDragon.Common.Tasks;

namespace Telerik.BlackDragon.Client.Services.Implementation
{
    [Export(typeof(IClientSettingsPathProvider))]
    [Export(typeof(ISettingsStorageProvider))]
    public class ClientSettingsStorageProvider : SettingsStorageProviderBase, IClientSettingsPathProvider
    {
        /// <summary>
        /// Gets or sets the file system helper responsible for file system operations.
        /// </summary>
        [Import]
        public IFileSystemHelper FileSystemHelper { get; set; }

        /// <summary>
        /// Gets or sets the AuthenticationService.
        /// </summary>
        [Import]
        public IAuthenticationService AuthenticationService { get; set; }

        [ImportingConstructor]
        public ClientSettingsStorageProvider(ISettingsDiffMergeService settingsDiffMergeService) : base(settingsDiffMergeService)
        {
        }

        private string ClientRootPath
        {
            get
            {
                // Read on every access, so a change of signed-in user moves later reads and writes
                // to another folder; with no user the folder is Anonymous, and characters invalid
                // in a path become underscores.
                var user = this.AuthenticationService.User;
                string userName = user != null ? user.Name : "Anonymous";
                return Path.Combine(FileSystemConstants.LocalApplicationDataFolderPath, PathEx.ReplaceInvalidChars(userName, '_'));
            }
        }

        protected override Task SaveSettingsCore(string path, string contents)
        {
            string fullPath = this.GetClientPath(path);
            // Writes to the same full path are serialized on the object GetSyncRoot returns for
            // it; writes to other paths don't wait.
            object @lock = this.GetSyncRoot(fullPath);
            lock (@lock)
            {
                var fileContents = FileContents.FromString(contents, null);
                using (Stream stream = fileContents.OpenRead())
                {
                    this.FileSystemHelper.Save(fullPath, stream);
                }
            }

            return TaskCompletionSource.CompletedTask;
        }

        public string GetClientPath(string path)
        {
            // Leading separators must go because Path.Combine returns the second argument alone
            // when it is rooted, so \Settings\a.xml would leave the user folder; trimmed, it
            // becomes Settings\a.xml.
            string repoRelativePath = path.Trim(Path.DirectorySeparatorChar);
            return Path.Combine(this.ClientRootPath, repoRelativePath);
        }

        protected override Task<IFileContents> LoadSettingsFileCore(string path)
        {
            try
            {
                IFileContents result = FileContents.FromFileInfo(new FileInfo(this.GetClientPath(path)));
                return TaskHelpers.FromResult(result);
            }
            catch (Exception)
            {
                // Any exception while building the contents becomes a null result, so callers must
                // treat null as no settings file.
                return TaskHelpers.FromResult<IFileContents>(null);
            }
        }
    }
}
