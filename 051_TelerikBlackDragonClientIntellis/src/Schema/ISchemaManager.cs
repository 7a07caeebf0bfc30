/*
 * Declares a source from which a schema model is obtained.
 */
namespace Telerik.BlackDragon.Client.Intellisense.Schema
{
    public interface ISchemaManager
    {
        SchemaModel GetSchema();
    }
}
