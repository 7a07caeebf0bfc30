/*
 * Remote contract under the projects route for the lifecycle of solutions and projects. It covers
 * templates, export and import of archives, project contents and properties, and loading,
 * upgrading, renaming and deleting solutions, and it also starts a duplex build session. Routes
 * that carry a solution or project name take a SolutionInfo or ProjectInfo argument. Several
 * methods share one route and differ only in declared verb, so changing the route or verb of one
 * can collide with its sibling.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Telerik.BlackDragon.Common.Data.BuildService;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    /// <summary>
    /// Most operations read the solution space from the X-Welmelin-SolutionSpace header and the
    /// solution and project names from the route.
    /// </summary>
    [Route("projects")]
    public interface IProjectServiceContract
    {
        /// <summary>
        /// Has no route or verb attribute. BuildProject is then called on the returned session with
        /// a ProjectInfo and a build request.
        /// </summary>
        Task<IBuildSession> Build();

        [Route("projectTemplates")]
        [AllowExpiredTenantAccess]
        ProjectTemplateData[] GetProjectTemplates();

        [AllowExpiredTenantAccess]
        [Route("itemTemplates")]
        ItemTemplateData[] GetItemTemplates();

        /// <summary>
        /// Both export calls use GET on the same route, which has no placeholders. Each takes the
        /// solution space name as an argument rather than from the header, and skipMetadata
        /// defaults to false.
        /// </summary>
        [HttpMethod("GET")]
        [Route("export")]
        [AllowExpiredTenantAccess]
        Stream ExportSolution(string solutionSpaceName, string solutionName, [FromQuery]bool skipMetadata = false);

        [AllowExpiredTenantAccess]
        [Route("export")]
        [HttpMethod("GET")]
        Stream ExportProject(string solutionSpaceName, string solutionName, string projectName, [FromQuery]bool skipMetadata = false);

        /// <summary>
        /// parentIdentifier is a catch-all segment, so it may hold several segments; it defaults to
        /// an empty string.
        /// </summary>
        [NoTimeout]
        [Route("import/{solutionName}/{projectName}/{*parentIdentifier}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void ImportPackage(ProjectInfo projectInfo, Stream archivePackage, string parentIdentifier = "");

        [Route("importProject/{solutionName}/{projectName}")]
        [NoTimeout]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void ImportProject(ProjectInfo projectInfo, Stream package, [FromQuery]bool cleanImport = true);

        /// <summary>
        /// Shares its route with ImportProject and differs by its second argument: a bucket key
        /// string instead of a package stream. Both default cleanImport to true.
        /// </summary>
        [Route("importProject/{solutionName}/{projectName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [NoTimeout]
        void ImportLocalProject(ProjectInfo projectInfo, string bucketKey, [FromQuery]bool cleanImport = true);

        [Route("contents/{solutionName}/{projectName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        string GetProjectContents(ProjectInfo projectInfo);

        [Route("configurations/{solutionName}/{projectName}")]
        [AllowExpiredTenantAccess]
        IEnumerable<string> GetProjectConfiguraitons(ProjectInfo projectInfo);


        /// <summary>
        /// PUT counterpart of GetProjectContents on the same route, with the new contents sent as
        /// the body.
        /// </summary>
        [HttpMethod("PUT")]
        [Route("contents/{solutionName}/{projectName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void SaveProjectContents(ProjectInfo projectInfo, [FromBody]string projectContents);

        /// <summary>
        /// Uses the custom UPGRADE verb; mandatoryOnly defaults to false.
        /// </summary>
        [Route("upgrade/{solutionName}")]
        [HttpMethod("UPGRADE")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void UpgradeSolution(SolutionInfo solutionInfo, [FromQuery]bool mandatoryOnly = false);

        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [NoTimeout]
        [Route("{solutionName}")]
        Task<SolutionData> GetSolution(SolutionInfo solutionName);

        /// <summary>
        /// Same route as GetSolution, but the custom EXISTS verb returns whether the solution can
        /// be loaded instead of returning the solution itself.
        /// </summary>
        [HttpMethod("EXISTS")]
        [Route("{solutionName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [NoTimeout]
        Task<bool> CanLoadSolution(SolutionInfo solutionInfo);

        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("{solutionName}/type")]
        Task<ApplicationType> GetSolutionType(SolutionInfo solutionInfo);

        [Route("{solutionName}")]
        [HttpMethod("DELETE")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [AllowExpiredTenantAccess]
        void DeleteSolution(SolutionInfo solutionInfo);


        /// <summary>
        /// The new name is not a route placeholder, unlike the current name.
        /// </summary>
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("rename/{solutionName}")]
        [HttpMethod("PUT")]
        void RenameSolution(SolutionInfo solutionInfo, string newSolutionName);

        [Route("{solutionName}/{projectName}")]
        [HttpMethod("POST")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        Task CreateProject(ProjectInfo projectInfo, ProjectTemplateExpansionData expansionData);

        [Route("{solutionName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [HttpMethod("POST")]
        Task CreateSolution(SolutionInfo solutionInfo, ProjectTemplateExpansionData expansionData);

        [HttpMethod("PUT")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("rename/{solutionName}/{projectName}")]
        void RenameProject(ProjectInfo projectInfo, string newProjectName);

        [Route("{solutionName}/{projectName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void DeleteProject(ProjectInfo projectInfo);

        /// <summary>
        /// itemIdentifier is a catch-all segment after the project name, and the call returns the
        /// infos of the items it creates.
        /// </summary>
        [HttpMethod("POST")]
        [Route("{solutionName}/{projectName}/{*itemIdentifier}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        IEnumerable<ProjectItemInfo> CreateNewProjectItem(ProjectInfo projectInfo, string itemIdentifier, ItemTemplateExpansionData expansionData);

        /// <summary>
        /// PATCH sends a key-value changeset; the configuration query defaults to null.
        /// </summary>
        [HttpMethod("PATCH")]
        [Route("{solutionName}/{projectName}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        void SetProjectProperty(ProjectInfo projectInfo, Dictionary<string, string> changeset, [FromQuery]string configuration = null);
    }
}
