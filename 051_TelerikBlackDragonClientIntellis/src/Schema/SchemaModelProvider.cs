/*
 * Loads one schema model per version from JSON files and serves them by version string. MEF sets
 * both imports and then calls OnImportsSatisfied, which fills the dictionary, so lookups need that
 * call to have run. A null or unknown version falls back to the default version's model.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;

using Newtonsoft.Json;

using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    [Export(typeof(ISchemaModelProvider))]
    public class SchemaModelProvider : ISchemaModelProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Must equal the extension-less name of a schema file that loads, because the fallback
        /// indexes the dictionary with it directly.
        /// </summary>
        private const string DefaultJsonSchemaVersionKey = "1.7.1";
        private string nativeScriptTnsSchemasFolder;
        private readonly IDictionary<string, SchemaModel> nsVersionToSchemaModelDictionary = new Dictionary<string, SchemaModel>();

        [Import]
        public IResourcesService ResourcesService
        {
            get;
            set;
        }

        [Import]
        public IFileSystemHelper FileSystemHelper
        {
            get;
            set;
        }

        public void OnImportsSatisfied()
        {
            this.nativeScriptTnsSchemasFolder = Path.Combine(this.ResourcesService.GetExtensionResourcesFolder(), "NativeScript", "tns_schemas");
            InitializeSchemaDictionary(this.nativeScriptTnsSchemasFolder);
        }

        public SchemaModel GetSchemaModelOrDefault(string version)
        {
            SchemaModel schemaModel;
            // A null version skips TryGetValue, which cannot take a null key, and goes straight to
            // the default.
            if (version != null && nsVersionToSchemaModelDictionary.TryGetValue(version, out schemaModel))
            {
                return schemaModel;
            }

            return nsVersionToSchemaModelDictionary[DefaultJsonSchemaVersionKey];
        }

        private void InitializeSchemaDictionary(string schemasFolderPath)
        {
            var allSchemaFiles = Directory.EnumerateFiles(schemasFolderPath, "*.json");
            foreach (var schemaFilePath in allSchemaFiles)
            {
                // A file that cannot be read or parsed gets no entry, and the remaining files
                // still load.
                try
                {
                    var fileContents = FileSystemHelper.GetFileContents(schemaFilePath);
                    var model = JsonConvert.DeserializeObject<SchemaModel>(fileContents.AsString());
                    // The key is the file name without extension, so 1.7.1.json is stored under
                    // 1.7.1.
                    var version = Path.GetFileNameWithoutExtension(schemaFilePath);
                    nsVersionToSchemaModelDictionary[version] = model;
                }
                catch
                {
                }
            }
        }
    }
}
