/*
 * Resolves the schema for one project. GetSchema reads the project's FrameworkVersion metadata
 * property and asks the schema model provider for the matching model or a default. This class
 * caches nothing, so each call repeats the lookup.
 */
using Telerik.BlackDragon.Client.Mobile;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    public class SchemaManager : ISchemaManager
    {
        private readonly IWelmelinProject project;
        private readonly ISchemaModelProvider schemaModelProvider;

        public SchemaManager(IWelmelinProject project, ISchemaModelProvider schemaModelProvider)
        {
            this.project = project;
            this.schemaModelProvider = schemaModelProvider;
        }

        public SchemaModel GetSchema()
        {
            var version = project.Metadata.GetProperty("FrameworkVersion", null);
            return schemaModelProvider.GetSchemaModelOrDefault(version);
        }
    }
}
