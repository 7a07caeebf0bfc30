namespace Telerik.BlackDragon.Common.Validation
{
    /// <summary>
    /// Finds a schema by its Id; null when there is none.
    /// </summary>
    public interface ISchemaResolver<out TSchema>
        where TSchema : ISchema
    {
        TSchema GetSchema(string id);
    }
}
