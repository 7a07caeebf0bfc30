/*
 * Parses a text geospatial value with regular expressions. The text is lowercased, a
 * geometrycollection wrapper is stripped, and the rest is matched as a comma-separated list of
 * features, each handled by name. Coordinates are read from capture positions: each
 * comma-separated tuple gives one location from its first two numbers, and any further numbers are
 * skipped. Text the expressions don't match produces no shapes and no error.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Telerik.Windows.Controls.Map
{
    internal class BackgroundWktParser : BackgroundGeospatialParserBase
    {
        /// <summary>
        /// Matches one feature. It captures the name, an optional z, m or zm tag (not used later),
        /// and everything inside the outermost parentheses, or the word "empty". Only digits, minus
        /// signs, dots, "e", whitespace, commas and parentheses are allowed there.
        /// </summary>
        private const string FeatureTemplate = @"\s*(?<feature>(multi|)(point|linestring|polygon|triangle))\s*((?<zm>z|m|zm)\s*|)\((?<content>([\-\d\.e\s\,\)\(]+|empty))\)\s*";
        /// <summary>
        /// Despite its group name, each "linestring" capture here is one comma-separated tuple, and
        /// each number in it is a "coordinate" capture.
        /// </summary>
        private const string LineStringTemplate = @"((?<linestring>(\s*(?<coordinate>[\-\d\.e]+)(\s+|))+)(,|))+";
        private const string PointTemplate = @"(\s*(?<coordinate>[\-\d\.e]+)(\s+|))+";
        /// <summary>
        /// Each "polygon" capture is one parenthesized list of tuples, and its tuples and numbers
        /// fill the same "linestring" and "coordinate" groups, in text order.
        /// </summary>
        private const string PolygonTemplate = @"(\s*(?<polygon>\(((?<linestring>(\s*(?<coordinate>[\-\d\.e]+)(\s+|))+)(,|))+\)\s*)(,|))+";
        private static Regex geometryCollectionRegex = new Regex(@"^\s*geometrycollection\s*\((?<content>.+)\)\s*$");
        private static Regex geospatialRegex = new Regex(@"^(?<geospatial>" + FeatureTemplate + @"(,|))+$");
        private static Regex lineStringRegex = new Regex(@"^" + LineStringTemplate + @"$");
        /// <summary>
        /// Splits multipolygon content at every "))" with optional commas after it. Each piece is
        /// one polygon missing its closing parenthesis and keeping its opening "((".
        /// </summary>
        private static Regex multiPolygonSplitterRegex = new Regex(@"\s*\)\s*\)\s*,*");
        private static Regex pointRegex = new Regex(@"^" + PointTemplate + @"$");
        /// <summary>
        /// Removes leading whitespace and one opening parenthesis, turning "((" into "(" so a piece
        /// looks like a polygon body again.
        /// </summary>
        private static Regex polygonParenRegex = new Regex(@"^\s*\(");
        private static Regex polygonRegex = new Regex(@"^" + PolygonTemplate + @"$");
        private List<ExtendedDataProvider> parsedItems;

        public BackgroundWktParser(BackgroundSqlGeospatialDataReaderParameters parameters)
            : base(parameters)
        {
        }

        protected override void ParseGeospatialObject(List<ExtendedDataProvider> items, object geospatialObject)
        {
            if (geospatialObject != null)
            {
                this.parsedItems = items;
                var content = geospatialObject as string;
                if (string.IsNullOrEmpty(content))
                {
                    // A value that is not a string, or is an empty string, falls back to its
                    // ToString text.
                    content = geospatialObject.ToString();
                }

                if (!string.IsNullOrEmpty(content))
                {
                    // The patterns are case-sensitive and written in lowercase, so the text is
                    // lowercased first; this also makes an uppercase exponent "E" match.
                    content = content.ToLower(CultureInfo.InvariantCulture);
                    var geometryMatch = geometryCollectionRegex.Match(content);
                    if (geometryMatch.Success)
                    {
                        content = geometryMatch.Groups["content"].Value;
                    }

                    var match = geospatialRegex.Match(content);
                    if (match.Success)
                    {
                        // The feature and content groups get one capture per feature, in the same
                        // order, so a shared index pairs each name with its body.
                        var features = match.Groups["feature"].Captures;
                        var contentBlocks = match.Groups["content"].Captures;

                        for (int index = 0; index < features.Count; index++)
                        {
                            var feature = features[index].Value;
                            var contentBlock = contentBlocks[index].Value;
                            this.AddFeature(feature, contentBlock);
                        }
                    }
                }
            }
        }

        private void AddFeature(string feature, string content)
        {
            // Names the regex allows but the switch lacks, such as "multitriangle", produce no
            // shapes.
            switch (feature)
            {
                case "point":
                    this.CeratePoint(content);
                    break;
                case "multipoint":
                    this.CerateMultiPoint(content);
                    break;
                case "linestring":
                    this.CeratePolyline(content);
                    break;
                case "multilinestring":
                    this.CerateMultiPolyline(content);
                    break;
                case "polygon":
                case "triangle":
                    this.CeratePolygon(content);
                    break;
                case "multipolygon":
                    this.CerateMultiPolygon(content);
                    break;
            }
        }

        /// <summary>
        /// Both strings must parse with invariant-culture rules; otherwise Location.Empty is
        /// returned, and CeratePoint then skips it. The latitude is passed to GetLocation first.
        /// </summary>
        private Location CreateLocation(string latitudeString, string longitudeString)
        {
            double latitude;
            double longitude;

            var point = Location.Empty;

            if (double.TryParse(longitudeString, NumberStyles.Any, CultureInfo.InvariantCulture, out longitude) &&
                double.TryParse(latitudeString, NumberStyles.Any, CultureInfo.InvariantCulture, out latitude))
            {
                point = this.Parameters.GetLocation(latitude, longitude);
            }

            return point;
        }

        private void CerateMultiPoint(string content)
        {
            var points = this.ParseMultiPoint(content);

            if (points.Count > 0)
            {
                foreach (var point in points)
                {
                    var shape = BackgroundReaderHelper.CreatePoint(point);
                    this.parsedItems.Add(shape);
                }
            }
        }

        /// <summary>
        /// Example: "((1 2, 3 4, 5 6)), ((7 8, 9 1, 2 3))" splits into "((1 2, 3 4, 5 6" and " ((7
        /// 8, 9 1, 2 3" plus an empty tail, which is skipped. Each piece becomes "(1 2, 3 4, 5 6)"
        /// and "(7 8, 9 1, 2 3)" before polygon parsing.
        /// </summary>
        private void CerateMultiPolygon(string content)
        {
            var blocks = multiPolygonSplitterRegex.Split(content);
            foreach (var block in blocks)
            {
                if (!string.IsNullOrEmpty(block))
                {
                    var itemContent = polygonParenRegex.Replace(block, string.Empty) + ")";
                    this.CeratePolygon(itemContent);
                }
            }
        }

        /// <summary>
        /// Multilinestring content has the same shape as polygon content, "(1 2, 3 4), (5 6, 7 8)".
        /// Each parenthesized group becomes its own polyline, with no minimum point count.
        /// </summary>
        private void CerateMultiPolyline(string content)
        {
            var polygon = this.ParsePolygon(content);
            if (polygon.Count > 0)
            {
                foreach (var locations in polygon)
                {
                    var shape = BackgroundReaderHelper.CreatePolyline(locations);
                    this.parsedItems.Add(shape);
                }
            }
        }

        private void CeratePoint(string content)
        {
            var point = this.ParsePoint(content);
            if (!point.IsEmpty)
            {
                var shape = BackgroundReaderHelper.CreatePoint(point);
                this.parsedItems.Add(shape);
            }
        }

        private void CeratePolygon(string content)
        {
            var polygon = this.ParsePolygon(content);
            if (polygon.Count > 0)
            {
                var shape = BackgroundReaderHelper.CreatePolygon(polygon);
                this.parsedItems.Add(shape);
            }
        }

        private void CeratePolyline(string content)
        {
            var points = this.ParseLineString(content);
            // A polyline needs at least two points; a single tuple yields nothing.
            if (points.Count > 1)
            {
                var shape = BackgroundReaderHelper.CreatePolyline(points);
                this.parsedItems.Add(shape);
            }
        }

        /// <summary>
        /// Accepts both "(1 2), (3 4)" and "1 2, 3 4". In the parenthesized form only the first
        /// tuple of each group is kept; otherwise every tuple becomes a point.
        /// </summary>
        private LocationCollection ParseMultiPoint(string content)
        {
            var points = new LocationCollection();

            var match = polygonRegex.Match(content);
            if (match.Success)
            {
                var captures = match.Groups["polygon"].Captures;
                var pointCaptureIndex = 0;
                var lineStringCaptureIndex = 0;

                foreach (Capture capture in captures)
                {
                    var blockLastIndex = capture.Index + capture.Length;
                    var result = this.ParseLineString(match, blockLastIndex, ref pointCaptureIndex, ref lineStringCaptureIndex);
                    if (result.Count > 0)
                    {
                        points.Add(result[0]);
                    }
                }
            }
            else
            {
                points = this.ParseLineString(content);
            }

            return points;
        }

        /// <summary>
        /// Parses a plain tuple list against the whole content. The match runs up to
        /// content.Length, so every tuple is used.
        /// </summary>
        private LocationCollection ParseLineString(string content)
        {
            var points = new LocationCollection();

            var match = lineStringRegex.Match(content);
            if (match.Success)
            {
                var pointCaptureIndex = 0;
                var lineStringCaptureIndex = 0;

                points = this.ParseLineString(match, content.Length, ref pointCaptureIndex, ref lineStringCaptureIndex);
            }

            return points;
        }

        /// <summary>
        /// Walks the tuple and number captures from the positions passed by ref, stopping at the
        /// first tuple that starts at or after the end offset. Because both indexes are by ref, the
        /// next call for the following ring continues where this one stopped. Example: "1 2, 3 4"
        /// yields locations (latitude 2, longitude 1) and (latitude 4, longitude 3).
        /// </summary>
        private LocationCollection ParseLineString(Match match, int endLineStringCaptureIndex, ref int pointCaptureIndex, ref int lineStringCaptureIndex)
        {
            LocationCollection points = new LocationCollection();
            var lineStringCaptures = match.Groups["linestring"].Captures;
            var pointCaptures = match.Groups["coordinate"].Captures;

            while (lineStringCaptureIndex < lineStringCaptures.Count)
            {
                var capture = lineStringCaptures[lineStringCaptureIndex];
                // This end offset keeps one ring's call from consuming tuples that belong to the
                // next parenthesized group.
                if (capture.Index >= endLineStringCaptureIndex)
                {
                    break;
                }

                var endCaptureIndex = capture.Index + capture.Length;
                var captureIndex = 0;

                while (pointCaptureIndex < pointCaptures.Count)
                {
                    var pointCapture = pointCaptures[pointCaptureIndex];
                    if (pointCapture.Index >= endCaptureIndex)
                    {
                        break;
                    }

                    // Only the second number of each tuple creates a location, paired with the
                    // number before it. A tuple with one number gives nothing, and third or fourth
                    // numbers are passed over.
                    if (captureIndex == 1)
                    {
                        var point = this.CreateLocation(pointCapture.Value, pointCaptures[pointCaptureIndex - 1].Value);
                        points.Add(point);
                    }

                    captureIndex++;
                    pointCaptureIndex++;
                }

                lineStringCaptureIndex++;
            }

            return points;
        }

        /// <summary>
        /// Uses the first two numbers as longitude, then latitude; extra numbers are ignored, and
        /// fewer than two give Location.Empty.
        /// </summary>
        private Location ParsePoint(string content)
        {
            var location = Location.Empty;

            var match = pointRegex.Match(content);
            if (match.Success)
            {
                var captures = match.Groups["coordinate"].Captures;
                if (captures.Count > 1)
                {
                    location = this.CreateLocation(captures[1].Value, captures[0].Value);
                }
            }

            return location;
        }

        /// <summary>
        /// Returns one location list per parenthesized group, with every group added even if it
        /// yields no locations. Example: "(0 0, 4 0, 4 4, 0 0), (1 1, 2 1, 1 1)" gives two rings,
        /// of four and three locations.
        /// </summary>
        private Collection<LocationCollection> ParsePolygon(string content)
        {
            var result = new Collection<LocationCollection>();

            var match = polygonRegex.Match(content);
            if (match.Success)
            {
                var captures = match.Groups["polygon"].Captures;
                int pointCaptureIndex = 0;
                int lineStringCaptureIndex = 0;

                foreach (Capture capture in captures)
                {
                    var endCaptureIndex = capture.Index + capture.Length;
                    var polygon = this.ParseLineString(match, endCaptureIndex, ref pointCaptureIndex, ref lineStringCaptureIndex);
                    result.Add(polygon);
                }
            }

            return result;
        }
    }
}
