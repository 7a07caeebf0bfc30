/*
 * Reads and writes settings kept as JSON in a file under the user profile folder. GetSetting
 * deserializes the whole file into the requested type. SaveSetting serializes the given object,
 * merges it with what the file already holds, writes the result back and then raises
 * SettingsChanged. The file path is resolved on first use, and resolving it creates the file if it
 * is missing.
 */
using System;
using System.ComponentModel.Composition;
using System.IO;
using Telerik.BlackDragon.Common.Helpers;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Common.Settings;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Service used for reading/saving Everlive configurations from/to the local storage.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(ILocalSettingsService))]
    internal sealed class LocalSettingsService : ILocalSettingsService
    {
        /// <summary>
        /// Lazy defers the path lookup, which uses the imported FileSystemHelper, until after the
        /// constructor, when that import has been set.
        /// </summary>
        private readonly Lazy<string> settingsFile;

        public LocalSettingsService()
        {
            this.settingsFile = new Lazy<string>(this.GetSettingsFile);
        }

        [Import]
        public IFileSystemHelper FileSystemHelper;

        public event EventHandler SettingsChanged;
        
        public T GetSetting<T>()
        {
            string configFileContent = this.FileSystemHelper.ReadFileAsText(this.settingsFile.Value);
            return JsonConvert.DeserializeObject<T>(configFileContent);
        }

        public void SaveSetting(object setting)
        {
            string configFileContent = this.FileSystemHelper.ReadFileAsText(this.settingsFile.Value);
            // Deserializing an empty file gives null, so an empty object is used instead.
            var settingsInFile = JsonConvert.DeserializeObject<JObject>(configFileContent) ?? new JObject();
            var localSetting = JToken.Parse(JsonConvert.SerializeObject(setting));
            // The new setting's fields are combined with the existing file contents. Extend
            // decides which side wins for a key present in both.
            var resultSetting = localSetting.Extend(settingsInFile);

            FileSystemHelper.WriteAllText(this.settingsFile.Value, resultSetting.ToString());
            // The event is raised after the write, so listeners that read the file see the new
            // content.
            this.RaiseSettingsChanged();
        }

        private string GetSettingsFile()
        {
            string homeDir = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string settingsFile = Path.Combine(homeDir, ".appbuilder-cli", "local-user-settings.json");
            this.FileSystemHelper.EnsureFileExists(settingsFile);
            return settingsFile;
        }

        private void RaiseSettingsChanged()
        {
            var settingsChanged = this.SettingsChanged;
            if(settingsChanged != null)
            {
                settingsChanged(this, EventArgs.Empty);
            }
        }
    }
}
