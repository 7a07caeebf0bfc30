namespace Telerik.BlackDragon.Common.Validation.Implementation
{
    using System;
    using System.Linq;

    /// <summary>
    /// Finds schemas among those the loader reads, on first use; Ids compare ignoring case.
    /// </summary>
    public class DefaultJsonSchemaResolver : ISchemaResolver<ISchema>
    {
        private readonly Lazy<ISchema[]> schemas;

        public DefaultJsonSchemaResolver(JsonSchemasLoader loader)
        {
            this.schemas = new Lazy<ISchema[]>(() => loader.LoadSchemas().ToArray());
        }

        public ISchema GetSchema(string id)
        {
            return this.schemas.Value.FirstOrDefault(schema => string.Equals(schema.Id, id, StringComparison.OrdinalIgnoreCase));
        }
    }
}
