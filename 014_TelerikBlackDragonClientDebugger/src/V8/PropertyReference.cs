/*
 * Object reference that also carries a property name, as used in ObjectDescriptor.Properties.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;

    internal class PropertyReference : ObjectReference
    {
        [JsonProperty("name")]
        public string Name { get; set; }
    }
}
