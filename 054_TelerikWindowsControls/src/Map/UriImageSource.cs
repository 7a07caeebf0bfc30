using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// This class provides an image based data source that can be used as source for a <see cref="RadMap"/>.
    /// By specifying a Uri format inside the Uri property all logic for sending server requests and receiving
    /// respond images is done automatically.
    /// 
    /// The format of the uri could look like this: "http://www.example.com/{zoom}/contents.jpg"
    /// The "{zoom}" part in the uri is a place holder for the current zoom level of the map.
    /// 
    /// Setting the "ZoomNumericFormat" property gives the provider the ability to 
    /// modify the format of the zoom level that will be passed in the current uri.
    /// By default each zoom level is represented by an integer number.
    /// With the ZoomNumericFormat property, this could be changed. For example, to the zoom levels 10,11,12 to
    /// be represented as "10", "10.5" and "11". In this case you need to set the ZoomNumericFormat to "0.0".
    /// 
    /// Setting this property to null or String.Empty will remove any custom format and make each zoom 
    /// level to be represented by an integer number.
    /// See more information on <see href="http://msdn.microsoft.com/en-us/library/0c899ak8.aspx"/>
    /// </summary>
    public class UriImageSource : ImageMapSource
    {
        /// <summary>
        /// Identifies the Uri dependency property.
        /// </summary>
        public static readonly DependencyProperty UriProperty = DependencyProperty.Register("Uri",
            typeof(Uri), typeof(UriImageSource), new PropertyMetadata(null, UriChanged));

        /// <summary>
        /// Identifies the ZoomNumericFormat dependency property.
        /// </summary>
        public static readonly DependencyProperty ZoomNumericFormatProperty = DependencyProperty.Register("ZoomNumericFormat",
            typeof(string), typeof(UriImageSource), new PropertyMetadata(null, UriChanged));

        /// <summary>
        /// Gets or sets the uri.
        /// </summary>
        public Uri Uri
        {
            get { return (Uri)GetValue(UriProperty); }
            set { SetValue(UriProperty, value); }
        }

        /// <summary>
        /// Gets or sets a custom Numeric format for the zoom property of the Uri format.
        /// By default each zoom level is represented by an integer number.
        /// With the ZoomNumericFormat property, this could be changed. For example, to the zoom levels 10,11,12 to
        /// be represented as "10", "10.5" and "11". In this case you need to set the ZoomNumericFormat to "0.0".
        /// Setting this property to null or String.Empty will remove any custom format and make each zoom 
        /// level to be represented by an integer number.
        /// See more information on <see cref="http://msdn.microsoft.com/en-us/library/0c899ak8.aspx"/>
        /// Some example of the ZoomNumericFormatProperty "0", "0.0", "0.00"
        /// </summary>
        /// <value></value>
        public string ZoomNumericFormat
        {
            get { return (string)GetValue(ZoomNumericFormatProperty); }
            set { SetValue(ZoomNumericFormatProperty, value); }
        }

        protected internal override ImageSource GetImageSource(int zoomLevel)
        {
            if (Uri != null)
            {
                // A new ZoomNumericFormat raises ImageSourceChanged like a new Uri, so the image is
                // requested again with it.
                string format = string.IsNullOrEmpty(ZoomNumericFormat) ? "{0}" : "{0:" + ZoomNumericFormat + "}";
                var tempString = this.Uri.OriginalString.Replace("{zoom}", format);
                tempString = string.Format(tempString, zoomLevel);
                BitmapImage image = new BitmapImage(new Uri(tempString, UriKind.RelativeOrAbsolute));
                return image;
            }
            return null;
        }

        private static void UriChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            var uriImageSource = source as UriImageSource;
            if (uriImageSource != null)
            {
                uriImageSource.RaiseImageSourceChanged();
            }
        }
    }
}
