/*
 * Bing REST tile source fixed to road imagery, needing only the application id.
 */
namespace Telerik.Windows.Controls.Map
{
	public class BingRestRoadSource : BingRestTileMapSource
	{
		public BingRestRoadSource(string applicationId)
			: base(MapMode.Road, false, applicationId)
		{
		}
	}
}
