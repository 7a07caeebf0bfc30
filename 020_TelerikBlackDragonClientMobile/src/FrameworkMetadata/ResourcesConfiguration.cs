/*
 * A MEF-exported framework configuration for the "Resources" folder, whose local path comes from
 * the package cache for the same relative path used in the remote URI.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client.Mobile.FrameworkMetadata
{
	[Export("ResourcesFrameworkConfiguration", typeof(IFrameworkConfiguration))]
	public class ResourcesConfiguration : FrameworkConfigurationBase
	{
		public override string LocalResourcesPath
		{
			get
			{
				return PackageCacheHelper.GetCachePath(FrameworkResourcesRelativePath);
			}
		}

		protected override string JsonFileName
		{
			get
			{
				return string.Empty;
			}
		}

		protected override string FrameworkResourcesRelativePath
		{
			get
			{
				return "Resources";
			}
		}
	}
}
