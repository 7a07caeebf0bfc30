/*
 * Updates framework metadata, signals updates through an event carrying a string, and validates
 * migrating a project context to a framework version; the generic form also returns the metadata
 * as a typed value.
 */
using System;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Mobile
{
    public interface IFrameworkMetadataService
    {
        event EventHandler<EventArgs<string>> MetadataUpdated;
        Task UpdateFrameworkMetadata();

        Task<ValidationResultInfo> ValidateFrameworkMigrationAsync(IProjectContext projectContext, Version frameworkVersion);
    }

    public interface IFrameworkMetadataService<T> : IFrameworkMetadataService
    {
        T GetFrameworkMetadata();
    }
}
