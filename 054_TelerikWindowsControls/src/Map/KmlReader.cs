/*
 * Turns KML text or a KML stream into a flat list of map elements: pins for points, polylines for
 * line strings, and polygons or path shapes for polygons and multi-geometries. Each public Read
 * overload loads the XML and hands the root element to the private Read. That method first
 * collects every id'd Style and StyleMap into the static styles dictionary. It then gathers all
 * Schema and Placemark elements and builds shapes placemark by placemark, adding the placemark's
 * extended data to them. Style lookups during building go through the static styles and
 * preparedStyles dictionaries, which are filled at the start of each Read and cleared when it
 * finishes, so they only hold data while a read is in progress.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;
using System.Xml;
using System.Xml.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a class that creates map items by reading a KML content.
    /// </summary>
    public static class KmlReader
    {
        /// <summary>
        /// Maps a style id to its Style element for the document being read; a StyleMap id is
        /// redirected to the Style its "normal" pair points at, when that style exists.
        /// </summary>
        private static Dictionary<string, XElement> styles;
        /// <summary>
        /// Caches parsed KmlStyle objects so each style element is parsed at most once per Read.
        /// The key is the style id for styleUrl references, or the hash code text of an inline
        /// Style element.
        /// </summary>
        private static Dictionary<string, KmlStyle> preparedStyles;

        /// <summary>
        /// Loads the data from the specified stream.
        /// </summary>
        /// <param name="stream">The stream to read the data from.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(Stream stream)
        {
            // Delegates with no extended property set and no point template; every overload ends
            // in the three-argument version for its input type.
            return Read(stream, null, null);
        }

        /// <summary>
        /// Loads the data from the specified stream.
        /// </summary>
        /// <param name="stream">The stream to read the data from.</param>
        /// <param name="extendedPropertySet">A definition of the properties inside ExtendedData element.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(Stream stream, ExtendedPropertySet extendedPropertySet)
        {
            return Read(stream, extendedPropertySet, null);
        }

        /// <summary>
        /// Loads the data from the specified stream.
        /// </summary>
        /// <param name="stream">The stream to read the data from.</param>
        /// <param name="pointTemplate">The DataTemplate used to represent a placemark with point geometry.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(Stream stream, DataTemplate pointTemplate)
        {
            return Read(stream, null, pointTemplate);
        }

        /// <summary>
        /// Loads the data from the specified stream.
        /// </summary>
        /// <param name="stream">The stream to read the data from.</param>
        /// <param name="extendedPropertySet">A definition of the properties inside ExtendedData element.</param>
        /// <param name="pointTemplate">The DataTemplate used to represent a placemark with point geometry.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(Stream stream, ExtendedPropertySet extendedPropertySet, DataTemplate pointTemplate)
        {
            // Whitespace-only text nodes are skipped while loading, so siblings in the tree are
            // elements. GetInnerPolygons casts sibling nodes straight to XElement and depends on
            // this.
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = true;
            XDocument document = XDocument.Load(XmlReader.Create(stream, settings));            
            // The document's first node is cast to the root element, so the content must start
            // with that element rather than a comment or processing instruction.
            return Read((XElement)document.FirstNode, extendedPropertySet, pointTemplate);
        }

        /// <summary>
        /// Loads the data from the specified content.
        /// </summary>
        /// <param name="value">The content to read the data from.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(string value)
        {
            return Read(value, null, null);
        }

        /// <summary>
        /// Loads the data from the specified content.
        /// </summary>
        /// <param name="value">The content to read the data from.</param>
        /// <param name="extendedPropertySet">A definition of the properties inside ExtendedData element.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(string value, ExtendedPropertySet extendedPropertySet)
        {
            return Read(value, extendedPropertySet, null);
        }

        /// <summary>
        /// Loads the data from the specified content.
        /// </summary>
        /// <param name="value">The content to read the data from.</param>
        /// <param name="pointTemplate">The DataTemplate used to represent a placemark with point geometry.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(string value, DataTemplate pointTemplate)
        {
            return Read(value, null, pointTemplate);
        }

        /// <summary>
        /// Loads the data from the specified content.
        /// </summary>
        /// <param name="value">The content to read the data from.</param>
        /// <param name="extendedPropertySet">A definition of the properties inside ExtendedData element.</param>
        /// <param name="pointTemplate">The DataTemplate used to represent a placemark with point geometry.</param>
        /// <returns>Collection of map items.</returns>
        public static List<FrameworkElement> Read(string value, ExtendedPropertySet extendedPropertySet, DataTemplate pointTemplate)
        {
            // Parsing without load options drops insignificant whitespace, so sibling walks see
            // the same elements as with the stream overload.
            XElement element = XElement.Parse(value);
            return Read(element, extendedPropertySet, pointTemplate);
        }

        /// <summary>
        /// Reads a child's text as an integer: 0 gives false and any other integer gives true. A
        /// missing child or non-numeric text such as "true" returns defaultValue unchanged.
        /// </summary>
        internal static bool GetBoolean(XElement element, string elementName, bool defaultValue)
        {
            XElement child = GetChildByName(element, elementName);
            int result;
            if (child != null && int.TryParse(child.Value, out result))
            {
                defaultValue = result == 0 ? false : true;
            }

            return defaultValue;
        }

        /// <summary>
        /// Searches only direct children, compares local names so any XML namespace is ignored, and
        /// returns the first match or null. The parameter is reused as the match holder; the loop
        /// itself advances through child.
        /// </summary>
        internal static XElement GetChildByName(XElement element, string nodeName)
        {
            for (XNode child = element.FirstNode; child != null; child = child.NextNode)
            {
                element = child as XElement;
                if (element != null && element.Name.LocalName == nodeName)
                {
                    return element;
                }
            }

            return null;
        }

        /// <summary>
        /// Converts a KML hex colour, ordered alpha-blue-green-red, into a WPF Color. Null, empty,
        /// non-hex text or more than eight digits (which overflows uint) all return null.
        /// </summary>
        internal static Color? GetColor(string color)
        {
            Color? result = null;
            if (string.IsNullOrEmpty(color))
            {
                return result;
            }

            int len = color.Length;
            // Left-pads to eight digits with F, so a short value gets full alpha. For example,
            // "0000ff" (length 6) gets two F's and becomes "FF0000ff".
            for (int i = 8; i > len; i--)
            {
                color = "F" + color;
            }

            uint colorValue;
            if (!uint.TryParse(color, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out colorValue))
            {
                return result;
            }

            // Unpacks bytes from high to low as alpha, blue, green, red, while FromArgb takes
            // alpha, red, green, blue. So "FF0000ff" gives A=0xFF, R=0xFF (lowest byte), G=0, B=0,
            // which is opaque red.
            return Color.FromArgb((byte)((colorValue & 0xFF000000) >> 24), (byte)(colorValue & 0x000000FF), (byte)((colorValue & 0x0000FF00) >> 8), (byte)((colorValue & 0x00FF0000) >> 16));
        }

        /// <summary>
        /// Returns null when the named child is missing; otherwise the child's text goes through
        /// the string overload, so empty text also gives null.
        /// </summary>
        internal static Color? GetColor(XElement element, string colorElement)
        {
            Color? result = null;
            string color = string.Empty;
            XElement color1Element = GetChildByName(element, colorElement);
            if (color1Element != null)
            {
                color = color1Element.Value;
            }
            else
            {
                return result;
            }

            return GetColor(color);
        }

        /// <summary>
        /// Parses with the invariant culture, so "1.5" reads the same under any thread culture.
        /// Text that isn't a number throws FormatException instead of falling back to defaultValue.
        /// </summary>
        internal static double GetDouble(XElement element, string elementName, double defaultValue)
        {
            XElement child = GetChildByName(element, elementName);
            if (child != null)
            {
                defaultValue = double.Parse(child.Value, CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

        /// <summary>
        /// Tries the attribute name as given, then its upper-case form (for example "x", then "X").
        /// defaultValue is used only when neither exists; a value that can't be parsed throws.
        /// </summary>
        internal static double GetDoubleAttribute(XElement element, string attributeName, double defaultValue)
        {
            XAttribute attr = element.Attribute(attributeName);
            if (attr != null)
            {
                return double.Parse(attr.Value, CultureInfo.InvariantCulture);
            }

            attr = element.Attribute(attributeName.ToUpper(CultureInfo.InvariantCulture));
            if (attr != null)
            {
                return double.Parse(attr.Value, CultureInfo.InvariantCulture);
            }

            return defaultValue;
        }

        /// <summary>
        /// Returns null rather than a default family when the value is null or empty.
        /// </summary>
        internal static FontFamily GetFontFamily(string value)
        {
            FontFamily fontFamily = null;
            if (!string.IsNullOrEmpty(value))
            {
                fontFamily = new FontFamily(value);
            }

            return fontFamily;
        }

        /// <summary>
        /// A missing attribute and an empty attribute both yield an empty string.
        /// </summary>
        internal static string GetStringAttribute(XElement element, string attributeName)
        {
            XAttribute attr = element.Attribute(attributeName);
            if (attr != null)
            {
                return attr.Value;
            }

            return string.Empty;
        }

        /// <summary>
        /// Order matters here. Styles must be collected before any shape is built, because style
        /// lookups during building read the static dictionaries. Both dictionaries are cleared once
        /// building is done.
        /// </summary>
        private static List<FrameworkElement> Read(XElement element, ExtendedPropertySet propertySet, DataTemplate pointTemplate)
        {
            styles = GetStyles(element);
            preparedStyles = new Dictionary<string, KmlStyle>();

            // Schemas are gathered from anywhere in the tree and given to the manager together
            // with the caller's property set and point template. The manager then creates the
            // point objects and extended data for every placemark.
            List<XElement> schemas = GetNodes(element, "Schema");
            ExtendedPropertySetManager propertySetManager = new ExtendedPropertySetManager(propertySet, schemas, pointTemplate);
            List<XElement> placemarks = GetNodes(element, "Placemark");

            List<FrameworkElement> result = GetShapes(placemarks, propertySetManager);
            styles.Clear();
            preparedStyles.Clear();
            return result;
        }

        /// <summary>
        /// Collects matching elements depth-first in document order. A matching element is not
        /// searched further, so an element of the same name nested inside a match is not collected
        /// on its own.
        /// </summary>
        private static List<XElement> GetNodes(XElement element, string nodeName)
        {
            List<XElement> nodes = new List<XElement>();
            GetNodes(nodes, element, nodeName, false);

            return nodes;
        }

        private static void GetNodes(List<XElement> nodes, XElement element, string nodeName, bool lookForNextNode)
        {
            // Children reach this method through an as-cast, so text or comment nodes arrive as
            // null and are skipped here.
            if (element != null && element.NodeType == XmlNodeType.Element)
            {
                if (element.Name.LocalName == nodeName)
                {
                    nodes.Add(element);
                }
                else
                {
                    if (element.HasElements)
                    {
                        foreach (XNode node in element.Nodes())
                        {
                            GetNodes(nodes, node as XElement, nodeName, false);
                        }
                    }
                }

                if (lookForNextNode && element.NextNode != null)
                {
                    GetNodes(nodes, element.NextNode as XElement, nodeName, true);
                }
            }
        }

        /// <summary>
        /// After collecting, each StyleMap entry is replaced by the Style its "normal" pair
        /// references. For example, StyleMap "m" with a normal pair pointing to "#s1" makes
        /// styles["m"] hold the s1 Style element.
        /// </summary>
        private static Dictionary<string, XElement> GetStyles(XElement element)
        {
            Dictionary<string, XElement> styles = new Dictionary<string, XElement>();
            GetStyles(styles, element, false);

            // The loop runs over a copy of the keys because entries are reassigned inside it.
            // Assigning through the indexer while enumerating the dictionary itself would
            // invalidate the enumerator.
            List<string> stylesKeys = new List<string>(styles.Keys);
            foreach (string key in stylesKeys)
            {
                XElement child = styles[key];
                if (child.Name.LocalName == "StyleMap")
                {
                    // Steps through siblings with an as-cast, so the scan of a StyleMap's pairs
                    // stops at the first child that is not an element.
                    for (XElement elem = child.FirstNode as XElement; elem != null; elem = elem.NextNode as XElement)
                    {
                        if (elem.Name.LocalName == "Pair")
                        {
                            XElement elemChild = GetChildByName(elem, "key");
                            if (elemChild != null && elemChild.Value == "normal")
                            {
                                elemChild = GetChildByName(elem, "styleUrl");
                                if (elemChild != null)
                                {
                                    // Expects a local reference of the form "#id"; only the text
                                    // after the first character is looked up. The first normal
                                    // pair whose target exists wins, because of the break.
                                    string styleUrlValue = elemChild.Value.Substring(1);
                                    if (styles.ContainsKey(styleUrlValue))
                                    {
                                        styles[key] = styles[styleUrlValue];
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return styles;
        }

        /// <summary>
        /// A Style or StyleMap with a non-empty id is recorded and not searched further. Elements
        /// without an id, including inline placemark styles, are searched for nested styles. A
        /// repeated id makes Dictionary.Add throw ArgumentException.
        /// </summary>
        private static void GetStyles(Dictionary<string, XElement> styles, XElement element, bool lookForNextNode)
        {
            if (element != null && element.NodeType == XmlNodeType.Element)
            {
                if ((element.Name.LocalName == "Style" || element.Name.LocalName == "StyleMap")
                    && element.Attribute("id") != null && !string.IsNullOrEmpty(element.Attribute("id").Value))
                {
                    styles.Add(element.Attribute("id").Value, element);
                }
                else
                {
                    if (element.HasElements)
                    {
                        foreach (XNode node in element.Nodes())
                        {
                            GetStyles(styles, node as XElement, false);
                        }
                    }
                }

                if (lookForNextNode && element.NextNode != null)
                {
                    GetStyles(styles, element.NextNode as XElement, true);
                }
            }
        }

        /// <summary>
        /// Each placemark gets its own shape collection and starts with null extended data. Its
        /// name, description and ExtendedData children build that data through the ref parameter.
        /// The data is then applied to every shape of the placemark before the shapes are appended,
        /// so the result keeps placemark order.
        /// </summary>
        private static List<FrameworkElement> GetShapes(List<XElement> placemarks, ExtendedPropertySetManager propertySetManager)
        {
            List<FrameworkElement> list = new List<FrameworkElement>();
            foreach (XElement placemark in placemarks)
            {
                Collection<FrameworkElement> collection = new Collection<FrameworkElement>();
                ExtendedData data = null;
                GetShapes(collection, placemark.FirstNode as XElement, propertySetManager, ref data);

                ShapeReaderHelper.SetExtendedData(collection, data);
                list.AddRange(collection);
            }

            return list;
        }

        /// <summary>
        /// Walks a node and its following siblings by recursion, so recursion depth grows with the
        /// number of siblings. Non-element nodes are skipped but still advance the walk.
        /// </summary>
        private static void GetShapes(Collection<FrameworkElement> list, XNode node, ExtendedPropertySetManager propertySetManager, ref ExtendedData data)
        {
            XElement element = node as XElement;
            if (element != null && element.NodeType == XmlNodeType.Element)
            {
                AddShape(list, element, propertySetManager, ref data);
            }

            if (node != null)
            {
                GetShapes(list, node.NextNode, propertySetManager, ref data);
            }
        }

        /// <summary>
        /// Dispatches on the child's local name; other children such as Style or styleUrl are
        /// ignored here. The manager calls receive the current data and return the value to keep,
        /// which lets a single ExtendedData object collect name, description and extended fields.
        /// </summary>
        private static void AddShape(Collection<FrameworkElement> list, XElement element, ExtendedPropertySetManager propertySetManager, ref ExtendedData data)
        {
            FrameworkElement shape;
            switch (element.Name.LocalName)
            {
                case "ExtendedData":
                    data = propertySetManager.CreateExtendedData(element, data);
                    break;
                case "name":
                    data = propertySetManager.SetPlacemarkName(element.Value, data);
                    break;
                case "description":
                    data = propertySetManager.SetPlacemarkDescription(element.Value, data);
                    break;
                case "Point":
                    shape = BuildPoint(element, propertySetManager);
                    if (shape != null)
                    {
                        list.Add(shape);
                    }
                    break;
                case "LineString":
                    shape = BuildLineString(element);
                    if (shape != null)
                    {
                        list.Add(shape);
                    }
                    break;
                case "Polygon":
                    BuildPolygon(list, element);
                    break;
                case "MultiGeometry":
                    CreateMultiGeometry(list, element, propertySetManager, ref data);
                    break;
            }
        }

        /// <summary>
        /// Merges the geometry into one MapPath when RequiredMultiGeometry asks for it; otherwise
        /// each child becomes its own shape, sharing the placemark's data.
        /// </summary>
        private static void CreateMultiGeometry(Collection<FrameworkElement> list, XElement element, ExtendedPropertySetManager propertySetManager, ref ExtendedData data)
        {
            if (RequiredMultiGeometry(element))
            {
                // Remembering the count lets the path be inserted ahead of any pins that
                // GetFigures adds for points, so the path comes before the pins that belong with
                // it.
                int count = list.Count;

                MapPathGeometry geometry = new MapPathGeometry();
                // Even-odd filling makes inner rings added as separate figures render as holes.
                geometry.FillRule = FillRule.EvenOdd;
                GetFigures(list, geometry, element.FirstNode, propertySetManager);

                if (geometry.Figures.Count > 0)
                {
                    MapPath path = GetMapPath(element, geometry);
                    list.Insert(count, path);
                }
            }
            else
            {
                GetShapes(list, element.FirstNode, propertySetManager, ref data);
            }
        }

        /// <summary>
        /// Returns true once a second LineString or Polygon appears among the direct children, or
        /// at any nested MultiGeometry. Points are not counted. For example, one Polygon and two
        /// Points give false, while two LineStrings give true.
        /// </summary>
        private static bool RequiredMultiGeometry(XElement element)
        {
            int geometriesCount = 0;
            for (XNode node = element.FirstNode; node != null; node = node.NextNode)
            {
                element = node as XElement;
                if (element != null && element.NodeType == XmlNodeType.Element)
                {
                    switch (element.Name.LocalName)
                    {
                        case "LineString":
                        case "Polygon":
                            if (++geometriesCount > 1)
                            {
                                return true;
                            }

                            break;
                        case "MultiGeometry":
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Sibling walk like GetShapes, but figures go into the shared geometry. Name, description
        /// and ExtendedData children are not handled on this path.
        /// </summary>
        private static void GetFigures(Collection<FrameworkElement> list, MapPathGeometry geometry, XNode node, ExtendedPropertySetManager propertySetManager)
        {
            XElement element = node as XElement;
            if (element != null && element.NodeType == XmlNodeType.Element)
            {
                AddFigure(list, geometry, element, propertySetManager);
            }

            if (node != null)
            {
                GetFigures(list, geometry, node.NextNode, propertySetManager);
            }
        }

        /// <summary>
        /// Points still become separate pin objects in the list. Lines and polygons become figures
        /// of the shared geometry, and a nested MultiGeometry is flattened into the same geometry.
        /// </summary>
        private static void AddFigure(Collection<FrameworkElement> list, MapPathGeometry geometry, XElement element, ExtendedPropertySetManager propertySetManager)
        {
            FrameworkElement shape;
            switch (element.Name.LocalName)
            {
                case "Point":
                    shape = BuildPoint(element, propertySetManager);
                    if (shape != null)
                    {
                        list.Add(shape);
                    }
                    break;
                case "LineString":
                    BuildLineStringSegment(geometry, element);
                    break;
                case "Polygon":
                    BuildPolygonSegments(geometry, element);
                    break;
                case "MultiGeometry":
                    GetFigures(list, geometry, element.FirstNode, propertySetManager);
                    break;
            }
        }

        /// <summary>
        /// Adds an open, unfilled figure holding the line's points, then a second figure with no
        /// segments that starts at the first point. Indexing the first point is valid because
        /// GetCoordinates never returns an empty collection.
        /// </summary>
        private static void BuildLineStringSegment(MapPathGeometry geometry, XElement element)
        {
            LocationCollection points = GetCoordinates(element);
            if (points != null)
            {
                MapPolyLineSegment segment = new MapPolyLineSegment();
                segment.Points = points;

                MapPathFigure figure = new MapPathFigure();
                figure.StartPoint = segment.Points[0];
                figure.IsClosed = false;
                figure.IsFilled = false;
                figure.Segments.Add(segment);
                geometry.Figures.Add(figure);
                figure = new MapPathFigure();
                figure.StartPoint = points[0];
                geometry.Figures.Add(figure);
            }
        }

        /// <summary>
        /// Does nothing unless the polygon has an outerBoundaryIs with a LinearRing that has
        /// coordinates. The outer ring's figure is added first, then any inner rings, then a
        /// segment-less figure starting at the first outer point.
        /// </summary>
        private static void BuildPolygonSegments(MapPathGeometry geometry, XElement element)
        {
            XElement outerBoundaryElement = GetChildByName(element, "outerBoundaryIs");
            if (outerBoundaryElement == null)
            {
                return;
            }

            XElement linearRingElement = GetChildByName(outerBoundaryElement, "LinearRing");
            if (linearRingElement == null)
            {
                return;
            }

            LocationCollection points = GetCoordinates(linearRingElement);
            if (points != null)
            {
                MapPolyLineSegment segment = new MapPolyLineSegment();
                segment.Points = points;

                MapPathFigure figure = new MapPathFigure();
                figure.StartPoint = points[0];
                figure.Segments.Add(segment);
                geometry.Figures.Add(figure);

                List<MapPolyLineSegment> innerPolygons = GetInnerPolygons(element);
                if (innerPolygons.Count > 0)
                {
                    AddInnerPolygons(geometry, innerPolygons);
                }

                figure = new MapPathFigure();
                figure.StartPoint = points[0];
                geometry.Figures.Add(figure);
            }
        }

        /// <summary>
        /// Each inner ring gets a figure holding its segment, followed by a segment-less figure
        /// starting at the ring's last point. A ring without coordinates has null Points, so its
        /// figures keep the default start point.
        /// </summary>
        private static void AddInnerPolygons(MapPathGeometry geometry, List<MapPolyLineSegment> innerPolygons)
        {
            foreach (MapPolyLineSegment poly in innerPolygons)
            {
                MapPathFigure innerFigure = new MapPathFigure();
                if (poly.Points != null && poly.Points.Count > 0)
                {
                    innerFigure.StartPoint = poly.Points[0];
                }

                innerFigure.Segments.Add(poly);
                geometry.Figures.Add(innerFigure);
                innerFigure = new MapPathFigure();
                if (poly.Points != null && poly.Points.Count > 0)
                {
                    innerFigure.StartPoint = poly.Points[poly.Points.Count - 1];
                }

                geometry.Figures.Add(innerFigure);
            }
        }

        /// <summary>
        /// Parses the direct "coordinates" child. It returns null when that child is missing or
        /// yields no locations, so callers can index the first point without checking the count.
        /// </summary>
        private static LocationCollection GetCoordinates(XElement element)
        {
            LocationCollection points = new LocationCollection();
            element = GetChildByName(element, "coordinates");
            if (element != null)
            {
                points = LocationCollection.Parse(element.Value, true);
            }

            if (points.Count <= 0)
            {
                return null;
            }

            return points;
        }

        /// <summary>
        /// Starts at the parent, not at the element itself, and returns the nearest ancestor with
        /// the given local name, or null.
        /// </summary>
        private static XElement GetParentByName(XElement element, string nodeName)
        {
            if (element != null)
            {
                element = element.Parent;
                for (; element != null; element = element.Parent)
                {
                    if (element.Name.LocalName == nodeName)
                    {
                        return element;
                    }
                }

                return null;
            }

            return null;
        }

        /// <summary>
        /// The manager creates the object for the first coordinate; any extra coordinates are
        /// ignored. Only a MapPinPoint gets the placemark's name, icon, hot spot and balloon
        /// settings. Any other object, such as one built from the point template, is returned
        /// untouched.
        /// </summary>
        private static FrameworkElement BuildPoint(XElement element, ExtendedPropertySetManager propertySetManager)
        {
            FrameworkElement shape = null;
            LocationCollection points = GetCoordinates(element);

            if (points != null)
            {
                shape = propertySetManager.GetPointObject(points[0]);
                MapPinPoint pinPoint = shape as MapPinPoint;
                if (pinPoint != null)
                {
                    KmlPlacemarkProperties properties = new KmlPlacemarkProperties();
                    XElement placemarkElement = GetParentByName(element, "Placemark");
                    if (placemarkElement != null)
                    {
                        XElement placemarkName = GetChildByName(placemarkElement, "name");
                        if (placemarkName != null)
                        {
                            properties.Name = placemarkName.Value;
                        }

                        XElement placemarkDescription = GetChildByName(placemarkElement, "description");
                        if (placemarkDescription != null)
                        {
                            properties.Description = placemarkDescription.Value;
                        }
                    }

                    SetStyle(element, properties);
                    if (!string.IsNullOrEmpty(properties.IconUrl))
                    {
                        // The icon URL is passed to Uri's string constructor, which accepts only
                        // absolute URIs. Without an icon URL, any existing image is cleared.
                        pinPoint.ImageSource = new BitmapImage(new Uri(properties.IconUrl));
                    }
                    else
                    {
                        pinPoint.ImageSource = null;
                    }

                    // The scale is assigned only when it differs from 1, so otherwise the pin
                    // keeps its own ImageScale.
                    if (properties.IconScale != 1)
                    {
                        pinPoint.ImageScale = properties.IconScale;
                    }

                    if (properties.HotSpot != null)
                    {
                        // Reads the pin's attached hot spot, copies every field from the style's
                        // hot spot into it, and writes it back through SetHotSpot.
                        HotSpot result = MapLayer.GetHotSpot(pinPoint);
                        result.X = properties.HotSpot.X;
                        result.XUnits = properties.HotSpot.XUnits;
                        result.Y = properties.HotSpot.Y;
                        result.YUnits = properties.HotSpot.YUnits;
                        result.CoordinateSystem = properties.HotSpot.CoordinateSystem;
                        MapLayer.SetHotSpot(pinPoint, result);
                    }

                    pinPoint.Text = properties.Name;

                    // The balloon style is set only when the placemark has ExtendedData, and the
                    // raw ExtendedData element itself becomes the balloon data.
                    if (placemarkElement != null)
                    {
                        XElement extendedData = GetChildByName(placemarkElement, "ExtendedData");
                        if (extendedData != null)
                        {
                            pinPoint.BalloonStyle = properties.BalloonStyle;
                            pinPoint.BalloonData = extendedData;
                        }
                    }
                }
            }

            return shape;
        }

        /// <summary>
        /// Returns null when the line string has no coordinates, and the caller then adds nothing.
        /// </summary>
        private static MapPolyline BuildLineString(XElement element)
        {
            MapPolyline result = null;
            LocationCollection points = GetCoordinates(element);
            if (points != null)
            {
                result = new MapPolyline();
                result.Points = points;

                SetStyle(element, result);
            }

            return result;
        }

        /// <summary>
        /// Only the first innerBoundaryIs child is read, but every LinearRing inside it becomes a
        /// segment. A ring with no coordinates still yields a segment, with null Points.
        /// </summary>
        private static List<MapPolyLineSegment> GetInnerPolygons(XElement element)
        {
            List<MapPolyLineSegment> segments = new List<MapPolyLineSegment>();
            XElement innerBoundaryElement = GetChildByName(element, "innerBoundaryIs");
            if (innerBoundaryElement != null)
            {
                innerBoundaryElement = (XElement)innerBoundaryElement.FirstNode;
                for (; innerBoundaryElement != null; innerBoundaryElement = (XElement)innerBoundaryElement.NextNode)
                {
                    if (innerBoundaryElement.Name.LocalName == "LinearRing")
                    {
                        LocationCollection coordinates = GetCoordinates(innerBoundaryElement);
                        MapPolyLineSegment segment = new MapPolyLineSegment();
                        segment.Points = coordinates;

                        segments.Add(segment);
                    }
                }
            }

            return segments;
        }

        /// <summary>
        /// Uses a plain polygon with the placemark's polygon styling; BuildPolygon calls this only
        /// when there are no inner rings.
        /// </summary>
        private static MapPolygon AddPolygon(Collection<FrameworkElement> list, XElement element, LocationCollection points)
        {
            MapPolygon result = new MapPolygon();
            result.Points = points;

            SetPolygonStyle(element, result);

            list.Add(result);

            return result;
        }

        private static void AddMapPath(Collection<FrameworkElement> list, XElement element, MapPathGeometry geometry)
        {
            MapPath result = GetMapPath(element, geometry);

            list.Add(result);
        }

        /// <summary>
        /// The path takes polygon styling even when it holds only line figures. The style comes
        /// from the nearest enclosing Placemark.
        /// </summary>
        private static MapPath GetMapPath(XElement element, MapPathGeometry geometry)
        {
            MapPath result = new MapPath();
            result.Data = geometry;

            SetPolygonStyle(element, result);
            return result;
        }

        /// <summary>
        /// Picks the shape by whether holes exist. A polygon without inner rings becomes a
        /// MapPolygon. With one inner ring it becomes a MapPath with two figures, and even-odd
        /// filling leaves the inner area unfilled.
        /// </summary>
        private static void BuildPolygon(Collection<FrameworkElement> list, XElement element)
        {
            XElement outerBoundaryElement = GetChildByName(element, "outerBoundaryIs");
            if (outerBoundaryElement == null)
            {
                return;
            }

            XElement linearRingElement = GetChildByName(outerBoundaryElement, "LinearRing");
            if (linearRingElement == null)
            {
                return;
            }

            LocationCollection points = GetCoordinates(linearRingElement);
            if (points != null)
            {
                List<MapPolyLineSegment> innerPolygons = GetInnerPolygons(element);
                if (innerPolygons.Count > 0)
                {
                    MapPolyLineSegment segment = new MapPolyLineSegment();
                    segment.Points = points;

                    MapPathFigure figure = new MapPathFigure();
                    figure.StartPoint = points[0];
                    figure.Segments.Add(segment);

                    MapPathGeometry geometry = new MapPathGeometry();
                    geometry.FillRule = FillRule.EvenOdd;
                    geometry.Figures.Add(figure);

                    AddInnerPolygons(geometry, innerPolygons);

                    AddMapPath(list, element, geometry);
                }
                else
                {
                    AddPolygon(list, element, points);
                }
            }
        }

        /// <summary>
        /// Copies icon URL, hot spot and scale only when the style has an IconStyle, and copies the
        /// balloon style independently. Without any style, the properties keep their defaults.
        /// </summary>
        private static void SetStyle(XElement element, KmlPlacemarkProperties properties)
        {
            KmlStyle style = GetStyleElement(element);
            if (style != null)
            {
                if (style.IconStyle != null)
                {
                    properties.IconUrl = style.IconStyle.IconUrl;
                    properties.HotSpot = style.IconStyle.HotSpot;
                    properties.IconScale = style.IconStyle.Scale;
                }

                if (style.BalloonStyle != null)
                {
                    properties.BalloonStyle = style.BalloonStyle;
                }
            }
        }

        /// <summary>
        /// Applies the style's line width and colour as the polyline's stroke; with no style found,
        /// the polyline keeps its defaults.
        /// </summary>
        private static void SetStyle(XElement element, MapPolyline polyline)
        {
            KmlStyle style = GetStyleElement(element);
            if (style != null)
            {
                polyline.StrokeThickness = style.LineStyle.Width;
                polyline.Stroke = new SolidColorBrush(style.LineStyle.Color);
            }
        }

        /// <summary>
        /// Fill is applied only when PolyStyle asks for fill, and the stroke from LineStyle only
        /// when it asks for an outline. The two flags work independently.
        /// </summary>
        private static void SetPolygonStyle(XElement element, MapShape polygon)
        {
            KmlStyle style = GetStyleElement(element);
            if (style != null)
            {
                if (style.PolyStyle.Fill)
                {
                    polygon.Fill = new SolidColorBrush(style.PolyStyle.Color);
                }

                if (style.PolyStyle.Outline)
                {
                    polygon.StrokeThickness = style.LineStyle.Width;
                    polygon.Stroke = new SolidColorBrush(style.LineStyle.Color);
                }
            }
        }

        /// <summary>
        /// Shorthand for reading the element's "color" child.
        /// </summary>
        private static Color? GetColor(XElement element)
        {
            return GetColor(element, "color");
        }

        /// <summary>
        /// Finds the style of the nearest enclosing Placemark. An inline Style child wins over a
        /// styleUrl, and results are cached in preparedStyles. It returns null when there is no
        /// Placemark ancestor or no matching style.
        /// </summary>
        private static KmlStyle GetStyleElement(XElement element)
        {
            XElement placemarkElement = GetParentByName(element, "Placemark");
            if (placemarkElement != null)
            {
                XElement child = GetChildByName(placemarkElement, "Style");
                if (child != null)
                {
                    // Inline styles have no id, so the element's hash code text serves as the
                    // cache key for that element.
                    string key = child.GetHashCode().ToString();
                    if (!preparedStyles.ContainsKey(key))
                    {
                        preparedStyles[key] = new KmlStyle(child);
                    }

                    return preparedStyles[key];
                }

                child = GetChildByName(placemarkElement, "styleUrl");
                if (child != null)
                {
                    // Only references of the form "#id" whose id was collected resolve; any other
                    // styleUrl falls through to null.
                    string styleUrlValue = child.Value.Substring(1);
                    if (styles.ContainsKey(styleUrlValue))
                    {
                        if (!preparedStyles.ContainsKey(styleUrlValue))
                        {
                            preparedStyles[styleUrlValue] = new KmlStyle(styles[styleUrlValue]);
                        }

                        return preparedStyles[styleUrlValue];
                    }
                }

                return null;
            }

            return null;
        }
    }
}
