/*
 * Holds the version and URL given for a latest release.
 */
namespace Telerik.BlackDragon.Common.Data
{
    public class ProtonLatestReleaseData
	{
		public string Version { get; set; }

		public string Url { get; set; }
	}
}
