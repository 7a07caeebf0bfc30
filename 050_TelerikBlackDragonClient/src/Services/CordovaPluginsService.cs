/*
 * Looks up plugin name lists by Cordova version in a JSON file under the extension's root folder.
 * The file is parsed once, on the first GetPlugins call, so the imported Package must be set by
 * then.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(ICordovaPluginsService))]
    internal sealed class CordovaPluginsService : ICordovaPluginsService
    {
        private readonly Lazy<Dictionary<Version, IEnumerable<string>>> cachedPlugins;

        [Import]
        public ISelnoRex Package { get; set; }

        public CordovaPluginsService()
        {
            // Deferring the load keeps file access out of the constructor, which runs before the
            // Package property import is set.
            this.cachedPlugins = new Lazy<Dictionary<Version, IEnumerable<string>>>(this.InitializePlugins);
        }
        
        public IEnumerable<string> GetPlugins(Version version)
        {
            // Matching is exact: an entry "3.5" parses to 3.5, which does not equal a requested
            // 3.5.0. Unknown versions yield an empty list.
            return this.cachedPlugins.Value.GetValueOrDefault(version, Enumerable.Empty<string>());
        }

        [DataContract]
        private class CordovaPluginsInfo
        {
            [DataMember(Name = "version")]
            public string Version { get; set; }

            [DataMember(Name = "plugins")]
            public IEnumerable<string> Plugins { get; set; }

            public Version GetParsedVersion()
            {
                return new Version(this.Version);
            }
        }

        private Dictionary<Version, IEnumerable<string>> InitializePlugins()
        {
            var pluginsFile = Path.Combine(this.Package.ExtensionRootFolder, "Resources", "Plugins", "plugins.json");
            var pluginsContent = File.ReadAllText(pluginsFile);
            var collection = JsonConvert.DeserializeObject<List<CordovaPluginsInfo>>(pluginsContent);

            // Duplicate or unparseable version strings throw here, during the first lookup.
            var plugins = collection.ToDictionary(x => x.GetParsedVersion(), x => x.Plugins);
            return plugins;
        }
    }
}
