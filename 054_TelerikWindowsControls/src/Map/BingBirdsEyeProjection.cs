/*
 * Maps between geographic locations and a tiled bird's-eye image scene. It reads two 3x3
 * coefficient sets from a scene response string and applies them as projective transforms, then
 * places the scene's tiles inside the Mercator logical space of the map. Construction reads the
 * tile counts and the reference zoom from metadata, parses the coefficients, and anchors the
 * scene's start tile at the map tile under the eye center. GeographicToLogical and
 * LogicalToGeographic go through the bird's-eye pixel helpers. GetUri turns a map tile request
 * into a scene tile id, or null when the tile lies outside the scene.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    public class BingBirdsEyeProjection : MercatorProjection
    {
        /// <summary>
        /// Coefficients that take a bird's-eye pixel, scaled to zoom 20, to a location: rows 0 and
        /// 1 give the numerators and row 2 the shared denominator.
        /// </summary>
        private double[][] locationMatrix;
        /// <summary>
        /// Inverse coefficients, from longitude and latitude to a bird's-eye pixel at zoom 20, with
        /// the same row layout as locationMatrix.
        /// </summary>
        private double[][] pointMatrix;
        private Location birdseyeCenter;
        /// <summary>
        /// Reference zoom of the scene, taken from the top of the metadata's zoom range; it stays
        /// zero when no metadata was given.
        /// </summary>
        private int zoomLevel;
        private Size tileSize;
        /// <summary>
        /// Scene extent in tile units at the reference zoom, starting at the start tile; GetUri
        /// tests requests against it.
        /// </summary>
        private Rect tileRect;
        private int birdseyeTilesX;
        private int birdseyeTilesY;
        private bool infoEsists;
        private bool usingRest;

        /// <summary>
        /// Offset, in tiles at the reference zoom, of the scene's first tile within the map; set by
        /// InitializeProjection.
        /// </summary>
        private int startTileX = -1;
        private int startTileY = -1;

        /// <summary>
        /// Variant fed by the SOAP imagery metadata; coefficient keys are matched in their given
        /// case.
        /// </summary>
        internal BingBirdsEyeProjection(MapProviderBase provider, string scene, VEWPFImageryService.ImageryMetadataBirdseyeResult info, Location eyeCenter)
        {
            this.infoEsists = info != null;
            if (this.infoEsists)
            {
                this.birdseyeTilesX = info.TilesX;
                this.birdseyeTilesY = info.TilesY;
                this.zoomLevel = info.ZoomRange.To;
            }
            this.InitializeProjection(provider, scene, eyeCenter);
        }

        internal BingBirdsEyeProjection(MapProviderBase provider, string scene, BirdseyeMetadata info, Location eyeCenter)
        {
            // REST responses carry the coefficient keys in lower case, so GetValue lowercases its
            // key when this is set.
            this.usingRest = true;
            this.infoEsists = info != null;
            if (this.infoEsists)
            {
                this.birdseyeTilesX = info.TilesX;
                this.birdseyeTilesY = info.TilesY;
                this.zoomLevel = info.ZoomMax;
            }
            this.InitializeProjection(provider, scene, eyeCenter);
        }

        public override Point GeographicToLogical(Location geographicPoint)
        {
            Point birdEyePoint = this.GetBirdsEyePoint(geographicPoint);
            // Shifts the scene pixel by the start tile, then divides by the map's pixel size at
            // the reference zoom. For 256-pixel tiles, zoom 2, startTileX 2 and pixel X 128: (128
            // + 512) / 256 / 4 = 0.625.
            double x = birdEyePoint.X + this.startTileX * this.tileSize.Width;
            double resultX = x / this.tileSize.Width / Math.Pow(2, this.zoomLevel);

            double y = birdEyePoint.Y + this.startTileY * this.tileSize.Height;
            double resultY = y / this.tileSize.Height / Math.Pow(2, this.zoomLevel);

            birdEyePoint = new Point(resultX, resultY);
            return birdEyePoint;
        }

        public override Location LogicalToGeographic(Point logicalPoint)
        {
            // Reverses GeographicToLogical: scales the logical fraction to pixels at the reference
            // zoom, then removes the start tile offset before the scene matrix is applied.
            double x = logicalPoint.X * this.tileSize.Width * Math.Pow(2, this.zoomLevel);
            double y = logicalPoint.Y * this.tileSize.Height * Math.Pow(2, this.zoomLevel);
            Point point = new Point(x - this.startTileX * this.tileSize.Width, y - this.startTileY * this.tileSize.Height);
            return this.GetBirdsEyeLocation(point);
        }

        /// <summary>
        /// Reads the whole stream as UTF-8 in 4096-byte chunks and returns it only if a QA
        /// coefficient can be parsed from it; otherwise it returns an empty string, which marks a
        /// response without usable coefficients.
        /// </summary>
        internal static string GetResponseString(Stream stream, bool usingRest)
        {
            StringBuilder resultStr = new StringBuilder();

            byte[] buf = new byte[4096];
            int read = stream.Read(buf, 0, buf.Length);
            while (read > 0)
            {
                if (read != 0)
                {
                    var str = Encoding.UTF8.GetString(buf, 0, read);
                    resultStr.Append(str);
                }
                read = stream.Read(buf, 0, buf.Length);
            }

            var requestString = resultStr.ToString();
            try
            {
                GetValue(requestString, "QA", usingRest);
            }
            catch (Exception)
            {
                return string.Empty;
            }
            return requestString;
        }

        internal Uri GetUri(string url, int zoom, int tilePositionX, int tilePositionY)
        {
            // Scale factor between the requested zoom and the reference zoom. It grows by powers
            // of two: one zoom below the reference gives 2, two below gives 4.
            int difference = (int)Math.Pow(2, this.zoomLevel - zoom);
            tilePositionX *= difference;
            tilePositionY *= difference;
            // Requests outside the scene, and every request when no metadata exists, yield null.
            // Rect.Contains includes the edges.
            if (this.infoEsists && this.tileRect.Contains(new Point(tilePositionX, tilePositionY)))
            {
                int dx = tilePositionX - this.startTileX;
                int dy = tilePositionY - this.startTileY;

                // Brings the offset back to tiles at the requested zoom; flooring keeps negative
                // offsets in the correct tile.
                dx = (int)Math.Floor(dx / (double)difference);
                dy = (int)Math.Floor(dy / (double)difference);

                // Row-major tile index with rows tilesX / 2^(20 - zoom) wide. With zoomLevel 20,
                // zoom 19, tile (10, 6), start (16, 8) and 8 tiles across: positions become (20,
                // 12), offsets (4, 4) and then (2, 2), and the id is 2 * 8 / 2 + 2 = 10.
                int tileID = (int)(dy * birdseyeTilesX / Math.Pow(2, 20 - zoom)) + dx;

                url = url.Replace("{zoom}", zoom.ToString(CultureInfo.InvariantCulture));
                url = url.Replace("{tileId}", tileID.ToString(CultureInfo.InvariantCulture));

                return new Uri(url);
            }
            return null;
        }

        /// <summary>
        /// Takes half the scene's tile counts, converted from zoom 20 to the reference zoom and
        /// multiplied by the tile size, as the center pixel, then runs that pixel through the
        /// location matrix.
        /// </summary>
        internal Location GetSceneCenterLocation()
        {
            double tileSizeDifference = Math.Pow(2, 20 - zoomLevel) * 2;
            Point point = new Point(birdseyeTilesX / tileSizeDifference * tileSize.Width, birdseyeTilesY / tileSizeDifference * tileSize.Height);
            Location location = this.GetBirdsEyeLocation(point);
            return location;
        }

        /// <summary>
        /// Finds "key":number in the raw text and parses the number with the invariant culture; a
        /// sign, decimals and an exponent are allowed. When the key is absent, the captured group
        /// is empty and double.Parse throws, which GetResponseString depends on.
        /// </summary>
        private static double GetValue(string data, string key, bool usingRest)
        {
            Regex regex = new Regex("\"" + (usingRest ? key.ToLower(CultureInfo.InvariantCulture) : key) + "\":(-?\\d+\\.?\\d*(E[-+]+\\d+)?)");
            var m = regex.Match(data);
            return double.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
        }


        //from x, y to lat, lon
        private Location GetBirdsEyeLocation(Point point)
        {
            // Scene pixels are scaled to zoom 20 before the matrix is applied; at reference zoom
            // 18 the factor is 0.25, so pixel 100 becomes 400.
            double pow = Math.Pow(2, this.zoomLevel - 20);
            double ya = point.X / pow;
            double xa = point.Y / pow;

            // Projective transform: each output is a matrix row dotted with (x, y, 1), divided by
            // row 2 dotted with the same vector.
            double longitude = (ya * this.locationMatrix[1][0] + xa * this.locationMatrix[1][1] + this.locationMatrix[1][2]) / (ya * this.locationMatrix[2][0] + xa * this.locationMatrix[2][1] + this.locationMatrix[2][2]);
            double latitude = (ya * this.locationMatrix[0][0] + xa * this.locationMatrix[0][1] + this.locationMatrix[0][2]) / (ya * this.locationMatrix[2][0] + xa * this.locationMatrix[2][1] + this.locationMatrix[2][2]);

            Location location = new Location(longitude, latitude);

            return location;
        }

        // from lat, lon to x, y
        private Point GetBirdsEyePoint(Location location)
        {
            double lat = location.Latitude;
            double lon = location.Longitude;
            // Same projective form using pointMatrix, then scaled from zoom 20 down to the
            // reference zoom.
            double deltaX = (lon * this.pointMatrix[0][0] + lat * this.pointMatrix[0][1] + this.pointMatrix[0][2]) / (lon * this.pointMatrix[2][0] + lat * this.pointMatrix[2][1] + this.pointMatrix[2][2]) * Math.Pow(2, this.zoomLevel - 20);
            double deltaY = (lon * this.pointMatrix[1][0] + lat * this.pointMatrix[1][1] + this.pointMatrix[1][2]) / (lon * this.pointMatrix[2][0] + lat * this.pointMatrix[2][1] + this.pointMatrix[2][2]) * Math.Pow(2, this.zoomLevel - 20);
            Point point = new Point(deltaX, deltaY);

            return point;
        }

        /// <summary>
        /// Fills both 3x3 matrices from the nine Q keys and nine X keys of the response; any
        /// missing key makes GetValue throw.
        /// </summary>
        private void GetBirdsEyeSceneMatrixes(string responseString)
        {
            this.locationMatrix = new double[3][];
            this.locationMatrix[0] = new double[3];
            this.locationMatrix[1] = new double[3];
            this.locationMatrix[2] = new double[3];

            locationMatrix[0][0] = GetValue(responseString, "QA", this.usingRest);
            locationMatrix[0][1] = GetValue(responseString, "QB", this.usingRest);
            locationMatrix[0][2] = GetValue(responseString, "QC", this.usingRest);
            locationMatrix[1][0] = GetValue(responseString, "QD", this.usingRest);
            locationMatrix[1][1] = GetValue(responseString, "QE", this.usingRest);
            locationMatrix[1][2] = GetValue(responseString, "QF", this.usingRest);
            locationMatrix[2][0] = GetValue(responseString, "QG", this.usingRest);
            locationMatrix[2][1] = GetValue(responseString, "QH", this.usingRest);
            locationMatrix[2][2] = GetValue(responseString, "QI", this.usingRest);

            this.pointMatrix = new double[3][];
            this.pointMatrix[0] = new double[3];
            this.pointMatrix[1] = new double[3];
            this.pointMatrix[2] = new double[3];

            pointMatrix[0][0] = GetValue(responseString, "XA", this.usingRest);
            pointMatrix[0][1] = GetValue(responseString, "XB", this.usingRest);
            pointMatrix[0][2] = GetValue(responseString, "XC", this.usingRest);
            pointMatrix[1][0] = GetValue(responseString, "XD", this.usingRest);
            pointMatrix[1][1] = GetValue(responseString, "XE", this.usingRest);
            pointMatrix[1][2] = GetValue(responseString, "XF", this.usingRest);
            pointMatrix[2][0] = GetValue(responseString, "XG", this.usingRest);
            pointMatrix[2][1] = GetValue(responseString, "XH", this.usingRest);
            pointMatrix[2][2] = GetValue(responseString, "XI", this.usingRest);
        }

        private void InitializeProjection(MapProviderBase provider, string scene, Location eyeCenter)
        {
            // Logical map position of the eye center, a fraction of the whole map; it is scaled to
            // tiles further down.
            Point centerPointAtLogicalLe0 = provider.TilePresenter.MapControl.SpatialReference.GeographicToLogical(eyeCenter);
            this.birdseyeCenter = eyeCenter;
            this.tileSize = provider.TileSize;
            // The matrices must be loaded before GetBirdsEyePoint runs on the center.
            this.GetBirdsEyeSceneMatrixes(scene);
            Point centerBirdsEyePoint = this.GetBirdsEyePoint(this.birdseyeCenter);
            int centerTileX = (int)Math.Floor(centerBirdsEyePoint.X / this.tileSize.Width);
            int centerTileY = (int)Math.Floor(centerBirdsEyePoint.Y / this.tileSize.Height);
            Size mapSize = provider.CalculateMapSizeAtTileLevel(this.zoomLevel);
            // Converts the logical fraction to a tile coordinate at the reference zoom: the map
            // size in pixels times the fraction, divided by the tile size.
            centerPointAtLogicalLe0 = new Point(mapSize.Width * centerPointAtLogicalLe0.X / this.tileSize.Width, mapSize.Height * centerPointAtLogicalLe0.Y / this.tileSize.Height);
            int startTileXLev0 = (int)Math.Floor(centerPointAtLogicalLe0.X);
            int startTileYLeve0 = (int)Math.Floor(centerPointAtLogicalLe0.Y);
            // The shift pair rounds down to an even number, toward negative infinity: 5 becomes 4
            // and -3 becomes -4.
            this.startTileX = (startTileXLev0 - centerTileX) >> 1 << 1; // should be even
            this.startTileY = (startTileYLeve0 - centerTileY) >> 1 << 1; // should be even

            double imageMapSize = Math.Pow(2, 20 - this.zoomLevel);
            // Scene size in tiles at the reference zoom is the zoom-20 tile count divided by 2^(20
            // - zoomLevel), with one subtracted from each dimension.
            this.tileRect = new Rect(this.startTileX, this.startTileY, this.birdseyeTilesX / imageMapSize - 1, this.birdseyeTilesY / imageMapSize - 1);
        }
    }
}
