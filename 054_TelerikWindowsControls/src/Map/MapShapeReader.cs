/*
 * Loads map shapes from a URI, together with an optional attribute-data stream, and hands the
 * parsed elements to the layer. URIs containing ";component/" are read at once as application
 * resources; all other URIs are resolved against BaseAddress and downloaded asynchronously with
 * WebClient. One ShapeReaderStatus per read goes along with each request as user state, collecting
 * the shape and data streams, and CheckComplete decides from it when everything needed has
 * arrived. CompleteReading then parses the streams with KmlReader or ShapeFileReader, raises the
 * preview event, adds the items to the layer and raises the completed event. When the format is
 * ShapeFile and no data URI was given, a sibling .dbf file is tried, and failing to load it is
 * ignored.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Resources;
using System.Text.RegularExpressions;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a map shape reader.
    /// </summary>
    public class MapShapeReader : MapShapeReaderBase
    {
        /// <summary>
        /// Defines the SourceType DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SourceTypeProperty =
            DependencyProperty.Register("SourceType", typeof(ShapeSourceType), typeof(MapShapeReader), new PropertyMetadata(ShapeSourceType.Auto));

        /// <summary>
        /// Defines the BaseAddress DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty BaseAddressProperty =
            DependencyProperty.Register("BaseAddress", typeof(Uri), typeof(MapShapeReader), new PropertyMetadata(null));

        /// <summary>
        /// Defines the Source DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(Uri), typeof(MapShapeReader), new PropertyMetadata(null, ReaderPropertyChanged));

        /// <summary>
        /// Defines the DataSource DependencyProperty.
        /// </summary>
        public static readonly DependencyProperty DataSourceProperty =
            DependencyProperty.Register("DataSource", typeof(Uri), typeof(MapShapeReader), new PropertyMetadata(null, ReaderPropertyChanged));
        /// <summary>
        /// Compared with the first big-endian 32-bit integer of the shape stream; a match selects
        /// ShapeFile, anything else selects Kml.
        /// </summary>
        private const int ExpectedShapeFileCode = 9994;
        /// <summary>
        /// Set while a StartRead call is queued on the dispatcher, so that several Source or
        /// DataSource changes in a row cause only one read.
        /// </summary>
        private bool invoked;

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeReader"/> class.
        /// </summary>
        public MapShapeReader()
        {
            // Outside a browser host, relative URIs resolve against the application's base
            // directory. Inside a browser host, BaseAddress keeps its null default.
            if (!BrowserInteropHelper.IsBrowserHosted)
            {
                this.BaseAddress = new Uri(AppDomain.CurrentDomain.BaseDirectory);
            }           
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapShapeReader"/> class.
        /// </summary>
        /// <param name="baseAddress">The base address.</param>
        public MapShapeReader(Uri baseAddress)
        {
            this.BaseAddress = baseAddress;
        }

        /// <summary>
        /// Gets or sets the shape source type.
        /// </summary>
        /// <value>The shape source type.</value>
        public ShapeSourceType SourceType
        {
            get
            {
                return (ShapeSourceType)this.GetValue(SourceTypeProperty);
            }
            set
            {
                this.SetValue(SourceTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the base address.
        /// </summary>
        /// <value>The base address.</value>
        public Uri BaseAddress
        {
            get
            {
                return (Uri)this.GetValue(BaseAddressProperty);
            }
            set
            {
                this.SetValue(BaseAddressProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the source.
        /// </summary>
        /// <value>The source.</value>
        public Uri Source
        {
            get
            {
                return (Uri)this.GetValue(SourceProperty);
            }
            set
            {
                this.SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the data source.
        /// </summary>
        /// <value>The data source.</value>
        public Uri DataSource
        {
            get
            {
                return (Uri)this.GetValue(DataSourceProperty);
            }
            set
            {
                this.SetValue(DataSourceProperty, value);
            }
        }

        /// <summary>
        /// Reads the shape.
        /// </summary>
        public void Read()
        {
            // Reads the current Source and DataSource values. This is the entry point used by
            // StartRead after property changes.
            this.Read(this.Source, this.DataSource);
        }

        /// <summary>
        /// Reads the shape stored from the given <paramref name="uri"/>
        /// hosted on a web server.
        /// </summary>
        /// <param name="uri">The URI.</param>
        public void Read(Uri uri)
        {
            this.Read(uri, null);
        }

        /// <summary>
        /// Reads the shape data stored from the given <paramref name="uri"/>
        /// hosted on a web server.
        /// </summary>
        /// <param name="uri">The URI.</param>
        /// <param name="dataUri">The data URI.</param>
        public void Read(Uri uri, Uri dataUri)
        {
            // A null shape URI returns quietly, without raising any completion event.
            if (uri == null)
            {
                return;
            }

            bool availableData = dataUri != null;
            // Resource URIs are read synchronously, so CheckComplete and possibly CompleteReading
            // run before Read returns.
            if (uri.OriginalString.Contains(";component/"))
            {
                // The extension is added before the lookup, so "Maps/world" is looked up as
                // "Maps/world.shp"; a URI that already has an extension is left as it is.
                uri = MapShapeReader.SetDefaultExtension(uri);

                Exception exception = null;
                StreamResourceInfo resource = null;
                // Only an IOException is turned into a reported error; any other exception from
                // GetResourceStream propagates to the caller.
                try
                {
                    resource = Application.GetResourceStream(uri);
                }
                catch (IOException ex)
                {
                    exception = ex;
                }

                ShapeReaderStatus status = new ShapeReaderStatus(uri, availableData);
                // A missing resource is reported through the completion events, not thrown. The
                // data URI is then never read.
                if (resource == null || resource.Stream == null || exception != null)
                {
                    if (exception == null)
                    {
                        exception = new InvalidOperationException(string.Format("The resource \"{0}\" has not been found.", uri.OriginalString));
                    }

                    this.CompleteReading(status, exception);
                    return;
                }

                // If no data URI was given and the stream is a shapefile, this call starts reading
                // the sibling .dbf before returning.
                this.CheckComplete(null, status, resource.Stream, false);

                // The data is read after the shape stream has been stored. With a data URI,
                // CheckData is true, so CheckComplete waited for it instead of completing.
                if (availableData)
                {
                    this.ReadData(dataUri, status);
                }
            }
            else
            {
                WebClient client = new WebClient();
                // The handler is attached before OpenReadAsync starts, so the completion cannot be
                // missed.
                client.OpenReadCompleted += this.ReadShapesCompleted;
                // The base address is applied before the default extension, so "world" with a base
                // directory becomes an absolute URI ending in "world.shp".
                uri = this.CompleteUri(uri);
                uri = MapShapeReader.SetDefaultExtension(uri);
                ShapeReaderStatus status = new ShapeReaderStatus(uri, availableData);
                // Both downloads can be in flight at once and may finish in either order;
                // CheckComplete stores whichever stream arrives first and completes only when both
                // are present.
                client.OpenReadAsync(uri, status);

                if (availableData)
                {
                    this.ReadData(dataUri, status);
                }
            }
        }

        /// <summary>
        /// Copies in 32 KB blocks until Read returns 0. The position of the destination stream is
        /// left at its end.
        /// </summary>
        private static void CopyStream(Stream stream, Stream streamTo)
        {
            byte[] block = new byte[32768];
            int readBytes;
            while ((readBytes = stream.Read(block, 0, 32768)) > 0)
            {
                streamTo.Write(block, 0, readBytes);
            }
        }

        /// <summary>
        /// ResolveSourceType reads four bytes and seeks back to the start, so a stream that cannot
        /// seek is first buffered into a MemoryStream and the original is disposed. Seekable
        /// streams and null are returned unchanged.
        /// </summary>
        private static Stream GetStream(Stream stream)
        {
            if (stream != null && !stream.CanSeek)
            {
                MemoryStream memoryStream = new MemoryStream();
                using (stream)
                {
                    CopyStream(stream, memoryStream);
                }

                memoryStream.Position = 0;
                stream = memoryStream;
            }

            return stream;
        }

        /// <summary>
        /// Appends ".shp" only when the URI has no extension; "world.kml" stays unchanged.
        /// </summary>
        private static Uri SetDefaultExtension(Uri uri)
        {
            string uriString = uri.OriginalString;
            string extension = Path.GetExtension(uriString);
            if (string.IsNullOrEmpty(extension))
            {
                uriString += ".shp";
                uri = new Uri(uriString, UriKind.RelativeOrAbsolute);
            }

            return uri;
        }

        private static string ReplaceExtension(string uriString, string newExtension)
        {
            string extension = Path.GetExtension(uriString);
            if (!string.IsNullOrEmpty(extension))
            {
                // The extension is matched literally, anchored at the end, so "world.shp"
                // becomes "world.dbf".
                uriString = Regex.Replace(uriString, Regex.Escape(extension) + "$", newExtension);
            }
            else
            {
                // With no extension, the new one is simply appended, so "world" becomes
                // "world.dbf".
                uriString += newExtension;
            }

            return uriString;
        }

        /// <summary>
        /// The callback for both Source and DataSource. Only the first change queues StartRead;
        /// later changes before it runs are absorbed, and the queued read picks up the latest
        /// values of both properties.
        /// </summary>
        private static void ReaderPropertyChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapShapeReader reader = source as MapShapeReader;
            if (reader != null && !reader.invoked)
            {
                reader.invoked = true;
                reader.Dispatcher.BeginInvoke(new Action(reader.StartRead));
            }
        }

        /// <summary>
        /// Runs with the same status object as the shape read. With IgnoreDataError set, a missing
        /// data resource completes the read without data instead of reporting an error.
        /// </summary>
        private void ReadData(Uri dataUri, ShapeReaderStatus userState)
        {
            if (dataUri.OriginalString.Contains(";component/"))
            {
                Exception exception = null;
                StreamResourceInfo resource = null;
                try
                {
                    resource = Application.GetResourceStream(dataUri);
                }
                catch (IOException ex)
                {
                    exception = ex;
                }

                if (resource == null || resource.Stream == null || exception != null)
                {
                    if (!userState.IgnoreDataError)
                    {
                        if (exception == null)
                        {
                            exception = new InvalidOperationException(string.Format("The resource \"{0}\" has not been found.", dataUri.OriginalString));
                        }
                    }
                    else
                    {
                        // An implicit .dbf that is missing is not an error: reading completes with
                        // the shape stream alone.
                        exception = null;
                    }

                    this.CompleteReading(userState, exception);
                    return;
                }

                this.CheckComplete(null, userState, resource.Stream, true);
            }
            else
            {
                WebClient client = new WebClient();
                client.OpenReadCompleted += this.ReadDataCompleted;
                dataUri = this.CompleteUri(dataUri);
                // Unlike shape URIs, no default extension is appended to data URIs.
                client.OpenReadAsync(dataUri, userState);
            }
        }

        /// <summary>
        /// Clears the flag first so that a property change during or after this read queues another
        /// one. Without a Layer, nothing is read.
        /// </summary>
        private void StartRead()
        {
            this.invoked = false;

            if (this.Layer != null)
            {
                this.Read();
            }
        }

        /// <summary>
        /// Detaches and disposes the client before processing the result. On a failed download the
        /// stream is null and the error goes on to CheckComplete.
        /// </summary>
        private void ReadShapesCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            WebClient client = sender as WebClient;
            client.OpenReadCompleted -= this.ReadShapesCompleted;
            client.Dispose();

            Stream stream = e.Error == null ? GetStream(e.Result) : null;
            this.CheckComplete(e.Error, e.UserState, stream, false);
        }

        private void ReadDataCompleted(object sender, OpenReadCompletedEventArgs e)
        {
            WebClient client = sender as WebClient;
            client.OpenReadCompleted -= this.ReadDataCompleted;
            client.Dispose();

            // Like ReadShapesCompleted, except that the result is marked as data so CheckComplete
            // stores it as the data stream.
            Stream stream = e.Error == null ? GetStream(e.Result) : null;
            this.CheckComplete(e.Error, e.UserState, stream, true);
        }

        /// <summary>
        /// Runs once for the shape stream and once for each data stream, and decides when reading
        /// can complete. After a failed completion has set ServiceError, later arrivals are
        /// ignored, so a request produces only one completion.
        /// </summary>
        private void CheckComplete(Exception serviceError, object userState, Stream stream, bool data)
        {
            ShapeReaderStatus status = (ShapeReaderStatus)userState;

            if (!status.ServiceError)
            {
                Exception error = serviceError;
                // Data errors are let through this branch only when they are to be ignored, namely
                // for the implicit .dbf lookup.
                if (error == null || (data && status.IgnoreDataError))
                {
                    if (data)
                    {
                        if (error != null && status.IgnoreDataError)
                        {
                            error = null;
                            // A failed implicit .dbf read is dropped, and the read stops waiting
                            // for data, so the shape stream alone completes it.
                            status.CheckData = false;
                        }
                        else
                        {
                            status.DataStream = stream;
                        }
                    }
                    else
                    {
                        status.ShapeStream = stream;
                        // This check runs only when no data URI was given. For a shapefile it
                        // starts the implicit .dbf read and returns; completion then happens when
                        // that read finishes, whether or not the file is found.
                        if (!status.CheckData && this.ResolveSourceType(status.ShapeStream) == ShapeSourceType.ShapeFile)
                        {
                            status.IgnoreDataError = true;
                            this.ResolveShapeData(status);
                            return;
                        }
                    }
                }

                // Completes on any error, or once the shape stream is present and data is either
                // not required or also present. For example, a KML shape with no data URI
                // completes right away, while a shape arriving before its requested data waits.
                if (error != null || (status.ShapeStream != null && (!status.CheckData || status.DataStream != null)))
                {
                    this.CompleteReading(status, error);
                }
            }
        }

        /// <summary>
        /// Derives the .dbf URI from the shape URI, which already has its default extension, so
        /// "maps/world.shp" becomes "maps/world.dbf".
        /// </summary>
        private void ResolveShapeData(ShapeReaderStatus status)
        {
            string stringUri = MapShapeReader.ReplaceExtension(status.Uri.OriginalString, ".dbf");
            Uri uri = new Uri(stringUri, UriKind.RelativeOrAbsolute);
            this.ReadData(uri, status);
        }

        /// <summary>
        /// Relative URIs are combined with BaseAddress; if that fails, the relative URI is returned
        /// unchanged.
        /// </summary>
        private Uri CompleteUri(Uri uri)
        {
            if (!uri.IsAbsoluteUri)
            {
                Uri baseAddress = this.BaseAddress;
                Uri absoluteUri;
                if (Uri.TryCreate(baseAddress, uri, out absoluteUri))
                {
                    return absoluteUri;
                }
            }

            return uri;
        }

        /// <summary>
        /// On success, the streams are parsed and disposed, and the items go to the preview
        /// handlers before they are added to the layer. On error, ServiceError is set, the preview
        /// event gets null items, and nothing is added. The completed event is raised in both
        /// cases.
        /// </summary>
        private void CompleteReading(ShapeReaderStatus status, Exception error)
        {
            if (error == null)
            {
                List<FrameworkElement> items;
                using (status.ShapeStream)
                {
                    using (status.DataStream)
                    {
                        items = this.ReadShapeFileByType(status);
                    }
                }

                PreviewReadShapesCompletedEventArgs args = new PreviewReadShapesCompletedEventArgs(error, items);
                this.OnPreviewReadCompleted(args);

                this.AddItemsToLayer(error, items);
            }
            else
            {
                status.ServiceError = true;
                PreviewReadShapesCompletedEventArgs args = new PreviewReadShapesCompletedEventArgs(error, null);
                this.OnPreviewReadCompleted(args);
            }

            ReadShapesCompletedEventArgs completedArgs = new ReadShapesCompletedEventArgs(error);
            this.OnReadCompleted(completedArgs);
        }

        private List<FrameworkElement> ReadShapeFileByType(ShapeReaderStatus status)
        {
            List<FrameworkElement> result = null;
            // The type is resolved again from the stream, which ResolveSourceType left at position
            // 0, so the parser starts at the beginning.
            ShapeSourceType type = this.ResolveSourceType(status.ShapeStream);
            switch (type)
            {
                case ShapeSourceType.Kml:
                    result = KmlReader.Read(status.ShapeStream, this.ExtendedPropertySet, this.PointTemplate);
                    break;
                case ShapeSourceType.ShapeFile:
                    ShapeFileReaderParameters parameters = new ShapeFileReaderParameters()
                    {
                        ShapeStream = status.ShapeStream,
                        DbfStream = status.DataStream,
                        ExtendedPropertySet = this.ExtendedPropertySet,
                        CoordinateConverter = this.CoordinateConverter,
                        PointDataTemplate = this.PointTemplate
                    };
                    result = ShapeFileReader.Read(parameters);
                    break;
            }
            // For any type other than Kml and ShapeFile, the result stays null, but the streams
            // are still closed.
            status.CloseStreams();
            return result;
        }

        /// <summary>
        /// With SourceType set to Auto, the first four bytes are read and the stream is sought back
        /// to 0, so the stream must support seeking. Any other setting is returned without reading
        /// the stream, and that setting alone decides whether the implicit .dbf lookup happens.
        /// </summary>
        private ShapeSourceType ResolveSourceType(Stream stream)
        {
            if (this.SourceType == ShapeSourceType.Auto)
            {
                EndianBinaryReader reader = new EndianBinaryReader(stream);
                int code = reader.ReadBigEndianInt32();
                reader.BaseStream.Seek(0, SeekOrigin.Begin);
                if (code == ExpectedShapeFileCode)
                {
                    return ShapeSourceType.ShapeFile;
                }

                return ShapeSourceType.Kml;
            }

            return this.SourceType;
        }

        /// <summary>
        /// Per-read state shared by the shape callback and the data callback. CheckData means a
        /// data stream must arrive before completion; IgnoreDataError marks the implicit .dbf
        /// lookup; ServiceError blocks further processing after a failure.
        /// </summary>
        private class ShapeReaderStatus
        {
            internal ShapeReaderStatus(Uri uri, bool availableData)
            {
                this.Uri = uri;
                this.CheckData = availableData;
            }

            internal Uri Uri { get; private set; }

            internal bool ServiceError { get; set; }

            internal bool CheckData { get; set; }

            internal bool IgnoreDataError { get; set; }

            internal Stream ShapeStream { get; set; }

            internal Stream DataStream { get; set; }

            /// <summary>
            /// Closes whichever streams were received; either one can be null when the read
            /// completed without it.
            /// </summary>
            internal void CloseStreams()
            {
                if (this.ShapeStream != null)
                {
                    this.ShapeStream.Close();
                }

                if (this.DataStream != null)
                {
                    this.DataStream.Close();
                }
            }
        }
    }
}
