/*
 * Declares asynchronous metadata queries that step down a hierarchy: from an account to its
 * applications, in two variants, then from an application to its content types, and from one type
 * to its fields.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telerik.Everlive.Sdk.Core.Model.System.Metadata;

    public interface IEverliveMetadataService
    {
        Task<IEnumerable<Application>> GetEverliveApplications(string accountId);

        Task<IEnumerable<Application>> GetEverliveAppsApplications(string accountId);

        Task<IEnumerable<ContentType>> GetApplicationTypes(Guid applicationId);

        Task<IEnumerable<Field>> GetApplicationTypeFields(Guid applicationId, Guid typeId);
    }
}
