/*
 * Pairs a package name with its version string, as filled in by the Bower helper.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class PackageData
	{
		public string Name { get; set; }
		public string Version { get; set; }
	}
}
