namespace Telerik.BlackDragon.Common.Projects
{
    using System.IO;
    using Telerik.BlackDragon.Common.Validation;

    /// <summary>
    /// Opens and creates the JSON project files of a folder, resolving their schemas with the given resolver.
    /// </summary>
    public class JsonProjectFileFactory : IJsonProjectFileFactory
    {
        public JsonProjectFileFactory(ISchemaResolver<ISchema> schemaResolver)
        {
            this.SchemaResolver = schemaResolver;
        }

        public ISchemaResolver<ISchema> SchemaResolver { get; private set; }

        /// <summary>
        /// Reads the project files of the folder without schemas; a folder without them (the simulator's working folder
        /// of plain pages) or no folder (an app served from an address) reads as a project with no properties and no
        /// configurations.
        /// </summary>
        public static IJsonProjectFile Load(string projectDirectory)
        {
            var factory = new JsonProjectFileFactory(null);
            return projectDirectory != null && factory.Exists(projectDirectory)
                ? factory.Load(projectDirectory, null)
                : factory.Create(projectDirectory);
        }

        public bool Exists(string projectDirectory)
        {
            return File.Exists(Path.Combine(projectDirectory, ".abproject"));
        }

        public IJsonProjectFile Create(string projectDirectory)
        {
            return new JsonProjectFile(projectDirectory, this.SchemaResolver, null);
        }

        IJsonProjectFile IJsonProjectFileFactory.Load(string projectDirectory)
        {
            return this.Load(projectDirectory, null);
        }

        public IJsonProjectFile Load(string projectDirectory, ISchema schema)
        {
            var projectFile = new JsonProjectFile(projectDirectory, this.SchemaResolver, schema);
            projectFile.Load();
            return projectFile;
        }
    }
}
