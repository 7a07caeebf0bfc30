/*
 * Serves Bower package operations. Search goes over HTTP straight to a registry search endpoint,
 * and the JSON result is parsed loosely. Installing a package, installing dependencies, listing
 * installed packages and fetching filters are each delegated to a remote service contract obtained
 * from the HTTP service context. A malformed search entry is logged and dropped rather than
 * failing the whole search. MEF must set the imported properties before any method runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Net.Cache;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.ServerClient;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Obfuscation;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
    [Export(typeof(IBowerPackagesService))]
    [DoNotObfuscateType]
    public class BowerPackagesService : IBowerPackagesService
    {
        /// <summary>
        /// Composite format whose single placeholder receives the search query exactly as passed
        /// in.
        /// </summary>
        private const string BowerRegistryFormat = "https://libraries.io/api/search?platforms=bower&q={0}";

        [Import]
        public IHttpClientFactory HttpClientFactory { get; set; }

        [Import]
        public IHttpServiceContext HttpServiceContext { get; set; }

        [Import]
        public ILogger Logger { get; set; }

        public async Task<IEnumerable<BowerPackageData>> GetPackagesAsync(string searchQuery)
        {
            // When the handler is a WebRequestHandler, it gets a Revalidate cache policy, so a
            // cached response is checked against the server before reuse. Other handler types keep
            // their defaults.
            using(var httpClient = this.HttpClientFactory.CreateHttpClient(handler =>
                {
                    var winRequestHandler = handler as System.Net.Http.WebRequestHandler;
                    if (winRequestHandler != null)
                    {
                        winRequestHandler.CachePolicy = new RequestCachePolicy(RequestCacheLevel.Revalidate);
                    }
                }))
            {
                var uri = string.Format(BowerRegistryFormat, searchQuery);
                // GetStringAsync throws HttpRequestException on a non-success status, and that
                // propagates to the caller, unlike parse errors for individual entries.
                var content = await httpClient.GetStringAsync(uri).OnDefaultScheduler();

                return this.DeserializePackages(content);
            }
        }

        public Task InstallBowerPackageAsync(ApplicationProjectInfo projectInfo, BowerPackageData package)
        {
            // The package's Name is the only field of BowerPackageData sent to the install
            // operation.
            return this.GetApplicationRemoteExecutor().ExecuteAsync(c => c.InstallPackage(projectInfo, package.Name, string.Empty));
        }

        public Task InstallDependencies(ApplicationProjectInfo projectInfo)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(c => c.InstallDependencies(projectInfo));
        }

        public Task<IEnumerable<PackageData>> GetInstalledPackagesAsync(ApplicationProjectInfo projectInfo)
        {
            return this.GetApplicationRemoteExecutor().ExecuteAsync(c => c.GetInstalledPackages(projectInfo));
        }

        public Task<BowerPackagesFilters> GetFilters()
        {
            return this.GetRemoteExecutor().ExecuteAsync(c => c.GetFilters());
        }

        private IEnumerable<BowerPackageData> DeserializePackages(string content)
        {
            // Parses the body as a JSON array of dynamic objects. Each object goes through
            // BowerPackageData.Create; an entry that throws is logged silently, becomes null and
            // is filtered out. For example, three entries with one malformed give a two-element
            // array. ToArray runs this once, so failures are not logged again on each enumeration.
            return JsonConvert.DeserializeObject<IEnumerable<dynamic>>(content)
                              .Select(packageRaw =>
                                      {
                                              try
                                              {
                                                  // The "as" cast turns a Create result of another
                                                  // type into null, which is then dropped like a
                                                  // failed entry.
                                                  return BowerPackageData.Create(packageRaw) as BowerPackageData;
                                              }
                                              catch (Exception ex)
                                              {
                                                  this.Logger.LogSilently(ex);    
                                              }

                                              return null;
                                            
                                          })
                              .Where(p => p != null)
                              .ToArray();
        }

        /// <summary>
        /// Calls that need no project go through IBowerServiceContract. Calls taking
        /// ApplicationProjectInfo use IApplicationBowerServiceContract below.
        /// </summary>
        private IOperationExecutor<IBowerServiceContract> GetRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IBowerServiceContract>();
        }

        private IOperationExecutor<IApplicationBowerServiceContract> GetApplicationRemoteExecutor()
        {
            return this.HttpServiceContext.GetExecutor<IApplicationBowerServiceContract>();
        }
    }
}
