/*
 * Renders a PDF417 symbol into a bitmap shown by an Image inside the template grid, rather than
 * drawing Path geometry like the bar-based controls. OnApplyTemplate finds the grid and its Image,
 * builds the encoder matrix through GenerateControlStructure and then subscribes to SizeChanged.
 * Changes to Text, EncodingMode, ErrorCorrectionLevel, Columns or Rows rebuild the matrix and
 * image through one shared handler, but only once the Image has been found. Size changes redraw
 * the bitmap from the existing matrix without re-encoding. GeneratePDF417Image scales matrix cells
 * to the Image size, never below one pixel per cell, plus a two-cell horizontal margin on each
 * side.
 */
using System.Collections.Generic;
using System.ComponentModel;
using PDF417ClassLibrary;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.WriteableBitmapExtensions;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a barcode element containing PDF417 numbers.
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodePDF417 : Control
    {
        /// <summary>
        /// Name under which the template grid is looked up; the Image that receives the bitmap is
        /// searched for inside that grid.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodePDF417";

        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(RadBarcodePDF417), new PropertyMetadata(ControlPropertyChangedHandler));

        /// <summary>
        /// Identifies the EncodingMode dependency property.
        /// </summary>
        public static readonly DependencyProperty EncodingModeProperty =
            DependencyProperty.Register("EncodingMode", typeof(EncodingMode), typeof(RadBarcodePDF417), new PropertyMetadata(ControlPropertyChangedHandler));
        
        /// <summary>
        /// Identifies the ErrorCorrectionLevel dependency property.
        /// </summary>
        public static readonly DependencyProperty ErrorCorrectionLevelProperty =
            DependencyProperty.Register("ErrorCorrectionLevel", typeof(int), typeof(RadBarcodePDF417), new PropertyMetadata(ControlPropertyChangedHandler));

        /// <summary>
        /// Identifies the Columns dependency property.
        /// </summary>
        public static readonly DependencyProperty ColumnsProperty =
            DependencyProperty.Register("Columns", typeof(int), typeof(RadBarcodePDF417), new PropertyMetadata(ControlPropertyChangedHandler));

        /// <summary>
        /// Identifies the Rows dependency property.
        /// </summary>
        public static readonly DependencyProperty RowsProperty =
            DependencyProperty.Register("Rows", typeof(int), typeof(RadBarcodePDF417), new PropertyMetadata(ControlPropertyChangedHandler));

        /// <summary>
        /// Colour value handed to DrawFilledRectangle for every set cell of the matrix.
        /// </summary>
        private const int BlackColor = -16777216;
        
        #region ControlProperties

        /// <summary>
        /// Created anew by each GenerateControlStructure call and kept so that SizeChanged can
        /// redraw the bitmap from the same matrix; while it is null, size changes draw nothing.
        /// </summary>
        private PDF417Encoder encoder;

        static RadBarcodePDF417()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodePDF417), new FrameworkPropertyMetadata(typeof(RadBarcodePDF417)));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcodePDF417" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodePDF417 type.")]
        public RadBarcodePDF417()
        {
            this.DefaultStyleKey = typeof(RadBarcodePDF417);
            // Text's registered default is null, so this supplies the sample text 'PDF417'. The
            // change handler fired by that assignment returns early because no Image has been
            // found yet.
            this.CheckDefaultValues();
        }

        /// <summary>
        /// Gets or sets the Text <see cref="string" />.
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
        /// Gets or sets the Columns <see cref="int" />.
        /// </summary>
        [Description("Gets or sets the Columns")]
        public int Columns
        {
            get
            {
                return (int)this.GetValue(ColumnsProperty);
            }
            set
            {
                this.SetValue(ColumnsProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the Rows <see cref="int" />.
        /// </summary>
        [Description("Gets or sets the Rows")]
        public int Rows
        {
            get
            {
                return (int)this.GetValue(RowsProperty);
            }
            set
            {
                this.SetValue(RowsProperty, value);
            }
        }


        /// <summary>
        /// Gets or sets the Mode
        /// </summary>
        [Description("Gets or sets the Mode")]
        public EncodingMode EncodingMode
        {
            get
            {
                    return (EncodingMode)this.GetValue(EncodingModeProperty);
            }
            set
            {
                    this.SetValue(EncodingModeProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ErrorCorrectionLevel
        /// </summary>
        [Description("Gets or sets the ErrorCorrectionLevel")]
        public int ErrorCorrectionLevel
        {
            get
            {
                    return (int)this.GetValue(ErrorCorrectionLevelProperty);
            }
            set
            {
                // Out-of-range levels become 0, e.g. 9 or -1 both store 0. Only assignments
                // through this property are checked; bindings, styles and XAML set the dependency
                // property directly and skip the check.
                if (value < 0 || value > 8)
                {
                    this.SetValue(ErrorCorrectionLevelProperty, 0);
                    return;
                }

                this.SetValue(ErrorCorrectionLevelProperty, value);
            }
        }

        /// <summary>
        /// Both are found in InitializeTemplateElementAccessors and stay null when the template
        /// lacks the grid part; callers of GeneratePDF417Image make sure an Image exists first.
        /// </summary>
        private Grid DefaultBarContainer { get; set; }
        
        private Image PDF417Image { get; set; }

        #endregion

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call ApplyTemplate. In simplest terms, this means the method is called just before a UI element displays in an application.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The parts must be found before GenerateControlStructure can draw, and SizeChanged is
            // hooked afterwards, so resize redraws start from the matrix built here.
            base.OnApplyTemplate();
            this.InitializeTemplateElementAccessors();
            this.GenerateControlStructure();
            this.SizeChanged += new SizeChangedEventHandler(this.RadBarcodePDF417_SizeChanged);
        }

        internal void InitializeTemplateElementAccessors()
        {
            var templatePart = this.GetTemplateChild(DefaultBarcodeGridPartName);
            
            if (templatePart != null)
            {
                this.DefaultBarContainer = templatePart as Grid;
                    // The Image found inside the grid is where GeneratePDF417Image puts each
                    // bitmap; if none is found, ControlPropertyChangedHandler and
                    // GenerateControlStructure do nothing.
                    this.PDF417Image = this.DefaultBarContainer.FindChildByType<Image>();
                }
            }

        /// <summary>
        /// Control property changed handler.
        /// </summary>
        /// <param name="source">RadBarcodePDF417</param>
        /// <param name="eventArgs">DependencyPropertyChangedEventArgs</param>
        protected static void ControlPropertyChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Shared by all five properties. It returns early until the template Image exists, so
            // changes made before the template is applied are picked up only by the build in
            // OnApplyTemplate.
            var barcodeBase = source as RadBarcodePDF417;

            if (barcodeBase.PDF417Image == null)
            {
                return;
            }

            if (barcodeBase.DefaultBarContainer != null)
            {
                barcodeBase.GenerateControlStructure();
            }
        }

        /// <summary>
        /// Measure the content.
        /// </summary>
        /// <param name="availableSize"><see cref="Size"/></param>
        /// <returns><see cref="Size"/></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.PDF417Image != null)
            {
                // An infinite size becomes NaN, which fails the > 0 test in GeneratePDF417Image,
                // so the bitmap falls back to its minimum of TotalColumns + 4 by TotalRows pixels.
                this.PDF417Image.Width = double.IsInfinity(availableSize.Width) ? double.NaN : availableSize.Width;
                this.PDF417Image.Height = double.IsInfinity(availableSize.Height) ? double.NaN : availableSize.Height;
            }

            Size baseSize = base.MeasureOverride(availableSize);
            // Returns the available size where it is finite, so the control claims all the space
            // offered; an unbounded dimension uses the measured content size instead.
            return new Size(
                double.IsInfinity(availableSize.Width) ? baseSize.Width : availableSize.Width,
                double.IsInfinity(availableSize.Height) ? baseSize.Height : availableSize.Height);
        }

        /// <summary>
        /// Called when the initialization is about to end.
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodePDF417));
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadBarcodePDF417AutomationPeer(this);
        }

        private void RadBarcodePDF417_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The encoder exists only after GenerateControlStructure ran with an Image present;
            // resizing then redraws at the new Image size without re-encoding Text.
            if (this.encoder != null)
            {
            this.GeneratePDF417Image();
        }
        }

        private void GenerateControlStructure()
        {
            if (this.PDF417Image != null)
            {
                // A new encoder is built each time, so a change to any of the five properties
                // discards the previous matrix.
                this.encoder = new PDF417Encoder();
                
                // Columns above 30 are capped at 30, values from 1 to 30 pass through, and 0 or
                // negative, the default, gives 3.
                int columnsCount;
                if (this.Columns > 0)
                {
                    if (this.Columns > 30)
                    {
                        columnsCount = 30;
                    }
                    else
            {
                        columnsCount = this.Columns;
            }
                }
                else
              {
                    columnsCount = 3;
                }
                
                // Rows above 90 become 90, 1 and 2 are raised to 3, 3 to 90 pass through, and 0 or
                // negative, the default, gives 2.
                int rowsCount;
                if (this.Rows > 0)
            {
                    if (this.Rows > 90)
                    {
                        rowsCount = 90;
                    }
                    else if (this.Rows < 3)
                    {
                        rowsCount = 3;
                    }
                    else
                    {
                        rowsCount = this.Rows;
                }
            }
                else
                {
                    rowsCount = 2;
            }
                
                // Text, the level and EncodingMode go to the encoder unchanged; only the column
                // and row counts are clamped here. The image is drawn right after, from the matrix
                // this call fills.
                this.encoder.PopulateMatrix(this.Text, this.ErrorCorrectionLevel, this.EncodingMode, columnsCount, rowsCount);

                this.GeneratePDF417Image();
            }
        }

        private void CheckDefaultValues()
        {
            if (this.Text == null)
            {
                this.Text = "PDF417";
        }
        }

        private void GeneratePDF417Image()
        {
            double width;
            // A NaN or zero Image size fails the > 0 test and falls back to the matrix size; the
            // checks below then raise any smaller size to that minimum.
            if (this.PDF417Image.Width > 0)
            {
                width = this.PDF417Image.Width;
        }
            else
        {
                width = this.encoder.TotalColumns + 4;
        }

            double height;
            if (this.PDF417Image.Height > 0)
        {
                height = this.PDF417Image.Height;
        }
            else
        {
                height = this.encoder.TotalRows;
        }

            if (width < this.encoder.TotalColumns + 4)
            {
				width = this.encoder.TotalColumns + 4;
            }

            if (height < this.encoder.TotalRows)
            {
                height = this.encoder.TotalRows;
			}
			
            // Worked example: with 100 matrix columns and a 208-pixel width, each cell is 208 /
            // 104 = 2 pixels wide and shiftX is 4, leaving a two-cell margin on each side. With 30
            // rows and a height of 90, each cell is 3 pixels tall.
            double imgCellSizeX = width / (this.encoder.TotalColumns + 4);
            double imgCellSizeY = height / this.encoder.TotalRows;

            double shiftX = imgCellSizeX * 2;
			
			WriteableBitmap bitmap;
			List<Color> colors = new List<Color>();
			colors.Add(Colors.Red);
			colors.Add(Colors.Blue);
			colors.Add(Colors.Green);
			var palette = new BitmapPalette(colors);
			// Without a PresentationSource, as when the control is not connected to a window, the
			// bitmap gets 100 DPI. Otherwise the DPI follows the display scale, e.g. an M11 of 1.5
			// gives 144.
			PresentationSource source = PresentationSource.FromVisual(this);
            double horizontalDpi = 100;
            double verticalDpi = 100;

            if (source != null)
            {
				horizontalDpi = 96.0 * source.CompositionTarget.TransformToDevice.M11;
                verticalDpi = 96.0 * source.CompositionTarget.TransformToDevice.M22;
            }

            // Width and height are truncated to whole pixels here, while the cell sizes keep their
            // fractional values.
            bitmap = new WriteableBitmap((int)width, (int)height, horizontalDpi, verticalDpi, System.Windows.Media.PixelFormats.Bgra32, palette);

            // Rows index the first dimension of DataMatrix and columns the second; only true cells
            // are painted.
            for (int y = 0; y < this.encoder.TotalRows; y++)
            {
                for (int x = 0; x < this.encoder.TotalColumns; x++)
                {
                    if (this.encoder.DataMatrix[y, x])
                    {
                        // Casting each edge separately keeps neighbouring cells touching: with a
                        // cell width of 2.5 and ignoring the shift, cell 1 spans 2 to 5 and cell 2
                        // spans 5 to 7.
                        int startX = (int)(x * imgCellSizeX + shiftX);
                        int startY = (int)(y * imgCellSizeY);
                        int endX = (int)(x * imgCellSizeX + imgCellSizeX + shiftX);
                        int endY = (int)(y * imgCellSizeY + imgCellSizeY);

                        bitmap.DrawFilledRectangle(startX, startY, endX, endY, RadBarcodePDF417.BlackColor);
                    }
                }
            }

            // Replacing Source shows the new bitmap; each rebuild or resize allocates a fresh one.
            this.PDF417Image.Source = bitmap;
        }
    }
}
