/*
 * Contract under the extensions route that fetches extension metadata for a framework version and
 * raw extension files, with no timeout on either call.
 */
namespace Telerik.BlackDragon.Common.Data.ExtensionRegistryService
{
    using System.Collections.Generic;
    using System.IO;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [AllowExpiredTenantAccess]
    [Route("extensions")]
    public interface IExtensionRegistryServiceContract
    {
        [NoTimeout]
        [Route("{frameworkVersion}")]
        IDictionary<string, IDictionary<string, object>> GetExtensions(string frameworkVersion = null);


        /// <summary>
        /// The leading slash and the catch-all path let a file path span several segments.
        /// </summary>
        [NoTimeout]
        [Route("/files/{*path}")]
        Stream GetFile(string path);
    }
}
