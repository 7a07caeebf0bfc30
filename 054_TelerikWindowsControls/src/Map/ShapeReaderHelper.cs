/*
 * Shared building blocks for the shape-file reader and the geospatial parsers. It creates point
 * and path elements, seeds property sets with latitude and longitude entries, converts one DBF
 * record's bytes into typed ExtendedData values, and attaches records to shapes. SetExtendedData
 * and SetLocationData work together so that each shape's record holds that shape's own reference
 * location, taken from GetLocation.
 */
using System;
using System.Text;
using System.Windows;
using System.Globalization;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Map
{
    internal static class ShapeReaderHelper
    {
        private const string LatitudePropertyName = "Location.Latitude";
        private const string LongitudePropertyName = "Location.Longitude";

        /// <summary>
        /// A null template gives a MapPinPoint, and any other template gives a MapContentControl
        /// that uses it. Either element is placed through the MapLayer attached location.
        /// </summary>
        public static FrameworkElement CreatePoint(Location location, DataTemplate pointTemplate)
        {
            FrameworkElement shape;

            if (pointTemplate == null)
            {
                shape = new MapPinPoint();
            }
            else
            {
                shape = new MapContentControl() { ContentTemplate = pointTemplate };
            }

            MapLayer.SetLocation(shape, location);

            return shape;
        }

        /// <summary>
        /// Every generated set starts with these two double entries, default 0.0, which
        /// SetLocationData later fills per shape.
        /// </summary>
        public static ExtendedPropertySet CreateExtendedPropertySet()
        {
            ExtendedPropertySet propertySet = new ExtendedPropertySet();

            propertySet.Add(LatitudePropertyName, new ExtendedProperty(LatitudePropertyName, LatitudePropertyName, typeof(double), 0.0));
            propertySet.Add(LongitudePropertyName, new ExtendedProperty(LongitudePropertyName, LongitudePropertyName, typeof(double), 0.0));

            return propertySet;
        }

        /// <summary>
        /// A null record leaves the shapes untouched, and shapes that are not IExtendedData are
        /// skipped. A single shape gets the record itself. With several shapes, each gets its own
        /// Clone(), because SetLocationData writes that shape's latitude and longitude into the
        /// record it receives. An empty collection takes the loop branch and does nothing.
        /// </summary>
        public static void SetExtendedData(Collection<FrameworkElement> shapesCollection, ExtendedData extendedData)
        {
            if (extendedData != null)
            {
                if (shapesCollection.Count == 1)
                {
                    FrameworkElement shape = shapesCollection[0];
                    IExtendedData dataElement = shape as IExtendedData;

                    if (dataElement != null)
                    {
                        Location location = GetLocation(shape);

                        SetLocationData(location, dataElement, extendedData);
                    }
                }
                else
                {
                    foreach (FrameworkElement shape in shapesCollection)
                    {
                        IExtendedData dataElement = shape as IExtendedData;
                        if (dataElement != null)
                        {
                            Location location = GetLocation(shape);

                            ExtendedData data = extendedData.Clone();

                            SetLocationData(location, dataElement, data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Writes the location only into entries the record's property set actually has, then
        /// assigns the record to the element.
        /// </summary>
        public static void SetLocationData(Location location, IExtendedData dataElement, ExtendedData extendedData)
        {
            if (extendedData.PropertySet.ContainsKey(ShapeReaderHelper.LatitudePropertyName))
            {
                extendedData.SetValue(ShapeReaderHelper.LatitudePropertyName, location.Latitude);
            }

            if (extendedData.PropertySet.ContainsKey(ShapeReaderHelper.LongitudePropertyName))
            {
                extendedData.SetValue(ShapeReaderHelper.LongitudePropertyName, location.Longitude);
            }

            dataElement.ExtendedData = extendedData;
        }

        /// <summary>
        /// The first ring becomes the geometry's first figure under the EvenOdd fill rule and is
        /// removed from the caller's collection, so the loop adds only the remaining rings. Each
        /// remaining ring adds two figures. Example: three rings give 1 + 2 + 2 = 5 figures.
        /// </summary>
        public static MapPath CreateMapPath(Collection<LocationCollection> collection)
        {
            MapPathGeometry geometry = ShapeReaderHelper.CreateMapPathGeometry(collection[0]);

            collection.RemoveAt(0);

            foreach (LocationCollection locations in collection)
            {
                AddFigure(geometry, locations);
            }

            MapPath mapPath = new MapPath() { Data = geometry };

            return mapPath;
        }

        /// <summary>
        /// Fields lie one after another in the record, starting after its first byte, which in the
        /// dBase format is the deletion flag. start advances by every field's length even when the
        /// field is not in the set, so later offsets stay aligned. Example: fields of 10 and 5
        /// bytes are read at offsets 1 and 11.
        /// </summary>
        public static void ReadDbfRecord(ExtendedData record, DbfHeader header, byte[] recordContent)
        {
            int start = 1;

            foreach (DbfField field in header.Fields)
            {
                if (record.PropertySet.ContainsKey(field.FieldName))
                {
                    string val = header.Encoding.GetString(recordContent, start, field.FieldLengthInBytes);
                    // Numeric types lose their leading pad spaces. The resulting text is later
                    // converted to the entry's declared Type.
                    switch ((char)field.FieldType)
                    {
                        case 'N':
                        case 'F':
                        case 'I':
                        case 'B':
                        case 'Y':
                            val = val.TrimStart(' ');
                            break;
                        // A blank date becomes DateTime.MinValue in invariant form, and yyyyMMdd
                        // text becomes yyyy-MM-dd.
                        case 'D':
                            //yyyyMMdd
                            if (string.IsNullOrEmpty(val.TrimEnd(' ')))
                            {
                                val = DateTime.MinValue.ToString(CultureInfo.InvariantCulture);
                            }
                            else
                            {
                                val = val.Substring(0, 4) + "-" + val.Substring(4, 2) + "-" + val.Substring(6, 2);
                            }
                            break;
                        case 'M':
                            val = val.TrimEnd(' ');
                            break;
                        // yyyyMMddHHmmss text becomes yyyy-MM-dd HH:mm:ss; there is no blank check
                        // here, so text shorter than 14 characters makes Substring throw.
                        case 'T':
                            //yyyyMMddHHmmssZ
                            val = val.Substring(0, 4) + "-" + val.Substring(4, 2) + "-" + val.Substring(6, 2) + " " + val.Substring(8, 2) + ":" + val.Substring(10, 2) + ":" + val.Substring(12, 2);
                            break;
                        // Only T, in either case, becomes True; any other value becomes False.
                        case 'L':
                            if (val.ToUpper(CultureInfo.InvariantCulture) == "T")
                            {
                                val = bool.TrueString;
                            }
                            else
                            {
                                val = bool.FalseString;
                            }

                            break;
                        default:
                            val = val.TrimEnd(' ');
                            break;
                    }

                    // Empty text stores null. Otherwise Convert.ChangeType parses it with the
                    // invariant culture, and it throws when the text doesn't fit the entry's type.
                    object item = null;
                    if (!string.IsNullOrEmpty(val))
                    {
                        item = Convert.ChangeType(val, record.PropertySet[field.FieldName].Type, CultureInfo.InvariantCulture);
                    }

                    record.SetValue(field.FieldName, item);
                }

                start += field.FieldLengthInBytes;
            }
        }

        /// <summary>
        /// Adds one figure that draws the ring from its first point, then a second figure with no
        /// segments whose StartPoint is the ring's last point. A null or empty ring leaves both
        /// start points at their defaults.
        /// </summary>
        private static void AddFigure(MapPathGeometry geometry, LocationCollection locations)
        {
            MapPolyLineSegment segment = new MapPolyLineSegment();
            segment.Points = locations;

            MapPathFigure figure = new MapPathFigure();

            if (segment.Points != null && segment.Points.Count > 0)
            {
                figure.StartPoint = segment.Points[0];
            }

            figure.Segments.Add(segment);

            geometry.Figures.Add(figure);

            figure = new MapPathFigure();

            if (segment.Points != null && segment.Points.Count > 0)
            {
                figure.StartPoint = segment.Points[segment.Points.Count - 1];
            }

            geometry.Figures.Add(figure);
        }

        /// <summary>
        /// Needs at least one location, because the figure starts at locations[0].
        /// </summary>
        private static MapPathGeometry CreateMapPathGeometry(LocationCollection locations)
        {
            MapPolyLineSegment segment = new MapPolyLineSegment();
            segment.Points = locations;

            MapPathFigure figure = new MapPathFigure();
            figure.StartPoint = locations[0];
            figure.Segments.Add(segment);

            MapPathGeometry geometry = new MapPathGeometry
            {
                FillRule = FillRule.EvenOdd,
                Figures = { figure }
            };

            return geometry;
        }

        /// <summary>
        /// A MapShape reports the northwest corner of its geographical bounds, and any other
        /// element reports its MapLayer attached location.
        /// </summary>
        private static Location GetLocation(FrameworkElement element)
        {
            Location location = MapLayer.GetLocation(element);
            
            MapShape shape = element as MapShape;

            if (shape != null)
            {
                location = shape.GeographicalBounds.Northwest;
            }

            return location;
        }
    }
}
