/*
 * Reply listing scopes: the range from FromScope to ToScope out of TotalScopes, with the
 * descriptors themselves in Scopes.
 */
namespace Telerik.BlackDragon.Client.DebuggerEngine.V8
{
    using Newtonsoft.Json;
    using System.Collections.Generic;

    internal class ScopesResponse
    {
        [JsonProperty("fromScope")]
        public int FromScope { get; set; }

        [JsonProperty("toScope")]
        public int ToScope { get; set; }

        [JsonProperty("totalScopes")]
        public int TotalScopes { get; set; }

        [JsonProperty("scopes")]
        public IEnumerable<ScopeDescriptor> Scopes { get; set; }
    }
}
