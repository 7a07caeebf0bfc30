/*
 * A serialized pair of a file system name and its root directory entry, emitted under the JSON
 * names "name" and "root".
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaFileSystem
    {
        [JsonProperty("name")]
        public string Name;

        [JsonProperty("root")]
        public CordovaDirectoryEntry Root;

        public CordovaFileSystem(string name, CordovaDirectoryEntry root)
        {
            this.Name = name;
            this.Root = root;
        }
    }
}
