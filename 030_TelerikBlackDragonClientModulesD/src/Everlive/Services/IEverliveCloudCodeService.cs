/*
 * Declares asynchronous cloud code operations keyed by application id: reading and clearing an
 * application's log, and reading or writing the code of one type. A code read comes back wrapped
 * in a request result rather than as a bare string.
 */
namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Telerik.Everlive.Sdk.Core.Model.System.Metadata;
    using Telerik.Everlive.Sdk.Core.Result;

    public interface IEverliveCloudCodeService
    {
        Task<IEnumerable<CloudCodeLog>> GetCloudCodeLog(Guid applicationId);

        Task ClearCloudCodeLog(Guid applicationId);

        Task<RequestResult<string>> GetCloudCode(Guid applicationId, Guid typeId);

        Task SetCloudCode(Guid applicationId, Guid typeId, string content);
    }
}
