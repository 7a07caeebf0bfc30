/*
 * Loads the project file JSON schemas from a folder inside the extension's root. GetSchemasAsync
 * joins ExtensionRootFolder with the relative path, giving for example
 * <root>\Resources\ProjectFile\Schemas. It loads the schemas synchronously and returns a task that
 * is already complete.
 */
using Telerik.BlackDragon.Client.Services;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Validation;
using System.Collections.Generic;
using System.IO;
using Telerik.BlackDragon.Common.Validation.Implementation;

namespace Telerik.BlackDragon.Client.Services
{
    [Export(typeof(ISchemaProvider))]
    class SchemaProvider : SchemaProviderBase
    {
        private const string ProjectSchemasPath = @"Resources\ProjectFile\Schemas";

        [Import]
        public ISelnoRex SelnoRex { get; set; }

        protected override Task<IEnumerable<ISchema>> GetSchemasAsync()
        {
            var rootPath = this.SelnoRex.ExtensionRootFolder;
            var projectSchemasFolder = Path.Combine(rootPath, ProjectSchemasPath);

            var loader = new JsonSchemasLoader(projectSchemasFolder);
            var schemas = loader.LoadSchemas();
            return Task.FromResult(schemas);
        }
    }
}
