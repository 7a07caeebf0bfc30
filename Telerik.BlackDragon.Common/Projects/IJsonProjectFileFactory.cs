namespace Telerik.BlackDragon.Common.Projects
{
    using Telerik.BlackDragon.Common.Validation;

    public interface IJsonProjectFileFactory
    {
        ISchemaResolver<ISchema> SchemaResolver { get; }

        /// <summary>
        /// True when the folder holds a ".abproject" file.
        /// </summary>
        bool Exists(string projectDirectory);

        /// <summary>
        /// A new, empty project file for the folder, written on Save.
        /// </summary>
        IJsonProjectFile Create(string projectDirectory);

        /// <summary>
        /// Reads the project files of the folder; throws FileNotFoundException when there is no ".abproject".
        /// </summary>
        IJsonProjectFile Load(string projectDirectory);

        /// <summary>
        /// As Load, with the schema to use in place of the one the project's framework names; null to resolve it.
        /// </summary>
        IJsonProjectFile Load(string projectDirectory, ISchema schema);
    }
}
