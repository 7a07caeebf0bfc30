/*
 * Deserializes NativeScript framework version metadata from JSON into supported versions,
 * deprecated versions and auto-configured package names. The Json.NET call is given a
 * VersionJsonConverter for the version values.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Common.Data {
    public class NativeScriptVersionsMetadata : INativeScriptVersionsMetadata {
        public IEnumerable<NativeScriptFrameworkVersion> SupportedVersions { get; set; }

        public IEnumerable<NativeScriptFrameworkVersion> DeprecatedVersions { get; set; }

        public IEnumerable<string> AutoConfiguredPackages { get; set; }

        public static INativeScriptVersionsMetadata FromJson(string json) {
            // Properties absent from the JSON stay null.
            var result = JsonConvert.DeserializeObject<NativeScriptVersionsMetadata>(json, new VersionJsonConverter());
            return result;
        }
    }
}
