/*
 * OSM-style tile source whose URL template points at humanitarian-style tiles; the base fills the
 * placeholders.
 */
namespace Telerik.Windows.Controls.Map
{
	public class OpenStreetHumanitarianSource : OsmTileMapSource
	{
		private const string UrlFormat = "http://{prefix}.tile.openstreetmap.fr/hot/{zoom}/{x}/{y}.png";

		public OpenStreetHumanitarianSource()
			: base(UrlFormat)
		{

		}
	}
}
