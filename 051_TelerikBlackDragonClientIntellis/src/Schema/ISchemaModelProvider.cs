/*
 * Declares a lookup that returns a schema model for a version string.
 */
namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    public interface ISchemaModelProvider
    {
        SchemaModel GetSchemaModelOrDefault(string version);
    }
}
