/*
 * Tests how an account's applications are turned into backend applications. The metadata service
 * asks the remote client for the account's applications. For each application it then requests the
 * application's services and keeps only backend-services entries whose Id parses as a Guid,
 * copying Name, Title and API key. Both dependencies are fakes that record each request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Tests.Fakes;
using Xunit;

namespace Telerik.BlackDragon.Tests.DataNavigator
{
    public class EverliveMetadataServiceTests
    {
        /// <summary>
        /// Title is the name plus " data", so the test can tell which field fills Title.
        /// </summary>
        private static ApplicationServiceData Service(string type, string id, string name, string apiKey)
        {
            return new ApplicationServiceData(new Dictionary<string, object>
            {
                { "ApplicationServiceType", type }, { "Id", id }, { "Name", name }, { "Title", name + " data" }, { "APIKey", apiKey }
            });
        }

        [Fact]
        public async Task AnAccountsAppsGiveTheirBackendServicesAsApplications()
        {
            var solutions = new[]
            {
                new TapApplication(new Dictionary<string, object> { { "Id", "shop" }, { "Name", "Shop" }, { "AccountId", "acc" } }),
                new TapApplication(new Dictionary<string, object> { { "Id", "blog" }, { "Name", "Blog" }, { "AccountId", "acc" } })
            };
            // Shop has one valid backend service and a hosting service. Blog's only backend
            // service has an Id that does not parse as a Guid.
            var services = new Dictionary<string, ApplicationServiceData[]>
            {
                { "shop", new[] { Service("backendservices", "6f2c9b1e-0000-4000-8000-000000000001", "ShopData", "k1"), Service("hosting", "x", "Site", "k2") } },
                { "blog", new[] { Service("backendservices", "not a guid", "Broken", "k3") } }
            };
            var requests = new List<string>();
            var service = new EverliveMetadataService
            {
                Logger = Answers<ILogger>.Nothing(),
                TapRemoteClient = Answers<ITapRemoteClient>.With(call =>
                {
                    requests.Add(call.MethodName + " " + call.GetArg(0));
                    return Task.FromResult<IEnumerable<TapApplication>>(solutions);
                }),
                AppServicesService = Answers<IAppServicesService>.With(call =>
                {
                    var info = (ApplicationInfo)call.GetArg(0);
                    // Records what the ApplicationInfo carries: the app id, the app's name as
                    // SolutionName, and the account id as SolutionSpaceName.
                    requests.Add(call.MethodName + " " + info.AppId + " " + info.SolutionName + " " + info.SolutionSpaceName);
                    return Task.FromResult<IEnumerable<ApplicationServiceData>>(services[info.AppId]);
                })
            };

            var applications = (await service.GetEverliveAppsApplications("acc")).ToArray();

            // The applications are listed once, then their services are requested one application
            // at a time in list order.
            Assert.Equal(new[] { "GetApplications acc", "GetApplicationServices shop Shop acc", "GetApplicationServices blog Blog acc" }, requests);
            // The hosting service is dropped by its type and "Broken" by its Id, which leaves only
            // ShopData.
            var application = Assert.Single(applications);
            Assert.Equal("6f2c9b1e-0000-4000-8000-000000000001", application.Id.ToString());
            Assert.Equal("ShopData", application.Name);
            Assert.Equal("ShopData data", application.Title);
            Assert.Equal("k1", application.APIKey);
        }
    }
}
