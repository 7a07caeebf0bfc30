/*
 * Models a package.json file for Json.NET. It exposes dependencies, dev dependencies and the raw
 * "nativescript" section, and collects every other top-level key in an extension-data dictionary.
 * The constructor creates empty dictionaries for all of these, so an absent key leaves an empty
 * collection rather than null. Project variables are built from the "nativescript" section on
 * first access and cached afterwards.
 */
namespace Telerik.BlackDragon.Common.Data.NpmService {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    using Telerik.BlackDragon.Common.Data.DependencyVariables;

    public class PackageJsonContents {

        [JsonIgnore]
        private readonly Lazy<IDependencyProjectVariables> nativeScriptVariables;

        /// <summary>
        /// Holds top-level keys that map to no declared member.
        /// </summary>
        [JsonExtensionData]
        private readonly IDictionary<string, JToken> additionalData;

        [JsonProperty("nativescript")]
        private readonly IDictionary<string, JToken> nativeScriptData;

        [JsonIgnore]
        public IDependencyProjectVariables NativeScriptVariables {
            get {
                return this.nativeScriptVariables.Value;
            }
        }

        [JsonIgnore]
        public IReadOnlyDictionary<string, JToken> NativeScriptData {
            get {
                // Returns a new read-only wrapper on each call; it reflects later changes to the
                // underlying dictionary but cannot change it.
                return new ReadOnlyDictionary<string, JToken>(this.nativeScriptData);
            }
        }

        [JsonProperty("dependencies")]
        public IDictionary<string, string> Dependencies { get; set; }

        [JsonProperty("devDependencies")]
        public IDictionary<string, string> DevDependencies { get; set; }

        public PackageJsonContents() {
            this.nativeScriptData = new Dictionary<string, JToken>();
            this.additionalData = new Dictionary<string, JToken>();
            // The lambda reads nativeScriptData only on first Value access, so data deserialized
            // before that access is what the variables are built from.
            this.nativeScriptVariables = new Lazy<IDependencyProjectVariables>(() => new PackageJsonProjectVariables(this.nativeScriptData));

            this.Dependencies = new Dictionary<string, string>();
            this.DevDependencies = new Dictionary<string, string>();
        }
    }
}
