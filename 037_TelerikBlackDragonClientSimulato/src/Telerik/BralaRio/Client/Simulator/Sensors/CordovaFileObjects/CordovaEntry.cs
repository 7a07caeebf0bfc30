/*
 * Base shape of a file or directory entry as serialized to JSON, with field names fixed by
 * JsonProperty. The parameterless constructor leaves every field at its default.
 */
namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    using Newtonsoft.Json;

    public abstract class CordovaEntry
    {
        public CordovaEntry()
        {
        }

        public CordovaEntry(
            string name, 
            bool isFile, 
            bool isDirectory, 
            string fullPath, 
            string url, 
            string filesystemName,
            bool isLegacyCordova)
        {
            this.Name = name;
            this.IsFile = isFile;
            this.IsDirectory = isDirectory;
            this.FilesystemName = filesystemName;

            // For the legacy plugin the url goes into fullPath and nativeURL stays null; otherwise
            // fullPath holds fullPath and nativeURL holds the url.
            if (isLegacyCordova)
            {
                this.FullPath = url;
            }
            else
            {
                this.FullPath = fullPath;
                this.NativeUrl = url;
            }  
        }

        [JsonProperty("isFile")]
        public bool IsFile;

        [JsonProperty("isDirectory")]
        public bool IsDirectory;

        [JsonProperty("name")]
        public string Name;

        [JsonProperty("fullPath")]
        public string FullPath;

        [JsonProperty("nativeURL")]
        public string NativeUrl;

        [JsonProperty("filesystemName")]
        public string FilesystemName;
    }
}
