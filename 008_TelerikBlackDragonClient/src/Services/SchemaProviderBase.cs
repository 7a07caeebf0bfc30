namespace Telerik.BlackDragon.Client.Services
{
    using System;
    using System.ComponentModel.Composition;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.Validation;

    /// <summary>
    /// Defines the base implementation of the schema provider.
    /// </summary>
    /// <seealso cref="Telerik.BlackDragon.Client.Services.ISchemaProvider" />
    public abstract class SchemaProviderBase : ISchemaProvider, IPartImportsSatisfiedNotification
    {
        /// <summary>
        /// Completed exactly once by LoadSchemasAsync, so every GetSchemaAsync caller awaits the
        /// same load; callers that arrive before MEF satisfies imports wait until loading finishes.
        /// </summary>
        private readonly TaskCompletionSource<IEnumerable<ISchema>> source = new TaskCompletionSource<IEnumerable<ISchema>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="SchemaProviderBase"/> class.
        /// </summary>
        protected SchemaProviderBase()
        {
        }

        /// <summary>
        /// Gets all schemas.
        /// </summary>
        /// <returns>
        /// A task of sequence of schemas.
        /// </returns>
        protected abstract Task<IEnumerable<ISchema>> GetSchemasAsync();

        /// <summary>
        /// Called when the imports of the part have been satisfied.
        /// </summary>
        public void OnImportsSatisfied()
        {
            // The returned task is not awaited; failures are not lost because LoadSchemasAsync
            // stores them in the completion source, where GetSchemaAsync rethrows them.
            this.LoadSchemasAsync();
        }

        /// <summary>
        /// Gets the schema based on its unique identifier.
        /// </summary>
        /// <param name="id">The unique identifier.</param>
        /// <returns>
        /// A task operation which value is instance of <see cref="ISchema" />.
        /// </returns>
        public async Task<ISchema> GetSchemaAsync(string id)
        {
            // ConfigureAwait(false) lets the lookup continue on any thread, since nothing after it
            // needs the caller's context.
            var schemas = await this.source.Task.ConfigureAwait(false);
            // Ids are compared by ordinal string equality; an unknown id yields null rather than
            // an exception.
            return schemas.FirstOrDefault(schema => schema.Id == id);
        }

        private async Task LoadSchemasAsync()
        {
            try
            {
                var schemas = await this.GetSchemasAsync();
                this.source.SetResult(schemas);
            }
            catch (Exception exception)
            {
                // A failed load faults the shared task permanently, so every later GetSchemaAsync
                // call throws the same exception.
                this.source.SetException(exception);
            }
        }
    }
}
