/*
 * A templated control that shows an optional image and text at a map position, with an optional
 * tooltip balloon. The ImageSource, ImageScale and Text properties feed the template parts
 * PART_Image and PART_Text. Values set before the template exists are copied over in
 * OnApplyTemplate, and later changes go through the change handlers. Image scaling is a
 * ScaleTransform centered on the image's middle, taken from its laid-out size or, when there is
 * none, from the bitmap's pixel size. A change to the image size or a new hot spot asks the
 * enclosing InformationLayer to arrange the pin again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml.Linq;
namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a pin point on the map.
    /// </summary>
    [TemplatePart(Name = MapPinPoint.ImagePartName, Type = typeof(Image))]
    [TemplatePart(Name = MapPinPoint.TextPartName, Type = typeof(TextBlock))]
    public class MapPinPoint : Control, IExtendedData
    {
        /// <summary>
        /// Identifies the ExtendedData dependency property.
        /// </summary>
        public static readonly DependencyProperty ExtendedDataProperty;

        /// <summary>
        /// Identifies the ImageScale dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageScaleProperty;

        /// <summary>
        /// Identifies the ImageSource dependency property.
        /// </summary>
        public static readonly DependencyProperty ImageSourceProperty;

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty;

        private const string ImagePartName = "PART_Image";
        private const string TextPartName = "PART_Text";
        /// <summary>
        /// A plain field, not a dependency property; the tooltip is built only inside the
        /// BalloonData setter.
        /// </summary>
        private object balloonData;

        static MapPinPoint()
        {
            ExtendedDataProperty = DependencyProperty.Register("ExtendedData", typeof(ExtendedData), typeof(MapPinPoint), null);
            // The default scale of 1.0 leaves the image at its natural size.
            ImageScaleProperty = DependencyProperty.Register("ImageScale", typeof(double), typeof(MapPinPoint), new PropertyMetadata(1.0, new PropertyChangedCallback(ImageScaleChangedHandler)));
            ImageSourceProperty = DependencyProperty.Register("ImageSource", typeof(ImageSource), typeof(MapPinPoint), new PropertyMetadata(new PropertyChangedCallback(ImageSourceChangedHandler)));
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(MapPinPoint), new PropertyMetadata(new PropertyChangedCallback(TextChangedHandler)));
            DefaultStyleKeyProperty.OverrideMetadata(typeof(MapPinPoint), new FrameworkPropertyMetadata(typeof(MapPinPoint)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MapPinPoint"/> class.
        /// </summary>
        public MapPinPoint()
        {
            HotSpot hotSpot = new HotSpot { ElementName = ImagePartName };
            // The pin's hot spot is set to the image part, so the pin is positioned by that
            // element. SetCurrentValue changes the value without replacing its source.
            this.SetCurrentValue(MapLayer.HotSpotProperty, hotSpot);
        }

        /// <summary>
        /// Gets or sets the value of the <see cref="ExtendedData"/> attached property. Typically, can contain Xml information.
        /// </summary>
        /// <value>The extended data.</value>
        public ExtendedData ExtendedData
        {
            get
            {
                return (ExtendedData)this.GetValue(ExtendedDataProperty);
            }

            set
            {
                this.SetValue(ExtendedDataProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the balloon data value for the shape that will be used in the content of the tooltip.
        /// </summary>
        public object BalloonData
        {
            get
            {
                return this.balloonData;
            }

            set
            {
                this.balloonData = value;
                // The tooltip is built only if BalloonStyle is already set when BalloonData is
                // assigned. Setting BalloonStyle later builds nothing, and assigning null leaves
                // any existing tooltip in place.
                if (this.balloonData != null && this.BalloonStyle != null)
                {
                    object content = this.balloonData;
                    // XML content is passed through BalloonStyle.TransformExtendedData; any other
                    // object becomes the balloon content as it is.
                    XElement element = this.balloonData as XElement;
                    if (element != null)
                    {
                        content = BalloonStyle.TransformExtendedData(element);
                    }

                    Balloon balloon = new Balloon 
                    {
                        Background = new SolidColorBrush(this.BalloonStyle.Background),
                        Content = content,
                        ContentTemplate = this.BalloonStyle.Template
                    };

                    // The tooltip is transparent and has no padding, so only the balloon's own
                    // background and frame show.
                    ToolTip tooltip = new ToolTip 
                    {
                        Background = new SolidColorBrush(Colors.Transparent),
                        Content = balloon,
                        Padding = new Thickness(0) 
                    };

                    ToolTipService.SetToolTip(this, tooltip);
                }
            }
        }

        /// <summary>
        /// Gets or sets the balloon style used for showing the balloon data in a tooltip.
        /// </summary>
        public BalloonStyle BalloonStyle { get; set; }

        /// <summary>
        /// Gets or sets the image scale factor. Used when displaying the image.
        /// </summary>
        public double ImageScale
        {
            get
            {
                return (double)this.GetValue(ImageScaleProperty);
            }

            set
            {
                this.SetValue(ImageScaleProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the value of the image that is displayed.
        /// </summary>
        public ImageSource ImageSource
        {
            get
            {
                return (ImageSource)this.GetValue(ImageSourceProperty);
            }

            set
            {
                this.SetValue(ImageSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the text that is displayed.
        /// </summary>
        public string Text
        {
            get
            {
                return (string)this.GetValue(TextProperty);
            }

            set
            {
                this.SetValue(TextProperty, value);
            }
        }

        internal FrameworkElement Image
        {
            get
            {
                // Looked up on each access; null before the template is applied or when the
                // template has no part of that name.
                return this.GetTemplateChild(MapPinPoint.ImagePartName) as FrameworkElement;
            }
        }

        private TextBlock TextBlock
        {
            get
            {
                return this.GetTemplateChild(MapPinPoint.TextPartName) as TextBlock;
            }
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code
        /// or internal processes (such as a rebuilding layout pass) call
        /// <see cref="M:FrameworkElement.ApplyTemplate">ApplyTemplate</see>.
        /// In simplest terms, this means the method is called just before a UI element
        /// displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            if (this.Image != null)
            {
                // The part may be any FrameworkElement; source and visibility are set only when it
                // is an Image, but the size handler is attached in both cases.
                Image image = this.Image as Image;
                if (image != null)
                {
                    image.Source = this.ImageSource;
                    // An image with no source is collapsed, so it takes no layout space.
                    this.Image.Visibility = this.ImageSource == null ? Visibility.Collapsed : Visibility.Visible;
                }

                this.Image.SizeChanged += this.ImageSizeChanged;
            }

            if (this.TextBlock != null)
            {
                // Copies text set before the template existed; later changes arrive through
                // OnTextChanged.
                this.TextBlock.Text = this.Text;
            }
        }

        internal void OnHotSpotChanged(HotSpot newHotSpot)
        {
            // A null hot spot is ignored and the pin is not re-arranged.
            if (newHotSpot != null)
            {
                this.Arrange();
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(MapPinPoint));
        }

        private static void ImageScaleChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPinPoint pin = (MapPinPoint)source;
            pin.OnImageScaleChanged((double)eventArgs.NewValue);
        }

        private static void ImageSourceChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPinPoint pin = (MapPinPoint)source;
            pin.OnImageSourceChanged(eventArgs.NewValue as ImageSource);
        }

        private static void TextChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            MapPinPoint pin = (MapPinPoint)source;
            pin.OnTextChanged(eventArgs.NewValue as string);
        }

        private void Arrange()
        {
            // The nearest InformationLayer ancestor places the pin; outside such a layer nothing
            // happens.
            var v = this.GetVisualParent<InformationLayer>();
            if (v != null)
            {
                v.ArrangeItem(this);
            }
        }

        private void ImageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.Image != null)
            {
                Image image = this.Image as Image;
                if (image != null)
                {
                    Point center = new Point();
                    // Size.Empty falls back to half the bitmap's pixel size, for example 32x48
                    // pixels gives the center (16,24). A real size of 40x20 gives (20,10).
                    if (e.NewSize.IsEmpty)
                    {
                        BitmapImage bitmap = image.Source as BitmapImage;
                        if (bitmap != null)
                        {
                            center = new Point(bitmap.PixelWidth / 2.0, bitmap.PixelHeight / 2.0);
                        }
                    }
                    else
                    {
                        center = new Point(e.NewSize.Width / 2, e.NewSize.Height / 2);
                    }

                    // A render transform scales the drawing without changing the layout size, and
                    // each size change replaces the transform with one using the new center.
                    image.RenderTransform = new ScaleTransform 
                    {
                        CenterX = center.X,
                        CenterY = center.Y,
                        ScaleX = this.ImageScale,
                        ScaleY = this.ImageScale
                    };
                }
            }

            // The pin is re-arranged after every image size change, even when the part is not an
            // Image.
            this.Arrange();
        }

        private void OnImageScaleChanged(double newScale)
        {
            if (this.Image != null)
            {
                Image image = this.Image as Image;
                if (image != null)
                {
                    Point center = new Point();
                    // Both actual dimensions are zero before layout. In that case the bitmap size
                    // is used, and a source that is not a BitmapImage leaves the center at (0,0),
                    // so scaling starts from the top-left corner.
                    if (this.Image.ActualHeight == 0 && this.Image.ActualWidth == 0)
                    {
                        BitmapImage bitmap = image.Source as BitmapImage;
                        if (bitmap != null)
                        {
                            center = new Point(bitmap.PixelWidth / 2.0, bitmap.PixelHeight / 2.0);
                        }
                    }
                    else
                    {
                        center = new Point(this.Image.ActualWidth / 2, this.Image.ActualHeight / 2);
                    }

                    image.RenderTransform = new ScaleTransform 
                    {
                        CenterX = center.X,
                        CenterY = center.Y,
                        ScaleX = newScale,
                        ScaleY = newScale
                    };
                }
            }
        }

        private void OnImageSourceChanged(ImageSource newImageSource)
        {
            if (this.Image != null)
            {
                Image image = this.Image as Image;
                if (image != null)
                {
                    image.Source = newImageSource;
                    // Visibility reads ImageSource, which already holds the new value when this
                    // callback runs.
                    this.Image.Visibility = this.ImageSource == null ? Visibility.Collapsed : Visibility.Visible;
                }
            }
        }

        private void OnTextChanged(string newText)
        {
            if (this.TextBlock != null)
            {
                // Before the template is applied TextBlock is null, and OnApplyTemplate copies the
                // text instead.
                this.TextBlock.Text = newText;
            }
        }
    }
}
