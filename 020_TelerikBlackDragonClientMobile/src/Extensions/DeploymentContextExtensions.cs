/*
 * Turns an IDeploymentContext into build inputs: a configuration with a fallback, a
 * BuildRequestData whose Properties carry platforms, framework, framework version and both
 * configurations, and a per-platform application identifier read from the project metadata for the
 * context's configuration. The params overload of CreateBuildRequest only forwards to the
 * enumerable one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile.Extensions
{
	public static class DeploymentContextExtensions
	{
		private const string DevicePlatformsDelimiter = ",";

		public static string GetConfigurationOrDefault(this IDeploymentContext deploymentContext, string defaultConfiguration)
		{
			return deploymentContext.Configuration ?? defaultConfiguration;
		}

		public static BuildRequestData CreateBuildRequest(this IDeploymentContext deploymentContext, params DevicePlatform[] targetPlatforms)
		{
			return CreateBuildRequest(deploymentContext, targetPlatforms.AsEnumerable());
		}

		public static BuildRequestData CreateBuildRequest(this IDeploymentContext deploymentContext, IEnumerable<DevicePlatform> targetPlatforms)
		{
			var buildRequestData = new BuildRequestData();

			// With no target platforms the Platform property is not set at all.
			if (targetPlatforms.Any())
			{
				// Each platform's ToString is joined with commas, so two platforms A and B give
				// "A,B".
				var buildPlatforms = string.Join(DevicePlatformsDelimiter, targetPlatforms);
				buildRequestData.Properties["Platform"] = buildPlatforms;
			}

			buildRequestData.Properties["Framework"] = Convert.ToString(deploymentContext.ProjectMetadata.GetFramework());
			buildRequestData.Properties["FrameworkVersion"] = Convert.ToString(deploymentContext.ProjectMetadata.GetFrameworkVersion());

			buildRequestData.Properties["BuildConfiguration"] = deploymentContext.BuildConfiguration;
			// ProjectConfiguration takes the context Configuration only when the project defines
			// custom configurations; otherwise it repeats BuildConfiguration.
			buildRequestData.Properties["ProjectConfiguration"] = deploymentContext.ProjectMetadata.HasCustomConfigurations()
				? deploymentContext.Configuration
				: deploymentContext.BuildConfiguration;

			return buildRequestData;
		}

		public static string GetApplicationIdentifier(this IDeploymentContext context, DevicePlatform platform)
		{
			return context.ProjectMetadata.GetApplicationIdentifier(platform, context.Configuration);
		}
	}
}
