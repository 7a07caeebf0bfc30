/*
 * Declares application settings endpoints that read SettingsData and set codesign identity, mobile
 * provision, active build configuration and project identifier. Project-specific members take
 * projectIdentity through a catch-all segment, so an identity with slashes stays whole, and send
 * the new value in the request body. Every member carries the X-Welmelin-SolutionSpace header
 * attribute.
 */
using System;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data
{
    [AppRoute("settings")]
    public interface IApplicationSettingsServiceContract
    {
        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("solution")]
        SettingsData GetSettings(ApplicationInfo appInfo);

        /// <summary>
        /// platform comes from the query and identityAlias from the body.
        /// </summary>
        [HttpMethod("PUT")]
        [Route("codesignIdentity/{*projectIdentity}")]
        [RequestHeader("X-Welmelin-SolutionSpace")]
        void SetCodesignIdentity(ApplicationInfo appInfo, string projectIdentity, [FromQuery] DevicePlatform platform, [FromBody] string identityAlias);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("mobileProvision/{*projectIdentity}")]
        [HttpMethod("PUT")]
        void SetMobileProvision(ApplicationInfo appInfo, string projectIdentity, [FromBody] Guid provisionIdentifier);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [HttpMethod("PUT")]
        [Route("buildConfiguration/{buildConfiguration}")]
        void SetActiveBuildConfiguration(ApplicationInfo appInfo, string buildConfiguration);

        [RequestHeader("X-Welmelin-SolutionSpace")]
        [Route("updateProjectIdentifier/{*projectIdentity}")]
        [HttpMethod("PATCH")]
        void UpdateSettingsProjectIdentifier(ApplicationInfo appInfo, string projectIdentity, [FromBody] string newProjectIdentity);
    }
}
