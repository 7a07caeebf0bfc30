/*
 * Holds the string key that names the mobile pane region.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
	public class RegionNames
	{
		public const string MobilePaneRegion = "MobilePaneRegion";
	}
}
