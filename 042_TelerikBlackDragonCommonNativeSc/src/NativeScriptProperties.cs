/*
 * Defines which NativeScript framework versions and device platforms are supported.
 * GetSupportedPlatforms filters every DevicePlatform value through IsPlatformSupported, which
 * looks up that platform's minimum framework version in SupportedPlatforms and compares it with
 * the given version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Common.NativeScript
{
	public static class NativeScriptProperties
	{
		public static readonly Version MinimumSupportedVersion = new Version(0, 3, 1);

		// FrameworkVersions
		#region FrameworkVersions

		public static readonly IEnumerable<Data.FrameworkVersion> SupportedFrameworkVersions = new Data.FrameworkVersion[]
		{
			new Data.FrameworkVersion(0, 3, 1, null)
		};

		#endregion

		// Platforms
		#region Platforms

		public static IEnumerable<DevicePlatform> GetSupportedPlatforms(Version frameworkVersion)
		{
			// Platforms missing from SupportedPlatforms are excluded, so a platform appears here
			// only once it has a dictionary entry.
			return EnumHelper.GetValues<DevicePlatform>().Where(devicePlatform => IsPlatformSupported(devicePlatform, frameworkVersion));
		}

		public static bool IsPlatformSupported(DevicePlatform devicePlatform, Version frameworkVersion)
		{
			Version platformVersion;

			// For example, Android maps to 0.3.1, so framework 0.3.0 gives false, while 0.3.1 or
			// 0.4 gives true.
			return SupportedPlatforms.TryGetValue(devicePlatform, out platformVersion) && frameworkVersion >= platformVersion;
		}

		public static readonly IDictionary<DevicePlatform, Version> SupportedPlatforms = new Dictionary<DevicePlatform, Version>
		{
			{ DevicePlatform.Android, new Version(0, 3, 1) },
			{ DevicePlatform.iOS, new Version(0, 3, 1) },
		};

		#endregion
	}
}
