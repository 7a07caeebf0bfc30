/*
 * Builds OSM tile sources from a user-written format string. CreateInstance derives the source id
 * by sanitizing the raw format. It then normalizes the format, turning a bracketed host list into
 * the {prefix} placeholder, and falls back to the default prefixes when there is no list. Clone
 * rebuilds a source from its already normalized format, prefixes, zoom limit and id.
 */
using System;
using System.Text.RegularExpressions;

namespace Telerik.Windows.Controls.Map
{
	public class OsmBasedMapSource : OsmTileMapSource
	{
		internal OsmBasedMapSource(string tileUrlFormat, string[] tilePathPrefixes, int maxZoomLevel)
			: base(tileUrlFormat, tilePathPrefixes, maxZoomLevel)
		{
		}

		internal static OsmBasedMapSource CreateInstance(string sourceFormat, int maxZoomLevel = 18)
		{
			// The id comes from the format before normalization, so it matches what
			// OsmBasedMapProvider.AddTileSource computes for the same string.
			string id = OsmBasedMapSource.GetId(sourceFormat);
			string[] sourcePrefixes = OsmBasedMapSource.GetSourcePrefixes(ref sourceFormat);
			if (sourcePrefixes == null)
			{
				sourcePrefixes = OsmTileMapSource.DefaultTilePathPrefixes;
			}
			return new OsmBasedMapSource(sourceFormat, sourcePrefixes, maxZoomLevel)
			{
				UniqueId = id
			};
		}

		internal static string GetId(string format)
		{
			Regex regex = new Regex("[^\\w\\d]+");
			string text = regex.Replace(format, "_");
			return text;
		}

		/// <summary>
		/// Uses the processed format held by the base, so the prefix parsing is not repeated, and
		/// keeps the same UniqueId so the copy can be looked up by id.
		/// </summary>
		internal OsmBasedMapSource Clone()
		{
			return new OsmBasedMapSource(base.SourceFormat, base.SourcePrefixes, base.SourceMaxZoomLevel)
			{
				UniqueId = base.UniqueId
			};
		}

		private static string[] GetSourcePrefixes(ref string sourceFormat)
		{
			string[] prefixes = null;
			Regex regex = new Regex("\\[([^\\]]*)\\]");
			System.Text.RegularExpressions.Match match = regex.Match(sourceFormat);
			if (match.Success)
			{
				sourceFormat = regex.Replace(sourceFormat, "{prefix}", 1);
				regex = new Regex("[\\s|,;-]+");
				prefixes = regex.Split(match.Groups[1].Value);
			}
			// Every '$' is removed, and {z} is renamed to {zoom}, whether or not a prefix list was
			// found.
			regex = new Regex("\\$");
			sourceFormat = regex.Replace(sourceFormat, string.Empty);
			sourceFormat = sourceFormat.Replace("{z}", "{zoom}");
			return prefixes;
		}
	}
}
