/*
 * Contract under the settings route for a solution's settings. It reads them, uses PUT calls to
 * set a project's codesign identity, mobile provision or the solution's active build
 * configuration, and uses PATCH to change the project identifier the settings are kept under.
 * Every call sends the solution space header and takes the solution name from the route.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System;
    using Telerik.BlackDragon.Common.Data.MobileService;
    using Telerik.BlackDragon.Common.ServiceModel.Http;

    [Route("settings")]
    public interface ISettingsServiceContract
    {
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("solution/{solutionName}")]
        SettingsData GetSettings(SolutionInfo solutionInfo);

        /// <summary>
        /// projectIdentity is a catch-all segment, the platform a query value and the identity
        /// alias the body.
        /// </summary>
        [Route("codesignIdentity/{solutionName}/{*projectIdentity}")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [HttpMethod("PUT")]
        void SetCodesignIdentity(SolutionInfo solutionInfo, string projectIdentity, [FromQuery]DevicePlatform platform, [FromBody]string identityAlias);

        [HttpMethod("PUT")]
        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("mobileProvision/{solutionName}/{*projectIdentity}")]
        void SetMobileProvision(SolutionInfo solutionInfo, string projectIdentity, [FromBody]Guid provisionIdentifier);

        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("buildConfiguration/{solutionName}/{buildConfiguration}")]
        [HttpMethod("PUT")]
        void SetActiveBuildConfiguration(SolutionInfo solutionInfo, string buildConfiguration);

        [RequestHeader(@"X-Welmelin-SolutionSpace")]
        [Route("updateProjectIdentifier/{solutionName}/{*projectIdentity}")]
        [HttpMethod("PATCH")]
        void UpdateSettingsProjectIdentifier(SolutionInfo solutionInfo, string projectIdentity, [FromBody]string newProjectIdentity);
    }
}
