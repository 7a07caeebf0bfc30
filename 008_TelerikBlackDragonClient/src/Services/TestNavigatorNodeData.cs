/*
 * Describes a tree node for JSON exchange: identifier, type, label, status and tooltip strings,
 * plus child nodes of the same type under items, so a whole tree nests recursively.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Services
{
    public class TestNavigatorNodeData
    {
        [JsonProperty("id")]
        public string Identifier { get; set; }

        [JsonProperty("type")]
        public string Type { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("tooltip")]
        public string ToolTip { get; set; }

        [JsonProperty("items")]
        public IEnumerable<TestNavigatorNodeData> Items { get; set; }

        /// <summary>
        /// Items starts empty rather than null, so code can enumerate a leaf's children without a
        /// null check.
        /// </summary>
        public TestNavigatorNodeData()
        {
            this.Items = Enumerable.Empty<TestNavigatorNodeData>();
        }
    }
}
