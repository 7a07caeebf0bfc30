/*
 * Schema entry for one element: its attributes keyed by name, read from 'attrs', and its allowed
 * child element names, read from 'children'.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    public class Node
    {
        [JsonProperty("attrs")]
        public IDictionary<string, AttributeValue> Attributes { get; set; }

        [JsonProperty("children")]
        public IList<string> Children { get; set; }
    }
}
