/*
 * Maps the type property of a license object in JSON.
 */
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Data.NpmService
{
    public class NpmLicense
    {
        [JsonProperty("type")]
        public string Type { get; set; }
    }
}
