namespace Telerik.BlackDragon.Common.Validation.Implementation
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Reads every "*.json" schema in a folder; a schema without an "id" is named after its file, such as
    /// "Cordova-3.5.0" for "Cordova-3.5.0.json". A missing folder has no schemas.
    /// </summary>
    public class JsonSchemasLoader
    {
        private readonly string schemasFolder;

        public JsonSchemasLoader(string schemasFolder)
        {
            this.schemasFolder = schemasFolder;
        }

        public IEnumerable<ISchema> LoadSchemas()
        {
            if (!Directory.Exists(this.schemasFolder))
            {
                return Enumerable.Empty<ISchema>();
            }

            return Directory.EnumerateFiles(this.schemasFolder, "*.json")
                .Select(path => new JsonSchema(Path.GetFileNameWithoutExtension(path), JObject.Parse(File.ReadAllText(path))))
                .ToArray();
        }
    }
}
