/*
 * Gathers and edits Everlive backend metadata for an account: applications, content types, fields,
 * cloud code and cloud code logs. Each per-application call asks the connection provider for the
 * Everlive account, turns it into an account handler, narrows that handler to one application and
 * runs an SDK request on it. Application lists come from two sources: identifiers from the
 * Everlive service, each looked up by id at the same time, or remote solutions whose
 * "backendservices" services are converted into Application objects. In both paths a lookup or
 * conversion that failed gives a null, which is filtered out before returning.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.EverliveService;
using Telerik.Everlive.Sdk.Core;
using Telerik.Everlive.Sdk.Core.Handlers.Metadata;
using Telerik.Everlive.Sdk.Core.Model.System.Metadata;
using Telerik.Everlive.Sdk.Core.Result;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services
{
    [Export(typeof(IEverliveMetadataService))]
    [Export(typeof(IEverliveCloudCodeService))]
    public class EverliveMetadataService : IEverliveMetadataService, IEverliveCloudCodeService
    {
        [Import]
        public ILogger Logger { get; set; }

        [Import]
        public ITapRemoteClient TapRemoteClient { get; set; }

        [Import]
        public IAppServicesService AppServicesService { get; set; }

        [Import]
        public EverliveConnectionProvider EverliveConnectionProvider { get; set; }

        [Import]
        public IEverliveService EverliveService { get; set; }

        public async Task<IEnumerable<Application>> GetEverliveApplications(string accountId)
        {
            // Only the ids of these entries are used, and each id becomes one metadata request in
            // GetApplicationsMetadata.
            var everliveApplicationIdentifier = await this.EverliveService.GetEverliveApplications(accountId);
            var applicationsMetadata = await GetApplicationsMetadata(everliveApplicationIdentifier.Select(c => c.Id));
            // Applications whose lookup threw come back as null and are dropped here, so one bad
            // application does not fail the whole list.
            return applicationsMetadata.Where(applicationMetadata => applicationMetadata != null);
        }

        public async Task<IEnumerable<Application>> GetEverliveAppsApplications(string accountId)
        {
            var applications = await this.QueryAppsApplicationMetadataAsync(accountId);
            // Nulls here are services whose JSON conversion failed.
            return applications.Where(applicationMetadata => applicationMetadata != null);
        }

        public async Task<IEnumerable<ContentType>> GetApplicationTypes(Guid applicationId)
        {
            var applicationHandler = await this.GetApplicationHandler(applicationId);
            var types = await applicationHandler.Types().GetAll().ExecuteAsync();
            return types;
        }

        public async Task<IEnumerable<Field>> GetApplicationTypeFields(Guid applicationId, Guid typeId)
        {
            var applicationHandler = await this.GetApplicationHandler(applicationId);
            var fields = await applicationHandler.Type(typeId).Fields().GetAll().ExecuteAsync();
            return fields;
        }

        public async Task<IEnumerable<CloudCodeLog>> GetCloudCodeLog(Guid applicationId)
        {
            var applicationHandler = await this.GetApplicationHandler(applicationId);
            var cloudCodeLog = await applicationHandler.CloudCodeLog().GetAll().ExecuteAsync();
            return cloudCodeLog;
        }

        public async Task ClearCloudCodeLog(Guid applicationId)
        {
            var applicationHandler = await this.GetApplicationHandler(applicationId);
            await applicationHandler.CloudCodeLog().DeleteAll().ExecuteAsync();
        }

        public async Task<RequestResult<string>> GetCloudCode(Guid applicationId, Guid typeId)
        {
            var applicationHandler = await this.GetApplicationHandler(applicationId);
            // Unlike the other calls, this one uses TryExecuteAsync and returns the RequestResult
            // itself, so the caller gets the request outcome as well as the string.
            var cloudCode = await applicationHandler.Type(typeId).CloudCode().GetCloudCode().TryExecuteAsync();
            return cloudCode;
        }

        public async Task SetCloudCode(Guid applicationId, Guid typeId, string content)
        {
            var applicationHandler = await this.GetApplicationHandler(applicationId);
            await applicationHandler.Type(typeId).CloudCode().SetCloudCode(content).ExecuteAsync();
        }

        private async Task<IEnumerable<Application>> GetApplicationsMetadata(IEnumerable<string> applicationIdentifiers)
        {
            // Select is lazy, so each lookup starts only when Task.WhenAll enumerates the
            // sequence. The lookups then run at the same time, and the results keep the order of
            // the identifiers. An empty input gives an empty array.
            var metadataApplicationsTasks = applicationIdentifiers.Select(this.GetEverliveApplicationMetadata);
            var applicationsMetadata = await Task.WhenAll(metadataApplicationsTasks);
            return applicationsMetadata;
        }

        private async Task<Application> GetEverliveApplicationMetadata(string applicationGuid)
        {
            // Each lookup gets its own account handler from the provider.
            var accountHandler = await this.GetAccountHandler();
            // The parse is outside the try block, so an id that is not a GUID faults Task.WhenAll
            // and the whole listing instead of giving null.
            var guid = Guid.Parse(applicationGuid);
            try
            {
                var application = await accountHandler.Applications().GetById(guid).ExecuteAsync();
                return application;
            }
            catch (Exception ex)
            {
                // Only the message is logged here, while DeserializeAppApplicationMetadata logs
                // the full exception.
                this.Logger.LogException(ex.Message);
                return null;
            }
        }

        private async Task<ApplicationHandler> GetApplicationHandler(Guid applicationId)
        {
            var accountHandler = await this.GetAccountHandler();
            var applicationHandler = accountHandler.Application(applicationId);
            return applicationHandler;
        }

        private async Task<AccountHandler> GetAccountHandler()
        {
            // Nothing is cached, so every operation asks the provider for the account again before
            // it builds a handler.
            var account = await EverliveConnectionProvider.GetEverliveAccount();

            var accountHandle = account.WorkWith();
            return accountHandle;
        }

        private async Task<IEnumerable<Application>> QueryAppsApplicationMetadataAsync(string accountId)
        {
            List<Application> applications = new List<Application>();
            var solutions = await this.TapRemoteClient.GetApplications(accountId);

            // Solutions are handled one after another, waiting for each service query in turn. The
            // resulting list follows the solution order and then the service order.
            foreach (var solution in solutions)
            {
                // The solution's AccountId is passed as the space name.
                var info = new ApplicationInfo
                {
                    AppId = solution.Id,
                    SolutionName = solution.Name,
                    SolutionSpaceName = solution.AccountId
                };

                var applicationServicesResult = await AppServicesService.GetApplicationServices(info);

                // The type match is an exact, case-sensitive string comparison, so only services
                // typed exactly "backendservices" are converted.
                applicationServicesResult
                    .Where(service => service.Type == "backendservices")
                    .Select(DeserializeAppApplicationMetadata)
                    .ForEach(applications.Add);
            }

            return applications;
        }

        private Application DeserializeAppApplicationMetadata(ApplicationServiceData appServiceMetadata)
        {
            try
            {
                // The service data is serialized and then read back as an Application, so only
                // JSON properties whose names match Application are carried over. Any failure is
                // logged and gives null.
                var serializedObject = JsonConvert.SerializeObject(appServiceMetadata);
                return JsonConvert.DeserializeObject<Application>(serializedObject);
            }
            catch (Exception e)
            {
                Logger.LogException(e);
            }

            return null;
        }
    }
}
