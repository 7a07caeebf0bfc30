/*
 * Holds a map point read from KML, with an optional icon, a text label and a balloon tooltip, and
 * scales the icon once its rendered size is known. The icon string is turned into a BitmapImage
 * only when ImageSource is first read, and that read also makes the image visible. AttachEvents
 * and DetachEvents must be called with the same container. The container's SizeChanged handler
 * finds the PART_Image child and subscribes to its SizeChanged. That handler replaces the identity
 * ImageTransform with a centered ScaleTransform and then queues a HotSpot notification. The
 * ToolTip is built once from BalloonData and BalloonStyle and then reused.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    public class KmlPointData : PointData
    {
        /// <summary>
        /// Name of the template part searched for in the container to reach the icon's Image; it is
        /// also written into the default hot spot string.
        /// </summary>
        internal const string ImagePartName = "PART_Image";

        private string icon;
        /// <summary>
        /// True once ImageSizeChanged has been subscribed on the Image, which tells DetachEvents to
        /// look the Image up again and unsubscribe.
        /// </summary>
        private bool imageSizeChangedAttached;

        /// <summary>
        /// Cache for the decoded icon; null means ImageSource will try to build it again from icon
        /// on its next read.
        /// </summary>
        private BitmapImage imageSource;
        private Transform imageTransform;

        private bool presenterSizeChangedAttached;
        private ToolTip toolTip;        
        private string text;

        public KmlPointData()
        {
            // With a scale of 1.0, AttachEvents subscribes nothing and the identity transform
            // stays in place.
            this.ImageScale = 1.0;
            this.ImageVisibility = Visibility.Collapsed;
            this.HotSpot = CreateDefaultHotSpot();
        }

        public object BalloonData { get; set; }

        public BalloonStyleData BalloonStyle { get; set; }

        public string HotSpot { get; set; }

        public string Icon
        {
            get
            {
                return this.icon;
            }
            set
            {
                // Dropping the cached image means the next ImageSource read builds a BitmapImage
                // from the new icon value.
                this.imageSource = null;

                this.icon = value;
                if (string.IsNullOrEmpty(this.icon))
                {
                    this.ImageVisibility = Visibility.Collapsed;
                }

                this.OnPropertyChanged("Icon");
            }
        }

        public double ImageScale { get; set; }

        public BitmapImage ImageSource
        {
            get
            {
                Uri imageUri;
                // The BitmapImage is built only when nothing is cached, the icon is non-empty and
                // parses as a relative or absolute Uri; otherwise the cached value, or null, is
                // returned and visibility is left as it was.
                if (this.imageSource == null && !string.IsNullOrEmpty(this.icon) && Uri.TryCreate(this.icon, UriKind.RelativeOrAbsolute, out imageUri))
                {
                    this.imageSource = new BitmapImage(imageUri);
                    this.ImageVisibility = Visibility.Visible;
                    this.OnPropertyChanged("ImageVisibility");
                }
                return this.imageSource;
            }
        }

        public Transform ImageTransform
        {
            get
            {
                if (this.imageTransform == null)
                {
                    this.imageTransform = new MatrixTransform()
                    {
                        Matrix = Matrix.Identity
                    };
                }
                return this.imageTransform;
            }
        }

        public Visibility ImageVisibility
        {
            get;
            private set;
        }

        public string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                this.text = value;
                this.OnPropertyChanged("Text");
            }
        }

        public ToolTip ToolTip
        {
            get
            {
                // Built at most once, and only when both BalloonData and BalloonStyle are set, so
                // later changes to either do not affect an existing tooltip.
                if (this.toolTip == null && this.BalloonData != null && this.BalloonStyle != null)
                {
                    object dataToDisplay = this.BalloonData;

                    XElement xElementData = this.BalloonData as XElement;
                    if (xElementData != null)
                    {
                        // XML extended data is converted for display; any other object is used as
                        // the balloon content as it is.
                        dataToDisplay = BalloonStyleData.TransformExtendedData(xElementData);
                    }
                    var balloon = new Balloon()
                    {
                        Background = new SolidColorBrush(this.BalloonStyle.Background),
                        Content = dataToDisplay,
                        ContentTemplate = this.BalloonStyle.Template
                    };
                    // The transparent, zero-padding ToolTip leaves only the styled balloon
                    // visible.
                    this.toolTip = new ToolTip()
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        Content = balloon,
                        Padding = new Thickness(0.0)
                    };
                }
                return this.toolTip;
            }
        }

        internal static string CreateDefaultHotSpot()
        {
            // The invariant culture keeps 0.5 written with a dot, giving "0.5, Fraction, 0.5,
            // Fraction, PART_Image, Kml", which is the icon's center in fractions of the
            // PART_Image element.
            string hotspot = string.Format(CultureInfo.InvariantCulture, "{0}, {1}, {2}, {3}, {4}, {5}", 0.5, HotSpotUnit.Fraction, 0.5, HotSpotUnit.Fraction, ImagePartName, HotspotCoordinateSystem.Kml);
            return hotspot;
        }

        internal void AttachEvents(FrameworkElement container)
        {
            // Reading ImageSource here may load the icon. Scaling work is hooked up only when
            // there is a scale other than 1.0 and an image to apply it to.
            if (this.ImageScale != 1.0 && this.ImageSource != null)
            {
                container.SizeChanged += this.ContentPresenterSizeChanged;
                this.presenterSizeChangedAttached = true;
            }
        }

        internal void DetachEvents(FrameworkElement container)
        {
            if (this.presenterSizeChangedAttached)
            {
                container.SizeChanged -= this.ContentPresenterSizeChanged;
                if (this.imageSizeChangedAttached)
                {
                    Image image = container.GetChildByName(ImagePartName) as Image;
                    if (image != null)
                    {
                        image.SizeChanged -= this.ImageSizeChanged;
                    }
                }
            }
        }

        private void ContentPresenterSizeChanged(object sender, SizeChangedEventArgs e)
        {
            FrameworkElement presenter = sender as FrameworkElement;
            if (presenter != null)
            {
                // Any existing subscription is removed before adding one, so repeated container
                // resizes do not stack handlers on the Image.
                presenter.SizeChanged -= this.ImageSizeChanged;
                Image image = presenter.GetChildByName(ImagePartName) as Image;
                if (image != null)
                {
                    this.imageSizeChangedAttached = true;
                    image.SizeChanged += this.ImageSizeChanged;
                }
            }
        }

        private void ImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            Image image = sender as Image;
            if (image != null)
            {
                // The handler removes itself, so the scale transform is computed from the first
                // size the image reports after being hooked.
                image.SizeChanged -= this.ImageSizeChanged;

                this.SetImageTransform(e.NewSize);
                // The HotSpot notification is queued on the dispatcher rather than raised inline,
                // so listeners run after this handler has returned.
                image.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.OnPropertyChanged("HotSpot");
                }));
            }
        }

        private void SetImageTransform(Size size)
        {
            Point center;
            center = default(Point);
            
            // An empty size falls back to the bitmap's pixel dimensions, and with no bitmap the
            // center stays at (0,0); for example, a 40x30 image gives a center of (20,15), around
            // which ImageScale is applied on both axes.
            if (size.IsEmpty)
            {
                if (this.imageSource != null)
                {
                    center = new Point(this.imageSource.PixelWidth / 2.0, this.imageSource.PixelHeight / 2.0);
                }
            }
            else
            {
                center = new Point(size.Width / 2, size.Height / 2);
            }
            
            this.imageTransform = new ScaleTransform()
            {
                CenterX = center.X,
                CenterY = center.Y,
                ScaleX = this.ImageScale,
                ScaleY = this.ImageScale
            };
            this.OnPropertyChanged("ImageTransform");
        }
    }
}
