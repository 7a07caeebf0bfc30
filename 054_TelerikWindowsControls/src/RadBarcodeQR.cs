/*
 * Turns the Text and encoding settings into a QR code and paints it as a bitmap into an Image
 * inside the template's Grid part. OnApplyTemplate must first find the Grid and its Image, then
 * GenerateControlStructure builds a fresh QRCode, publishes ActualVersion, sizes the image and
 * paints it. Property changes rebuild the code only once that Image exists, and SizeChanged
 * repaints the existing code. GetContainerDimensions stores the pixel side in qrcodeSize, which
 * MeasureOverride, GenerateControlStructure and GenerateQRImage all rely on.
 */
namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Automation.Peers;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using QRClassLibrary;
    using QRClassLibrary.Modes;
    using Telerik.Windows.Automation.Peers;
    using Telerik.Windows.Controls.WriteableBitmapExtensions;

    /// <summary>
    /// Implements the RadBARCodeControl QR Code control.
    /// QR code is a 2D barcode.
    /// <a href="http://en.wikipedia.org/wiki/QR_Code">QR Code specification on wiki</a>
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory(ControlCategory.Visualization)]
    public class RadBarcodeQR : Control
    {
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeQR";
        /// <summary>
        /// Packed colour value passed to DrawFilledRectangle for every dark module in
        /// GenerateQRImage.
        /// </summary>
        private const int BlackColor = -16777216;

        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register("Geometry", typeof(GeometryGroup), typeof(RadBarcodeQR), new PropertyMetadata());

        /// <summary>
        /// Text and the encoding settings below share ControlPropertyChangedHandler, so changing
        /// any of them rebuilds the whole code once the template has been applied.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register("Mode", typeof(CodeMode), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        public static readonly DependencyProperty VersionProperty = DependencyProperty.Register("Version", typeof(int), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        /// <summary>
        /// Identifies the ActualVersion dependency property.
        /// </summary>
        public static readonly DependencyProperty ActualVersionProperty;

        public static readonly DependencyProperty ErrorCorrectionLevelProperty = DependencyProperty.Register("ErrorCorrectionLevel", typeof(ErrorCorrectionLevel), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        public static readonly DependencyProperty ECIProperty = DependencyProperty.Register("ECI", typeof(ECIMode), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        public static readonly DependencyProperty FNC1Property = DependencyProperty.Register("FNC1", typeof(FNC1Mode), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        public static readonly DependencyProperty ApplicationIndicatorProperty = DependencyProperty.Register("ApplicationIndicator", typeof(string), typeof(RadBarcodeQR), new PropertyMetadata(ControlPropertyChangedHandler));

        /// <summary>
        /// Read-only key with default 0. ActualVersion can only be written through this key, which
        /// happens after each encoding.
        /// </summary>
        private static readonly DependencyPropertyKey ActualVersionPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("ActualVersion", typeof(int), typeof(RadBarcodeQR), new PropertyMetadata(0));
        /// <summary>
        /// Null until the first GenerateControlStructure call. NumberOfModules and
        /// RadBarcodeQR_SizeChanged test it to tell whether anything has been encoded yet.
        /// </summary>
        private QRCode codeInstance;

        /// <summary>
        /// Side length of the painted square in pixels, always a whole multiple of NumberOfModules
        /// once GetContainerDimensions has run. It stays 0 before that, which makes GenerateQRImage
        /// fall back to 100.
        /// </summary>
        private int qrcodeSize;

        /// <summary>
        /// Initializes static members of the <see cref="RadBarcodeQR"/> class.
        /// </summary>
        static RadBarcodeQR()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodeQR), new FrameworkPropertyMetadata(typeof(RadBarcodeQR)));
            // The key's field initializer runs before this static constructor body, so the public
            // identifier can be taken from it here.
            ActualVersionProperty = ActualVersionPropertyKey.DependencyProperty;
        }

        /// <summary>
        /// Initializes a new instance of RadBarcodeQR type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodeQR type.")]
        public RadBarcodeQR()
        {
            this.DefaultStyleKey = typeof(RadBarcodeQR);
            // The defaults are set before any template exists, so the change handler returns early
            // and nothing is encoded until OnApplyTemplate.
            this.CheckDefaultValues();
        }

        /// <summary>
        /// Gets or sets the Text
        /// </summary>
        [Description("Gets or sets the Text")]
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

        /// <summary>
        /// Gets or sets the Mode
        /// </summary>
        [Description("Gets or sets the Mode")]
        public CodeMode Mode
        {
            get
            {
                return (CodeMode)this.GetValue(ModeProperty);
            }

            set
            {
                this.SetValue(ModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Version
        /// </summary>
        [Description("Gets or sets the Version")]
        public int Version
        {
            get
            {
                return (int)this.GetValue(VersionProperty);
            }

            set
            {
                this.SetValue(VersionProperty, value);
            }
        }

        /// <summary>
        /// Gets the actual version of the QR code.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        public int ActualVersion
        {
            get
            {
                return (int)this.GetValue(ActualVersionProperty);
            }

            private set
            {
                // A read-only dependency property can only be set through its key, not through
                // ActualVersionProperty.
                this.SetValue(ActualVersionPropertyKey, value);
            }
        }

        /// <summary>
        /// Gets or sets the ErrorCorrectionLevel
        /// </summary>
        [Description("Gets or sets the ErrorCorrectionLevel")]
        public ErrorCorrectionLevel ErrorCorrectionLevel
        {
            get
            {
                return (ErrorCorrectionLevel)this.GetValue(ErrorCorrectionLevelProperty);
            }

            set
            {
                this.SetValue(ErrorCorrectionLevelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ECI
        /// </summary>
        [Description("Gets or sets the ECI")]
        public ECIMode ECI
        {
            get
            {
                return (ECIMode)this.GetValue(ECIProperty);
            }

            set
            {
                this.SetValue(ECIProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the FNC1
        /// </summary>
        [Description("Gets or sets the FNC1")]
        public FNC1Mode FNC1
        {
            get
            {
                return (FNC1Mode)this.GetValue(FNC1Property);
            }

            set
            {
                this.SetValue(FNC1Property, value);
            }
        }

        /// <summary>
        /// Gets or sets the ApplicationIndicator
        /// </summary>
        [Description("Gets or sets the ApplicationIndicator")]
        public string ApplicationIndicator
        {
            get
            {
                return (string)this.GetValue(ApplicationIndicatorProperty);
            }

            set
            {
                this.SetValue(ApplicationIndicatorProperty, value);
            }
        }

        private Grid DefaultBarContainer { get; set; }

        private Image QRCodeImage { get; set; }

        private int NumberOfModules
        {
            get
            {
                if (this.codeInstance != null)
                {
                    // Module count per side, used both for sizing and as the loop bound over
                    // BinaryMatrix, so the matrix must be at least this large in each dimension.
                    // With a VersionDimension of 21 this gives 29.
                    return this.codeInstance.VersionDimension + 8;
                }

                // Used before any encoding so that early measure passes still get a positive
                // divisor.
                return 21;
            }
        }

        /// <summary>
        /// Template can be a string or UIElement.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.InitializeTemplateElementAccessors();
            // Needs the Image found by the previous call; without it the code is encoded but not
            // painted.
            this.GenerateControlStructure();
            this.SizeChanged += new SizeChangedEventHandler(this.RadBarcodeQR_SizeChanged);
        }

        internal void InitializeTemplateElementAccessors()
        {
            DependencyObject barContainer = this.GetTemplateChild(DefaultBarcodeGridPartName);
            if (barContainer != null)
            {
                this.DefaultBarContainer = barContainer as Grid;
            }

            if (this.DefaultBarContainer != null)
            {
                // Implement template parts sending by string.
                this.QRCodeImage = this.DefaultBarContainer.FindChildByType<Image>();
            }
        }

        protected static void ControlPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // If the property is assigned before ApplyTemplate is called.
            RadBarcodeQR barCode = source as RadBarcodeQR;
            // QRCodeImage is only set by InitializeTemplateElementAccessors, so values assigned
            // before the template is applied are picked up later by OnApplyTemplate instead.
            if (barCode.QRCodeImage == null)
            {
                return;
            }

            // Set generating code on property change, by checking if the template is loaded.
            if (barCode.DefaultBarContainer != null)
            {
                barCode.GenerateControlStructure();
            }
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of Silverlight layout. Classes can override
        /// this method to add any measure pass customization logic.
        /// </summary>
        /// <param name="availableSize">The available size that this object can give to child objects. 
        /// Infinity (Double..::.PositiveInfinity) can be specified as a value to indicate that the object will size to whatever content is available.</param>
        /// <returns>
        /// The size that this object determines it needs during layout, based on its calculations of child object allotted sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // The smaller side is infinite only when both sides are unbounded.
            // GetContainerDimensions then gets 0 by 0, falls back to one pixel per module, and a
            // 21-module code measures as 21 by 21.
            double an = availableSize.Width < availableSize.Height ? availableSize.Width : availableSize.Height;
            double imageSize = this.GetContainerDimensions(double.IsInfinity(an) ? new Size(0, 0) : availableSize);

            if (this.QRCodeImage != null)
            {
                this.QRCodeImage.Width = imageSize;
                this.QRCodeImage.Height = imageSize;
            }

            // The base result is ignored; the returned size depends only on the square computed
            // here.
            base.MeasureOverride(availableSize);
            // The control asks for a square whose side is the smaller available dimension, or the
            // image size when both dimensions are unbounded.
            return double.IsInfinity(an) ? new Size(imageSize, imageSize) : new Size(an, an);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeQR));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadBarcodeQRAutomationPeer(this);
        }

        /// <summary>
        /// Counts how many empty module rows and columns on each side make the grid cover
        /// imageSize. Example: imageSize 100, 21 modules, width 1 needs 40, since 2 × 39 + 21 = 99
        /// is still short and 2 × 40 + 21 = 101 is not. When qrcodeSize came from
        /// GetContainerDimensions, it equals modules times width, so the result is 0. The loop
        /// needs a positive moduleWidth; the caller passes at least 1.
        /// </summary>
        private static int DetermineControlOffset(int imageSize, int modules, int moduleWidth)
        {
            int offsetRowsCols = 0;
            while ((((offsetRowsCols * 2) + modules) * moduleWidth) < imageSize)
            {
                offsetRowsCols++;
            }

            return offsetRowsCols;
        }

        private void RadBarcodeQR_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // generate QR Code Image
            if (this.codeInstance is QRCode)
            {
                // Repaints at the qrcodeSize left by the latest measure or generation pass; it
                // does not re-encode.
                this.GenerateQRImage();
            }
        }

        private void GenerateControlStructure()
        {
            // A new encoder is built on every change from the current property values, so no state
            // carries over from the previous code.
            this.codeInstance = new QRCode(this.Mode, this.Version, this.ErrorCorrectionLevel, this.ECI, this.FNC1, this.ApplicationIndicator);
            this.codeInstance.EncodeData(this.Text);
            this.ActualVersion = this.codeInstance.Version;
            // Before the first layout ActualWidth and ActualHeight are 0, which yields one pixel
            // per module. MeasureOverride and SizeChanged later resize the image.
            double imageSize = this.GetContainerDimensions(new Size(this.ActualWidth, this.ActualHeight));

            if (this.QRCodeImage != null)
            {
                this.QRCodeImage.Width = imageSize;
                this.QRCodeImage.Height = imageSize;
                this.GenerateQRImage();
            }
        }

        private void CheckDefaultValues()
        {
            // Each default applies only while the value is still unset, so values set in markup or
            // code are kept.
            if (this.Text == null)
            {
                this.Text = "QR";
            }

            if (this.ErrorCorrectionLevel == ErrorCorrectionLevel.Unknown)
            {
                this.ErrorCorrectionLevel = ErrorCorrectionLevel.L;
            }

            if (this.ApplicationIndicator == null)
            {
                this.ApplicationIndicator = string.Empty;
            }
        }

        private int GetContainerDimensions(Size availableSize)
        {
            if (this.NumberOfModules > 0)
            {
                // The integer casts and division drop leftover pixels so that every module gets a
                // whole number of pixels. For a 257 by 300 area and 25 modules, 257 / 25 = 10,
                // giving 250.
                int controlMinSize = availableSize.Width < availableSize.Height ? (int)availableSize.Width : (int)availableSize.Height;
                int maxModule = controlMinSize / this.NumberOfModules;
                if (maxModule == 0)
                {
                    // If the smaller side is less than the module count, each module still gets
                    // one pixel, so the image can be larger than the available size.
                    maxModule = 1;
                }

                this.qrcodeSize = maxModule * this.NumberOfModules;
                return this.qrcodeSize;
            }
            return 0;
        }

        private void GenerateQRImage()
        {
            // 100 is used only while qrcodeSize is still 0; DetermineControlOffset then centres
            // the one-pixel modules in it.
            int dimension = this.qrcodeSize > 0 ? this.qrcodeSize : 100;

            // DPI
            WriteableBitmap bitmapCode;
            List<Color> colors = new List<Color>();
            colors.Add(Colors.Red);
            colors.Add(Colors.Blue);
            colors.Add(Colors.Green);
            BitmapPalette mypalette = new BitmapPalette(colors);

            // Get the visual source to determine the DPI
            PresentationSource source = PresentationSource.FromVisual(this);

            double dpiX = 100;
            double dpiY = 100;

            if (source != null)
            {
                // The device transform's scale factors turn 96 into the screen DPI; at a scale of
                // 1.5 this gives 144. The value of 100 stays when the control is not connected to
                // a presentation source.
                dpiX = 96 * source.CompositionTarget.TransformToDevice.M11;
                dpiY = 96 * source.CompositionTarget.TransformToDevice.M22;
            }

            // create writeable bitmap
            bitmapCode = new WriteableBitmap(dimension, dimension, dpiX, dpiY, PixelFormats.Bgra32, mypalette);
            double moduleWidth = 1;
            if (this.qrcodeSize > 0)
            {
                // Integer division of two ints, which is exact here because qrcodeSize is a
                // multiple of NumberOfModules.
                moduleWidth = this.qrcodeSize / this.NumberOfModules;
            }

            int offset = DetermineControlOffset(dimension, this.NumberOfModules, (int)moduleWidth);
            // BinaryMatrix is indexed [row, column], and a true cell is painted as a filled
            // square; false cells are left transparent.
            for (int row = 0; row < this.NumberOfModules; row++)
            {
                for (int columm = 0; columm < this.NumberOfModules; columm++)
                {
                    // check if current cell is one of the modules
                    if (this.codeInstance.BinaryMatrix[row, columm])
                    {
                        // Corners span one module: column 3 with offset 0 and width 10 gives x
                        // from 30 to 40, and likewise for rows.
                        int rectWidthLeft = (columm + offset) * (int)moduleWidth;
                        int rectHeightLeft = (row + offset) * (int)moduleWidth;
                        int rectWidthRight = ((columm + offset) * (int)moduleWidth) + (int)moduleWidth;
                        int rectHeightRight = ((row + offset) * (int)moduleWidth) + (int)moduleWidth;

                        // Settings the full pixels
                        bitmapCode.DrawFilledRectangle(rectWidthLeft, rectHeightLeft, rectWidthRight, rectHeightRight, BlackColor);
                    }
                }
            }

            if (this.QRCodeImage != null)
            {
                // A new bitmap is created on every paint and replaces the previous source.
                this.QRCodeImage.Source = bitmapCode;
            }
        }
    }
}
