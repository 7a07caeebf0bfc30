/*
 * OSM-style tile source whose URL template points at cycle-map tiles; the base fills the
 * placeholders.
 */
namespace Telerik.Windows.Controls.Map
{
	public class OpenStreetCycleSource : OsmTileMapSource
	{
		private const string UrlFormat = "http://{prefix}.tile.opencyclemap.org/cycle/{zoom}/{x}/{y}.png";

		public OpenStreetCycleSource()
			: base(UrlFormat)
		{

		}
	}
}
