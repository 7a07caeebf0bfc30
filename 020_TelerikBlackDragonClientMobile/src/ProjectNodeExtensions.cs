/*
 * Platform queries on a project: supported platforms are looked up for the framework version in
 * the project metadata, and available platforms are those both supported and activated.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;

namespace Telerik.BlackDragon.Client.Mobile
{
	public static class ProjectNodeExtensions
	{
		public static IEnumerable<DevicePlatform> GetSupportedPlatforms(this IWelmelinProject project)
		{
			var targetFrameworkVersion = project.Metadata.GetFrameworkVersion();
			// Calls the overload that takes a version, not this method again.
			var result = project.GetSupportedPlatforms(targetFrameworkVersion);
			return result;
		}

		/// <summary>
		/// Gets the intersection with the supported platforms and activated platforms of current project configuration .
		/// </summary>
		public static IEnumerable<DevicePlatform> GetAvailablePlatforms(this IWelmelinProject project)
		{
			var supportedPlatforms = project.GetSupportedPlatforms();
			var activatedPlatforms = project.GetActivatedPlatforms();
			// Intersect is deferred and drops duplicates, keeping the supported platforms' order.
			var result = supportedPlatforms.Intersect(activatedPlatforms);

			return result;
		}
	}
}
