/*
 * OSM-style tile source whose URL template points at cycle-map transport tiles; the base fills the
 * placeholders.
 */
namespace Telerik.Windows.Controls.Map
{
	public class OpenStreetCycleTransportSource : OsmTileMapSource
	{
		private const string UrlFormat = "http://{prefix}.tile2.opencyclemap.org/transport/{zoom}/{x}/{y}.png";

		public OpenStreetCycleTransportSource()
			: base(UrlFormat)
		{

		}
	}
}
