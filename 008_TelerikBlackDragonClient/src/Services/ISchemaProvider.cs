using System.Threading.Tasks;
using Telerik.BlackDragon.Common.Validation;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides <see cref="ISchema"/>.
    /// </summary>
    public interface ISchemaProvider
    {
        /// <summary>
        /// Gets the schema.
        /// </summary>
        /// <param name="id">The identifier of the schema (file name without extension).</param>
        Task<ISchema> GetSchemaAsync(string id);
    }
}
