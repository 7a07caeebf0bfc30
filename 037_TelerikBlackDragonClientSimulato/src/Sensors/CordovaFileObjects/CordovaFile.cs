/*
 * Carries a file's metadata to the JavaScript side; Json.NET serializes the five public fields
 * under the lower-camel names given in their JsonProperty attributes.
 */
using System;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Simulator.Sensors.CordovaFileObjects
{
    internal class CordovaFile
    {
        [JsonProperty("name")]
        public string Name;

        /// <summary>
        /// The getFileMetadata handler fills this with the path exactly as requested, which may
        /// still contain a simulated storage prefix.
        /// </summary>
        [JsonProperty("fullPath")]
        public string FullPath;

        [JsonProperty("type")]
        public string Type;

        [JsonProperty("lastModifiedDate")]
        public DateTime LastModifiedDate;

        [JsonProperty("size")]
        public long Size;

        public CordovaFile(string name, string fullPath, string type, DateTime lastModifiedDate, long size)
        {
            this.Name = name;
            this.FullPath = fullPath;
            this.Type = type;
            this.LastModifiedDate = lastModifiedDate;
            this.Size = size;
        }
    }
}
