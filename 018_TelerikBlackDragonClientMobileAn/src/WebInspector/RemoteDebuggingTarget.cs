/*
 * Maps one entry of a JSON list of remote debugging targets, and turns a JSON array into the
 * targets that have an id. An entry without an id takes the last path segment of its WebSocket
 * debugger URL, or of its front-end URL when the first is null. Entries that still have no id are
 * dropped.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.WebInspector
{
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;
    using System.ComponentModel;

    class RemoteDebuggingTarget
    {
        [JsonProperty("id")]
        public string Id { get; set; }

        [JsonProperty("webSocketDebuggerUrl")]
        public string DebuggerUrl { get; set; }

        [JsonProperty("devtoolsFrontendUrl")]
        public string FrontendUrl { get; set; }

        /// <summary>
        /// A Title missing from the JSON is filled with "untitled" during deserialization.
        /// </summary>
        [JsonProperty("Title", DefaultValueHandling = DefaultValueHandling.Populate)]
        [DefaultValue("untitled")]
        public string Title { get; set; }

        [JsonProperty("Url")]
        public string Url { get; set; }

        public void InitializeIdFromUrls()
        {
            var urlForId = this.DebuggerUrl ?? this.FrontendUrl;
            if (!string.IsNullOrEmpty(urlForId))
            {
                var lastSegmentIndex = urlForId.LastIndexOf("/") + 1;
                if (lastSegmentIndex > 0)
                {
                    this.Id = urlForId.Substring(lastSegmentIndex);
                }
            }
        }

        public static IEnumerable<RemoteDebuggingTarget> GetValidTargets(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return Enumerable.Empty<RemoteDebuggingTarget>();
            }

            var targets = JsonConvert.DeserializeObject<IEnumerable<RemoteDebuggingTarget>>(json);
            InitializeTargetIds(targets);
            // Where is lazy, so the filter runs again each time the result is enumerated.
            return targets.Where(x => !string.IsNullOrEmpty(x.Id));
        }

        static void InitializeTargetIds(IEnumerable<RemoteDebuggingTarget> targets)
        {
            foreach (var targetToInitialize in targets.Where(x => string.IsNullOrEmpty(x.Id)))
            {
                targetToInitialize.InitializeIdFromUrls();
            }
        }
    }
}
