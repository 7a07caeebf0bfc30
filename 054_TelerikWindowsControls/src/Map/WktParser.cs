/*
 * Parses a well-known text (WKT) geometry string into map shapes. Parse lowercases the input,
 * unwraps a surrounding geometrycollection and matches the rest as a list of features. The name
 * and parenthesised body of each feature are captured in parallel, and each pair goes to
 * AddFeature, which picks a builder by name. The builders match the body against the point, line
 * string or polygon patterns and walk the regex captures, using character positions to group
 * numbers into vertices and vertices into rings. The first two numbers of each vertex become a
 * Location, and a shape is added only when enough valid points were found.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    internal class WktParser : GeospatialParserBase
    {
        private Exception error;

        /// <summary>
        /// Each feature is a name, an optional z, m or zm tag and a parenthesised body, with
        /// optional commas between features; the whole string must match or nothing is parsed. The
        /// templates are constants, so they are already available when these static fields are
        /// built.
        /// </summary>
        private static Regex geospatialRegex = new Regex("^(?<geospatial>" + FeatureTemplate + "(,|))+$");
        private static Regex geometryCollectionRegex = new Regex(@"^\s*geometrycollection\s*\((?<content>.+)\)\s*$");
        private static Regex pointRegex = new Regex("^" + PointTemplate + "$");
        private static Regex lineStringRegex = new Regex("^" + LineStringTemplate + "$");
        private static Regex polygonRegex = new Regex("^" + PolygonTemplate + "$");
        /// <summary>
        /// Splits multipolygon content at each closing double parenthesis and any commas after it;
        /// see CerateMultiPolygon.
        /// </summary>
        private static Regex multiPolygonSplitterRegex = new Regex(@"\s*\)\s*\)\s*,*");
        private static Regex polygonParenRegex = new Regex(@"^\s*\(");

        /// <summary>
        /// The body character class admits no letter except e, so a body cannot run on into the
        /// next feature's name.
        /// </summary>
        private const string FeatureTemplate = @"\s*(?<feature>(multi|)(point|linestring|polygon|triangle))\s*((?<zm>z|m|zm)\s*|)\((?<content>([\-\d\.e\s\,\)\(]+|empty))\)\s*";
        private const string PointTemplate = @"(\s*(?<coordinate>[\-\d\.e]+)(\s+|))+";
        /// <summary>
        /// Despite its name, each linestring capture is one vertex: the whitespace-separated
        /// numbers up to the next comma.
        /// </summary>
        private const string LineStringTemplate = "((?<linestring>(\\s*(?<coordinate>[\\-\\d\\.e]+)(\\s+|))+)(,|))+"; // position matters when using captures
        /// <summary>
        /// Each polygon capture is one parenthesised ring with its vertices, so ring, vertex and
        /// coordinate captures nest by position.
        /// </summary>
        private const string PolygonTemplate = @"(\s*(?<polygon>\(((?<linestring>(\s*(?<coordinate>[\-\d\.e]+)(\s+|))+)(,|))+\)\s*)(,|))+"; // position matters when using captures

        public WktParser(ICoordinateConverter converter, DataTemplate pointDataTemplate) : base(converter, pointDataTemplate)
        {
        }

        internal override Exception Parse(Collection<FrameworkElement> collection, object wktStringObject)
        {            
            if (wktStringObject != null) {
                // there is no need for this duplicating of strings in most of the cases, because this object is string alreay,
                // but the method is not generic in order to support other types of input
                string wktString = wktStringObject as string;
                // An empty string or a non-string input falls back to ToString(); if that text is
                // still empty, nothing is added.
                if (string.IsNullOrEmpty(wktString))
                {
                    wktString = wktStringObject.ToString();
                }

                if (!string.IsNullOrEmpty(wktString)) {
                    // The patterns only match lowercase names and the lowercase e of exponents, so
                    // case is folded first; for example, POINT (1E3 2) becomes point (1e3 2).
                    wktString = wktString.ToLower(CultureInfo.InvariantCulture);
                    
                    Match match = geometryCollectionRegex.Match(wktString);
                    if (match.Success) {
                        // Only the body of the collection is kept; its members are then matched as
                        // an ordinary feature list.
                        wktString = match.Groups["content"].Value;
                    }

                    match = geospatialRegex.Match(wktString);
                    if (match.Success) {
                        CaptureCollection featureCaptures = match.Groups["feature"].Captures;
                        CaptureCollection contentCaptures = match.Groups["content"].Captures;
                        // Feature and content captures come from the same repetition, so index i
                        // of both belongs to the same feature.
                        for (int i = 0; i < featureCaptures.Count; i++) {
                            string feature = featureCaptures[i].Value;
                            string content = contentCaptures[i].Value;
                            this.AddFeature(collection, feature, content);
                        }
                    }
                }
            }

            return this.error;
        }

        private void AddFeature(Collection<FrameworkElement> collection, string feature, string content)
        {
            // Unrecognised names are ignored, and triangle content is read as a polygon.
            switch (feature) {
                case "point":
                    this.CeratePoint(content, collection);
                    break;
                case "multipoint":
                    this.CerateMultiPoint(content, collection);
                    break;
                case "linestring":
                    this.CeratePolyline(content, collection);
                    break;
                case "multilinestring":
                    this.CerateMultiPolyline(content, collection);
                    break;
                case "polygon":
                case "triangle":
                    this.CeratePolygon(content, collection);
                    break;
                case "multipolygon":
                    this.CerateMultiPolygon(content, collection);
                    break;
            }
        }

        private void CerateMultiPolygon(string content, Collection<FrameworkElement> collection)
        {            
            // For example, "((1 2, 3 4, 1 2)), ((5 6, 7 8, 5 6))" splits into "((1 2, 3 4, 1 2", "
            // ((5 6, 7 8, 5 6" and a trailing empty piece, which is skipped.
            var polygons = WktParser.multiPolygonSplitterRegex.Split(content);
            foreach (var item in polygons) {
                if (!string.IsNullOrEmpty(item)) {
                    // Removing the leading whitespace and first opening parenthesis, then closing
                    // the last ring, turns "((1 2, 3 4, 1 2" into "(1 2, 3 4, 1 2)", the form
                    // CeratePolygon expects; a piece such as "((a),(b" likewise becomes "(a),(b)"
                    // with two rings.
                    var finalItem = WktParser.polygonParenRegex.Replace(item, string.Empty) + ")";
                    this.CeratePolygon(finalItem, collection);
                }
            }           
        }

        private void CerateMultiPolyline(string content, Collection<FrameworkElement> collection)
        {
            // Multi line string content has the same shape as polygon content, one parenthesised
            // group per line, so ParsePolygon groups it and each group becomes its own polyline.
            var lineStrings = this.ParsePolygon(content);
            if (lineStrings.Count > 0) {
                foreach (var item in lineStrings) {
                    FrameworkElement shape = GeospatialParserBase.CreatePolyline(item);
                    collection.Add(shape);
                }
            }
        }

        private void CerateMultiPoint(string content, Collection<FrameworkElement> collection)
        {
            LocationCollection points = this.ParseMultiPoint(content);
            if (points.Count > 0) {
                foreach (var item in points) {
                    FrameworkElement shape = this.CreatePoint(item);
                    collection.Add(shape);
                }
            }
        }

        private LocationCollection ParseMultiPoint(string content)
        {
            LocationCollection points = new LocationCollection();
            // Each point must sit in its own parentheses, as in (10 40), (40 30); only the first
            // vertex of each group is kept, and a group with no complete vertex adds nothing.
            Match match = WktParser.polygonRegex.Match(content);
            if (match.Success) {
                CaptureCollection polygonCaptures = match.Groups["polygon"].Captures;
                int pointCaptureIndex = 0;
                int lineStringCaptureIndex = 0;

                foreach (Capture item in polygonCaptures) {
                    // The end of the current ring's text bounds which vertex captures belong to
                    // it.
                    int endLineStringCaptureIndex = item.Index + item.Length;
                    // The two indexes are passed by reference, so each call resumes at the first
                    // capture that the previous ring did not use.
                    LocationCollection lineStringPoints = this.ParseLineString(match, endLineStringCaptureIndex, ref pointCaptureIndex, ref lineStringCaptureIndex);
                    if (lineStringPoints.Count > 0) {
                        points.Add(lineStringPoints[0]);
                    }
                }
            }
            return points;
        }

        private void CeratePolygon(string content, Collection<FrameworkElement> collection)
        {
            var polygons = this.ParsePolygon(content);
            if (polygons.Count > 0) {
                FrameworkElement shape = GeospatialParserBase.CreatePolygon(polygons);
                collection.Add(shape);
            }
        }

        private Collection<LocationCollection> ParsePolygon(string content)
        {
            Collection<LocationCollection> locationCollections = new Collection<LocationCollection>();
            Match match = WktParser.polygonRegex.Match(content);
            if (match.Success) {
                CaptureCollection polygonCaptures = match.Groups["polygon"].Captures;
                int pointCaptureIndex = 0;
                int lineStringCaptureIndex = 0;

                foreach (Capture item in polygonCaptures) {
                    int endLineStringCaptureIndex = item.Index + item.Length;
                    LocationCollection points = this.ParseLineString(match, endLineStringCaptureIndex, ref pointCaptureIndex, ref lineStringCaptureIndex);
                    // Every ring is added, even one that yielded no points.
                    locationCollections.Add(points);
                }
            }
            return locationCollections;
        }

        private void CeratePolyline(string content, Collection<FrameworkElement> collection)
        {
            LocationCollection points = this.ParseLineString(content);
            // A line string needs at least two points to add a shape.
            if (points.Count > 1) {
                FrameworkElement shape = GeospatialParserBase.CreatePolyline(points);
                collection.Add(shape);
            }
        }

        private LocationCollection ParseLineString(string content)
        {
            LocationCollection points = new LocationCollection();
            Match match = WktParser.lineStringRegex.Match(content);
            if (match.Success) {
                int pointCaptureIndex = 0;
                int lineStringCaptureIndex = 0;
                // The whole content is one line, so its length serves as the end bound.
                points = this.ParseLineString(match, content.Length, ref pointCaptureIndex, ref lineStringCaptureIndex);
            }
            return points;
        }

        private LocationCollection ParseLineString(Match match, int endLineStringCaptureIndex, ref int pointCaptureIndex, ref int lineStringCaptureIndex)
        {
            LocationCollection points = new LocationCollection();
            CaptureCollection lineStringCaptures = match.Groups["linestring"].Captures;
            CaptureCollection coordinateCaptures = match.Groups["coordinate"].Captures;
            // Stops at the first vertex that starts at or after the end bound and leaves the index
            // there for the next ring.
            while (lineStringCaptureIndex < lineStringCaptures.Count) {
                Capture lineStringCapture = lineStringCaptures[lineStringCaptureIndex];
                if (lineStringCapture.Index >= endLineStringCaptureIndex) {
                    break;
                }
                int endPointCaptureIndex = lineStringCapture.Index + lineStringCapture.Length;
                int counter = 0;

                // Walks the coordinates inside the current vertex's text. The second number forms
                // a Location together with the first, a third or fourth (Z or M) is passed over,
                // and a vertex with a single number adds nothing.
                while (pointCaptureIndex < coordinateCaptures.Count) {
                    Capture coordinateCapture = coordinateCaptures[pointCaptureIndex];
                    if (coordinateCapture.Index >= endPointCaptureIndex) {
                        break;
                    }

                    if (counter == 1) {
                        // The second number is passed as latitudeString and the first as
                        // longitudeString; for the vertex 30 10, 10 goes to latitudeString and 30
                        // to longitudeString.
                        Location location = this.CreateLocation(coordinateCapture.Value, coordinateCaptures[pointCaptureIndex - 1].Value);
                        points.Add(location);
                    }
                    counter++;

                    pointCaptureIndex++;
                }

                lineStringCaptureIndex++;
            }

            return points;
        }

        private void CeratePoint(string content, Collection<FrameworkElement> collection)
        {
            Location location = this.ParsePoint(content);
            // Point content with fewer than two numbers, or the word empty, yields Location.Empty
            // and adds no shape.
            if (!location.IsEmpty) {
                FrameworkElement shape = this.CreatePoint(location);
                collection.Add(shape);
            }
        }

        private Location ParsePoint(string content)
        {
            Location location = Location.Empty;
            Match match = WktParser.pointRegex.Match(content);
            if (match.Success) {
                CaptureCollection coordinateCaptures = match.Groups["coordinate"].Captures;
                if (coordinateCaptures.Count > 1) {
                    // Same argument order as ParseLineString: the second number comes first.
                    location = this.CreateLocation(coordinateCaptures[1].Value, coordinateCaptures[0].Value);
                }
            }
            return location;
        }

        private Location CreateLocation(string latitudeString, string longitudeString)
        {
            Location location = Location.Empty;
            double latitude;
            double longitude;
            // Both strings must parse as invariant-culture numbers; otherwise Location.Empty is
            // returned.
            if (double.TryParse(longitudeString, NumberStyles.Any, CultureInfo.InvariantCulture, out longitude)
                && double.TryParse(latitudeString, NumberStyles.Any, CultureInfo.InvariantCulture, out latitude)) {
                    location = this.CreateLocation(latitude, longitude);
            }
            return location;
        }
    }
}
