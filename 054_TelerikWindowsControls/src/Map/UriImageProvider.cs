using System;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This class serves as a generic wrapper around different image providing webservices.
    /// </summary>
    public class UriImageProvider : ImageProvider, ICloneable
    {
        /// <summary>
        /// MercatorProjection instance - will be used as SpatialReference
        /// </summary>
        private MercatorProjection projection = new MercatorProjection();

        /// <summary>
        /// Initializes a new instance of the <see cref="UriImageProvider" /> class.
        /// </summary>
        public UriImageProvider()
        {
            var uriSource = new UriImageSource();
            // The provider always holds exactly one UriImageSource. SetupImageSource relies on
            // this by copying into a one-element array.
            MapSources.Add(uriSource.UniqueId, uriSource);
        }

        /// <summary>
        /// Gets or sets the BaseAddress.
        /// </summary>
        /// <value>The base address.</value>
        public Uri BaseAddress
        {
            get { return (Uri)GetValue(BaseAddressProperty); }
            set { SetValue(BaseAddressProperty, value); }
        }

        /// <summary>
        /// Gets the SpatialReference.
        /// </summary>
        /// <value>The spatial reference.</value>
        public override ISpatialReference SpatialReference
        {
            get
            {
                return this.projection;
            }
        }

        /// <summary>
        /// Gets or sets the uri.
        /// </summary>
        /// <value></value>
        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }



        /// <summary>
        /// Gets or sets a custom Numeric format for the zoom property of the Uri format.
        /// By default each zoom level is represented by an integer number.
        /// With the ZoomNumericFormat property, this could be changed. For example, to the zoom levels 10,11,12 to
        /// be represented as 10, 10.5 and 11. In this case you need to set the ZoomNumericFormat to "0.0".
        /// Setting this property to null or String.Empty will remove any custom format and make each zoom 
        /// level to be represented by an integer number.
        /// See more information on <see cref="http://msdn.microsoft.com/en-us/library/0c899ak8.aspx"/>
        /// </summary>
        /// <value></value>
        public string ZoomNumericFormat
        {
            get { return (string)GetValue(ZoomNumericFormatProperty); }
            set { SetValue(ZoomNumericFormatProperty, value); }
        }

        public object Clone()
        {
            // Setting Uri and BaseAddress on the clone runs UriChanged, so the clone's own source
            // is configured before the current source and parameters are inherited.
            UriImageProvider clone = new UriImageProvider() { ZoomNumericFormat = this.ZoomNumericFormat, BaseAddress = this.BaseAddress, Uri = this.Uri };
            base.InheritCurrentSource(clone);
            base.InheritParameters(clone);
            return clone;
        }
        private static void UriChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var img = source as UriImageProvider;
            if (img != null)
            {
                var newUri = img.Uri;
                img.SetupImageSource(newUri, img.ZoomNumericFormat);
            }
        }
        private static void ZoomNumericFormatChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var img = source as UriImageProvider;
            if (img != null)
            {
                // The new value is taken from the event arguments, because it is the format that
                // has just changed.
                var newFormat = eventArgs.NewValue as string;
                img.SetupImageSource(img.Uri, newFormat);
            }
        }
        /// <summary>
        /// Turns a relative Uri into an absolute one, based on the BaseAddress property.
        /// If the URI is already absolute, its value remains unchanged.
        /// </summary>
        /// <param name="uri"></param>
        /// <returns></returns>
        Uri CompleteUri(Uri uri)
        {
            // Check to see if the uri is relative.
            if (!uri.IsAbsoluteUri)
            {
                Uri baseUri = BaseAddress;
                Uri completedUri;
                // If BaseAddress is null, or the two cannot be combined, the relative uri is
                // returned unchanged.
                if (Uri.TryCreate(baseUri, uri, out completedUri))
                {
                    return completedUri;
                }
            }

            return uri;
        }

        private void SetupImageSource(Uri newUri, string zoomNumericFormat)
        {
            IMapSource[] mapSources = new IMapSource[1];
            // CopyTo throws if MapSources holds more than one entry, because the array has room
            // for only one.
            MapSources.Values.CopyTo(mapSources, 0);


            UriImageSource imageSource = mapSources[0] as UriImageSource;
            if (imageSource != null && newUri != null)
            {
                Uri uri = newUri;
                // Pack component paths such as "/Assembly;component/img.png" are left relative and
                // are not joined to BaseAddress.
                if (!newUri.OriginalString.Contains(";component/"))
                {
                    uri = CompleteUri(newUri);
                }
                // Setting Uri raises ImageSourceChanged, so the format is assigned first.
                imageSource.ZoomNumericFormat = zoomNumericFormat;

                imageSource.Uri = uri;
            }
        }
        /// <summary>
        /// Identifies the BaseAddress dependency property.
        /// </summary>
        public static readonly DependencyProperty BaseAddressProperty = DependencyProperty.Register("BaseAddress",
        typeof(Uri), typeof(UriImageProvider), new PropertyMetadata(null, UriChanged));

        /// <summary>
        /// Identifies the Uri dependency property.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri",
            typeof(Uri), typeof(UriImageProvider), new PropertyMetadata(null, UriChanged));

        /// <summary>
        /// Identifies the ZoomNumericFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomNumericFormatProperty = DependencyProperty.Register("ZoomNumericFormat",
            typeof(string), typeof(UriImageProvider), new PropertyMetadata(null, ZoomNumericFormatChanged));
    }
}
