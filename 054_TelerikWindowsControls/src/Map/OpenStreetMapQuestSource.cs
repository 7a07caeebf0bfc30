/*
 * OSM-style tile source that spreads requests over hosts numbered 1 to 4 through the {prefix}
 * placeholder, with a maximum zoom of 18.
 */
namespace Telerik.Windows.Controls.Map
{
	public class OpenStreetMapQuestSource : OsmTileMapSource
	{
		private const string UrlFormat = "http://otile{prefix}.mqcdn.com/tiles/1.0.0/osm/{zoom}/{x}/{y}.png";
		private static readonly string[] TilePathPrefixes = new string[]
		{
			"1", 
			"2", 
			"3", 
			"4"
		};

		public OpenStreetMapQuestSource()
			: base(UrlFormat, TilePathPrefixes, 18)
		{

		}
	}
}
