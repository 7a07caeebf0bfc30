/*
 * Builds the cordova/plugin_list JavaScript module for one platform from the plugin.xml files of
 * the enabled plugins on disk. GetPluginsJS turns each plugin id into a folder under pluginsPath
 * and keeps the folders that exist. It reads each plugin.xml through the injected file system
 * helper and collects its js-module entries, letting platform-specific modules replace generic
 * ones with the same name. It then serializes them as a JSON array inside a cordova.define call.
 * The only shared state is the file system helper passed to the constructor.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Common.CordovaPlugins
{
    public class CordovaPluginsHelper : ICordovaPluginsHelper
    {
        public CordovaPluginsHelper(IFileSystemHelper fileSystemHelper)
        {
            this.fileSystemHelper = fileSystemHelper;
        }

        public string GetPluginsJS(string pluginsPath, DevicePlatform platform, IEnumerable<string> enabledPlugins)
        {
            var pluginPaths = enabledPlugins
                                    .Distinct()
                                    .Select(pluginId => pluginId.Replace("org.apache.cordova.core", "org.apache.cordova"))
                                    .Select(pluginId => Regex.Replace(pluginId, marketplaceSuffixRegex, ""))
                                    .Select(enabledPlugin => Path.Combine(pluginsPath, enabledPlugin));
            // Both queries are lazy, so DirectoryExists runs only when the foreach below
            // enumerates them, once per candidate folder.
            var configFilePaths = pluginPaths.Where(pluginPath => this.fileSystemHelper.DirectoryExists(pluginPath))
                                             .Select(pluginPath => Path.Combine(pluginPath, CordovaConstants.PluginConfigFileName));

            var result = new List<object>();

            // The console plugin is excluded by a case-insensitive substring test on the whole
            // config path, not by an exact id comparison.
            foreach (var pluginFilePath in configFilePaths.Where(plugin => plugin.IndexOf(ConsolePluginIdentifier, StringComparison.OrdinalIgnoreCase) == -1))
            {
                // A folder without plugin.xml is passed over without an error.
                if (this.fileSystemHelper.FileExists(pluginFilePath))
                {
                    using (var pluginFileStream = this.fileSystemHelper.OpenFile(pluginFilePath))
                    {
                        var pluginDoc = XDocument.Load(pluginFileStream);
                        var pluginRoot = pluginDoc.Root;

                        // The id used in the file path and module id comes from the XML root, not
                        // from the folder name.
                        var pluginId = pluginRoot.GetAttributeValueOrEmpty(IdAttributeName);
                        var jsModules = pluginRoot.Elements().Where(element => element.Name.LocalName == JsModuleElementName);

                        // A platform block matches when its name attribute equals the enum name of
                        // platform, ignoring case, so iOS matches "ios".
                        var platformRelatedAssets = pluginRoot.Elements()
                                .Where(element => element.Name.LocalName == PlatformElementName && element.GetAttributeValueOrEmpty(NameAttributeName).Equals(platform.ToString(), System.StringComparison.OrdinalIgnoreCase));
                        var platformJsModules = platformRelatedAssets.Elements().Where(element => element.Name.LocalName == JsModuleElementName);
                        var platformJsModuleNames = platformJsModules.Select(element => element.GetAttributeValueOrEmpty(NameAttributeName));
                        // Generic modules whose name also appears under the matching platform
                        // block are dropped, so the platform version replaces them.
                        var pluginJsElements = jsModules.Where(element => !platformJsModuleNames.Any(name => name == element.GetAttributeValueOrEmpty(NameAttributeName)));

                        // Union compares XElements by reference, so it removes only an element
                        // seen twice. Platform modules come first in the output.
                        var libJsFiles = platformJsModules.Union(pluginJsElements);

                        foreach (var libJsFile in libJsFiles)
                        {
                            var jsFilePath = libJsFile.GetAttributeValueOrEmpty(SourceAttributeName);
                            var jsName = libJsFile.GetAttributeValueOrEmpty(NameAttributeName);

                            // For root id "a.b", module name "Foo" and src "www/foo.js", this
                            // gives file "plugins/a.b/www/foo.js" and id "a.b.Foo".
                            var jsModuleFilePath = PluginsPrefixName + pluginId + "/" + jsFilePath;
                            var fullJsName = pluginId + "." + jsName;
                            // Clobbers and merges collect the target attribute of every matching
                            // descendant. Elements without a target contribute nothing.
                            var clobbers = libJsFile.Descendants().Where(element => element.Name.LocalName == ClobbersElementName).Attributes(TargetAttributeName).Select(attribute => attribute.Value);
                            var merges = libJsFile.Descendants().Where(element => element.Name.LocalName == MergesElementName).Attributes(TargetAttributeName).Select(attribute => attribute.Value);

                            result.Add(new
                            {
                                file = jsModuleFilePath,
                                id = fullJsName,
                                clobbers,
                                merges
                            });
                        }
                    }
                }
            }

            // When no modules are found, the result is an empty JSON array, still wrapped in the
            // define call.
            var serializedResult = JsonConvert.SerializeObject(result);
            return "cordova.define('cordova/plugin_list', function(require, exports, module) { module.exports =" + serializedResult + "});";
        }

        private const string JsModuleElementName = "js-module";
        private const string ClobbersElementName = "clobbers";
        private const string MergesElementName = "merges";
        private const string NameAttributeName = "name";
        private const string PlatformElementName = "platform";
        private const string IdAttributeName = "id";
        private const string SourceAttributeName = "src";
        private const string TargetAttributeName = "target";
        private const string PluginsPrefixName = "plugins/";
        private const string ConsolePluginIdentifier = "org.apache.cordova.console";

        private static readonly string marketplaceSuffixRegex = string.Format("{0}.*", '@');

        private readonly IFileSystemHelper fileSystemHelper;
    }
}
