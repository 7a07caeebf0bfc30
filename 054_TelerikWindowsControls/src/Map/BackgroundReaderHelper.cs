/*
 * Static helpers shared by the background map readers: they start worker threads, adjust and
 * resolve URIs, load resource streams, validate shape file headers and build map shape data from
 * location collections. Each geometry object is filled between BeginInit and EndInit. A polygon
 * with a single ring becomes PolygonData. With more rings it becomes a path, whose first ring is
 * the outer boundary and whose later rings are holes cut out under the even-odd fill rule.
 */
using System; 
using System.Collections.Generic; 
using System.IO; 
using System.Resources; 
using System.Threading; 
using System.Windows; 
using System.Windows.Controls; 
using System.Windows.Media; 
using System.Windows.Media.Animation; 
using System.Windows.Resources; 
using Telerik.Windows.Controls; 
using System.Collections.ObjectModel; 
using System.Text.RegularExpressions; 
 
namespace Telerik.Windows.Controls.Map 
{ 
    internal static class BackgroundReaderHelper 
    { 
        /// <summary>
        /// These are compared with the header fields read in ValidateShapeFileHeader.
        /// </summary>
        private const int ExpectedFileCode = 9994; 
        private const int ExpectedFileVersion = 1000; 
                  
        public static void StartBackgroundThread(Action action) 
        { 
            Thread thread = new Thread(action.Invoke); 
            // As a background thread it does not keep the process alive once all foreground
            // threads have ended.
            thread.IsBackground = true; 
            thread.Start(); 
        } 
 
        /// <summary>
        /// Appends only when there is no extension. For example, "world" with ".shp" becomes
        /// "world.shp", while "world.kml" comes back as the same Uri instance.
        /// </summary>
        public static Uri SetDefaultExtension(Uri uri, string newExtension) 
        { 
            string uriString = uri.OriginalString; 
 
            string extension = System.IO.Path.GetExtension(uriString); 
            if (string.IsNullOrEmpty(extension))
            { 
                uriString += newExtension; 
                uri = new Uri(uriString, UriKind.RelativeOrAbsolute); 
            }
 
            return uri; 
        } 
 
        public static string ReplaceExtension(string uriString, string newExtension) 
        { 
            // With no extension the new one is appended, as in SetDefaultExtension, but a string
            // is returned instead of a Uri.
            string extension = System.IO.Path.GetExtension(uriString); 
            if (!string.IsNullOrEmpty(extension)) 
            { 
                // The extension is matched literally, anchored at the end, e.g. "map.shp"
                // with ".dbf" gives "map.dbf".
                uriString = Regex.Replace(uriString, Regex.Escape(extension) + "$", newExtension); 
            } 
            else 
            { 
                uriString += newExtension; 
            } 
 
            return uriString; 
        } 
 
        public static Uri CompleteUri(Uri uri, Uri baseAddress) 
        { 
            Uri completeUri; 
            // Absolute URIs are returned untouched; a relative URI that cannot be combined with
            // baseAddress is also returned as it was.
            if (!uri.IsAbsoluteUri) 
            { 
                Uri.TryCreate(baseAddress, uri, out completeUri); 
                if (completeUri != null)
                { 
                    return completeUri; 
                }                 
            } 
 
            return uri; 
        } 
 
        public static bool IsResourceUri(Uri uri) 
        { 
            // Pack-style resource URIs contain this marker, for example
            // "/Assembly;component/Data/map.shp".
            bool isResourceUri = uri.OriginalString.Contains(";component/"); 
            return isResourceUri; 
        } 
 
        /// <summary>
        /// Reports failures through error rather than throwing IOException; on any failure it
        /// returns null with error set.
        /// </summary>
        public static Stream GetStreamFromResource(Uri uri, out Exception error) 
        { 
            Stream stream = null; 
            StreamResourceInfo streamResourceInfo = null; 
            error = null; 
            try 
            { 
                streamResourceInfo = Application.GetResourceStream(uri); 
            } 
            catch (IOException e) 
            { 
                // Only IOException is caught here; any other exception from GetResourceStream
                // reaches the caller.
                error = e; 
            } 
 
            if (streamResourceInfo != null && streamResourceInfo.Stream != null && error == null) 
            { 
                stream = streamResourceInfo.Stream; 
            } 
            else if (error == null) 
            { 
                error = new InvalidOperationException(string.Format("The resource \"{0}\" has not been found.", uri.OriginalString)); 
            } 
 
            return stream; 
        } 
 
        /// <summary>
        /// Returns null when the header is accepted, otherwise a NotSupportedException. The part
        /// must hold at least 100 bytes, or the MemoryStream constructor throws.
        /// </summary>
        public static Exception ValidateShapeFileHeader(byte[] part) 
        { 
            Exception exception = null; 
 
            using (MemoryStream memoryStream = new MemoryStream(part, 0, 100)) 
            { 
                using (EndianBinaryReader reader = new EndianBinaryReader(memoryStream)) 
                { 
                    // Read File code 
                    int fileCode = BackgroundReaderHelper.ToInt32BigEndian(part, 0); 
                    if (fileCode != ExpectedFileCode) 
                    { 
                        exception = new NotSupportedException("The shape file is invalid or has unsupported format."); 
                    } 
                    else 
                    { 
                        // The file code is read big-endian, but the version is read with
                        // BitConverter, which uses the machine's byte order.
                        int version = BitConverter.ToInt32(part, 28); 
                        if (version != ExpectedFileVersion) 
                        { 
                            exception = new NotSupportedException("The shape file is invalid or has unsupported format."); 
                        } 
                    } 
                } 
            } 
 
            return exception; 
        } 
 
        /// <summary> 
        /// Treats buffer as if it represented a big-endian number in an offset and converts it to int32. 
        /// </summary> 
        /// <param name="buffer">The buffer.</param> 
        /// <param name="offset">The offset from the beginning of the buffer.</param> 
        public static int ToInt32BigEndian(byte[] buffer, int offset) 
        { 
            // Copies the four bytes in reverse order before calling BitConverter. For example,
            // bytes 00 00 01 02 become 02 01 00 00, which gives 258 on a little-endian machine.
            byte[] localBuffer = new byte[4]; 
            offset += 3; 
            for (int i = 0; i < 4; i++) 
            { 
                localBuffer[i] = buffer[offset - i]; 
            } 
 
            return BitConverter.ToInt32(localBuffer, 0); 
        } 
 
        public static ESRIShapeType GetShapeType(int value) 
        { 
            // Enum.GetName returns null for a value that the enum does not define, so unknown
            // types are rejected rather than cast blindly.
            string name = Enum.GetName(typeof(ESRIShapeType), value); 
            if (string.IsNullOrEmpty(name)) 
            { 
                throw new NotSupportedException("The shape file is invalid or has unsupported format.");                 
            } 
 
            return (ESRIShapeType)value; 
        } 
 
        public static PointData CreateKmlPoint(Location location) 
        { 
            return new KmlPointData() { Location = location, ZIndex = 1 }; 
        } 
 
        /// <summary>
        /// Changes the caller's collection, since the outer ring is removed from it. An empty
        /// collection throws at index 0.
        /// </summary>
        public static PathData CreatePathData(Collection<LocationCollection> collection) 
        { 
            //// First part is the outer ring, parts tha come after the first are the holes. 
            PathGeometryData geometry = BackgroundReaderHelper.CreatePathGeometryData(collection[0]); 
            collection.RemoveAt(0); 
            geometry.BeginInit(); 
            //// Create the holes. 
            foreach (var pathPartLocations in collection) 
            { 
                BackgroundReaderHelper.AddFigure(geometry, pathPartLocations); 
            } 
 
            geometry.EndInit(); 
 
            var pathData = new PathData(); 
            pathData.BeginInit(); 
            pathData.Data = geometry; 
            pathData.EndInit(); 
 
            return pathData; 
        } 
 
        public static PointData CreatePoint(Location location) 
        { 
            return new PointData() { Location = location, ZIndex = 1 }; 
        } 
 
        public static MapShapeData CreatePolygon(Collection<LocationCollection> collection) 
        { 
            PolygonData polygon; 
            //// If we have only one location for each shape data record (part in the file), we create a polygon. Otherwise we create a path. 
            if (collection.Count < 2) 
            { 
                polygon = new PolygonData(); 
                polygon.BeginInit(); 
                polygon.Points = collection[0]; 
                polygon.EndInit(); 
 
                return polygon; 
            } 
            else 
            { 
                var path = BackgroundReaderHelper.CreatePathData(collection); 
                return path; 
            } 
        } 
 
        public static PolylineData CreatePolyline(LocationCollection locations) 
        { 
            var data = new PolylineData(); 
            data.BeginInit(); 
            data.Points = locations; 
            data.EndInit(); 
 
            return data; 
        } 
 
        public static void SetExtendedData(List<ExtendedDataProvider> items, ExtendedData extendedData) 
        { 
            if (extendedData != null) 
            { 
                // A single item uses the given extendedData directly, while several items each get
                // their own clone so that they do not share one instance.
                if (items.Count == 1) 
                { 
                    ShapeReaderHelper.SetLocationData(items[0].Location, items[0], extendedData); 
                } 
                else 
                { 
                    foreach (var item in items) 
                    { 
                        var clonedExtendedData = extendedData.Clone(); 
                        ShapeReaderHelper.SetLocationData(item.Location, item, clonedExtendedData); 
                    } 
                } 
            } 
        } 
 
        private static PathGeometryData CreatePathGeometryData(LocationCollection locations) 
        { 
            PolyLineSegmentData lineSegment = new PolyLineSegmentData(); 
            lineSegment.BeginInit(); 
            lineSegment.Points = locations; 
            lineSegment.EndInit(); 
 
            PathFigureData figure = new PathFigureData(); 
            figure.BeginInit(); 
            // Throws if locations is empty, unlike AddFigure, which checks for that case.
            figure.StartPoint = locations[0]; 
            figure.Segments.Add(lineSegment); 
            figure.EndInit(); 
 
            PathGeometryData geometry = new PathGeometryData(); 
            geometry.BeginInit(); 
            // EvenOdd makes the areas covered by the later hole figures render as unfilled.
            geometry.FillRule = System.Windows.Media.FillRule.EvenOdd; 
            geometry.Figures.Add(figure); 
            geometry.EndInit(); 
 
            return geometry; 
        } 
 
        private static void AddFigure(PathGeometryData geometry, LocationCollection locations) 
        { 
            var lineSegment = new PolyLineSegmentData(); 
            lineSegment.BeginInit(); 
            lineSegment.Points = locations; 
            lineSegment.EndInit(); 
         
            var figure = new PathFigureData(); 
            // An empty or null ring leaves StartPoint at its default.
            if (lineSegment.Points != null && lineSegment.Points.Count > 0) 
            { 
                figure.StartPoint = lineSegment.Points[0]; 
            } 
             
            figure.Segments.Add(lineSegment); 
            geometry.Figures.Add(figure); 
             
            // Each hole also adds a second figure with no segments, whose start point is the
            // ring's last location.
            var closingFigure = new PathFigureData(); 
            if (lineSegment.Points != null && lineSegment.Points.Count > 0) 
            { 
                closingFigure.StartPoint = lineSegment.Points[lineSegment.Points.Count - 1]; 
            } 
             
            geometry.Figures.Add(closingFigure); 
        } 
    } 
} 
