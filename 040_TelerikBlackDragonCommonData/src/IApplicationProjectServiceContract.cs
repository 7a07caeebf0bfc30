/*
 * Declares the project endpoints for export, import, reading and saving contents, node modules,
 * creation, renaming, deletion, new items and property changes. Several members share one template
 * and are told apart by method or parameters: "contents/{projectName}" serves the read and the PUT
 * save, while "{projectName}" serves POST create, delete and PATCH property changes. The import
 * members carry NoTimeout. Export and configuration listing allow expired tenant access.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [AppRoute("projects")]
    public interface IApplicationProjectServiceContract
    {
        [HttpMethod("GET")]
        [Route("export/{projectName}")]
        [AllowExpiredTenantAccess]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Stream ExportProject(ApplicationProjectInfo projectInfo, [FromQuery] bool skipMetadata = false);

        /// <summary>
        /// The catch-all {*parentIdentifier} can take several path segments; the parameter defaults
        /// to an empty string.
        /// </summary>
        [Route("import/{projectName}/{*parentIdentifier}")]
        [NoTimeout]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        void ImportPackage(ApplicationProjectInfo projectInfo, Stream archivePackage, string parentIdentifier = "");

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("importProject/{projectName}")]
        [NoTimeout]
        void ImportProject(ApplicationProjectInfo projectInfo, Stream package, [FromQuery] bool cleanImport = true);

        /// <summary>
        /// Shares its route, and the lack of an HttpMethod attribute, with ImportProject; the two
        /// differ only in taking a bucketKey string instead of a package Stream.
        /// </summary>
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [Route("importProject/{projectName}")]
        void ImportLocalProject(ApplicationProjectInfo projectInfo, string bucketKey, [FromQuery] bool cleanImport = true);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("contents/{projectName}")]
        string GetProjectContents(ApplicationProjectInfo projectInfo);

        /// <summary>
        /// The only member in this contract without the X-Welmelin-SolutionSpace header attribute.
        /// </summary>
        [Route("configurations/{projectName}")]
        [AllowExpiredTenantAccess]
        IEnumerable<string> GetProjectConfiguraitons(ApplicationProjectInfo projectInfo);

        [HttpMethod("PUT")]
        [Route("contents/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        void SaveProjectContents(ApplicationProjectInfo projectInfo, [FromBody] string projectContents);

        [Route("{projectName}/node_modules")]
        [HttpMethod("GET")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        Task<NodeModulesInfo> GetNodeModules(ApplicationProjectInfo appProjectInfo, string operationId = null);

        [HttpMethod("POST")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{projectName}")]
        Task CreateProject(ApplicationProjectInfo projectInfo, ProjectTemplateExpansionData expansionData);

        [HttpMethod("PUT")]
        [Route("rename/{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        void RenameProject(ApplicationProjectInfo projectInfo, string newProjectName);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("{projectName}")]
        void DeleteProject(ApplicationProjectInfo projectInfo);

        /// <summary>
        /// The catch-all {*itemIdentifier} lets an item path containing slashes follow the project
        /// name; the call returns a sequence of ProjectItemInfo.
        /// </summary>
        [Route("{projectName}/{*itemIdentifier}")]
        [HttpMethod("POST")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        IEnumerable<ProjectItemInfo> CreateNewProjectItem(ApplicationProjectInfo projectInfo, string itemIdentifier, ItemTemplateExpansionData expansionData);

        /// <summary>
        /// changeset carries key-value pairs in one PATCH; configuration comes from the query and
        /// is null by default.
        /// </summary>
        [Route("{projectName}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("PATCH")]
        void SetProjectProperty(ApplicationProjectInfo projectInfo, Dictionary<string, string> changeset, [FromQuery] string configuration = null);
    }
}
