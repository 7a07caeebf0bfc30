/*
 * Builds a WMS GetMap request URI for each tile. The URI is the base URI plus a query holding the
 * version, the CRS or SRS projection, PNG format, a longitude/latitude bounding box, the tile size
 * and the layers. The box is computed from the tile's x, y and zoom with the inverse Mercator
 * formula, so the tiles line up with a Web Mercator grid. Initialize reports completion at once
 * because nothing needs to be fetched first. The query parameters are plain properties and are
 * read on every GetTile call, so a change affects the next tile requested.
 */
using System;
using System.Globalization;
using System.Linq;

namespace Telerik.Windows.Controls.Map
{
	public class WmsTileSource : TiledMapSource
	{
		private const string TileUrlFormat = "?Service=WMS&Request=GetMap&VERSION={0}&{1}&FORMAT={2}&BBox={3}&Width={4}&Height={5}&Layers={6}";
		private string baseUri;
		private string layers = "Countries,Borders,Coastlines";
		private string version = "1.3.0";
		private string projection = "EPSG:4326";

		public string BaseUri
		{
			get
			{
				return this.baseUri;
			}
			set
			{
				this.baseUri = value;
			}
		}

		public string Layers
		{
			get
			{
				return this.layers;
			}
			set
			{
				this.layers = value;
			}
		}

		public string Projection
		{
			get
			{
				return this.projection;
			}
			set
			{
				this.projection = value;
			}
		}

		public string Version
		{
			get
			{
				return this.version;
			}
			set
			{
				this.version = value;
			}
		}

		public WmsTileSource(string baseUri, int tileWidth, int tileHeight)
			: base(1, 20, tileWidth, tileHeight)
		{
			this.baseUri = baseUri;
		}

		public override void Initialize()
		{
			base.RaiseInitializeCompleted();
		}

		/// <summary>
		/// Returns null while BaseUri is null or empty. Only the exact string "1.3.0" gets the CRS=
		/// key; every other version gets SRS=. The tile level is mapped to a zoom through the base
		/// class before the box is computed.
		/// </summary>
		protected override Uri GetTile(int tileLevel, int tilePositionX, int tilePositionY)
		{
			if (!string.IsNullOrEmpty(this.BaseUri))
			{
				int tileZoomLevel = ConvertTileToZoomLevel(tileLevel);
				string uriString = this.BaseUri + string.Format(CultureInfo.InvariantCulture, "?Service=WMS&Request=GetMap&VERSION={0}&{1}&FORMAT={2}&BBox={3}&Width={4}&Height={5}&Layers={6}", new object[]
				{
					this.Version, 
					((this.Version == "1.3.0") ? "CRS=" : "SRS=") + this.Projection, 
					"PNG", 
					this.XYZoomToBBox(tilePositionX, tilePositionY, tileZoomLevel), 
					base.TileWidth, 
					base.TileHeight, 
					this.Layers
				});
				return new Uri(uriString);
			}
			return null;
		}

		/// <summary>
		/// Produces "west,south,east,north" in degrees, formatted with the invariant culture so the
		/// decimal separator is a dot. The ratio y * TileHeight / TileWidth is computed in integer
		/// arithmetic; with square tiles it is just y. Example with 256x256 tiles at zoom 1 and x =
		/// y = 0: mapWidth = 512, west = -180 and east = 0. North uses exp(2π) ≈ 535.49 and
		/// asin(534.49/536.49) ≈ 85.05°. South uses exp(0) = 1, which gives 0°.
		/// </summary>
		private string XYZoomToBBox(int x, int y, int zoom)
		{
			double mapWidth = base.TileWidth * Math.Pow(2.0, zoom);
			double west = x * (double)base.TileWidth * 360.0 / mapWidth - 180.0;
			double mercatorFactor = Math.Exp((0.5 - y * base.TileHeight / base.TileWidth / Math.Pow(2.0, zoom)) * 4.0 * Math.PI);
			double north = (Math.Asin((mercatorFactor - 1.0) / (mercatorFactor + 1.0)) * 180.0 / Math.PI);
			double east = (x + 1) * (double)base.TileWidth * 360.0 / mapWidth - 180.0;
			mercatorFactor = Math.Exp((0.5 - (y + 1) * base.TileHeight / base.TileWidth / Math.Pow(2.0, zoom)) * 4.0 * Math.PI);
			double south = (Math.Asin((mercatorFactor - 1.0) / (mercatorFactor + 1.0)) * 180.0 / Math.PI);
			string[] value = new string[]
			{
				west.ToString(CultureInfo.InvariantCulture), 
				south.ToString(CultureInfo.InvariantCulture), 
				east.ToString(CultureInfo.InvariantCulture), 
				north.ToString(CultureInfo.InvariantCulture)
			};
			return string.Join(",", value);
		}
	}
}
