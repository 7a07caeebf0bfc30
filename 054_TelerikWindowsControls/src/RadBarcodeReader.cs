using System;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Barcode;
using Telerik.Windows.Controls.Barcode.CodeTypes.BarcodeReader;
using System.IO;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Implements the RadBarcodeReader control.
    /// Control that demonstrates how to work with reading 2D barcodes.
    /// </summary>
    [TemplatePart(Name = "PART_RadBarcodeReader", Type = typeof(Grid))]
    [TelerikToolboxCategory(ControlCategory.Visualization)]
    public class RadBarcodeReader : Control
    {
        /// <summary>
        /// the dependency property for the open button's text
        /// </summary>
        public static readonly DependencyProperty OpenButtonTextProperty = DependencyProperty.Register(
            "OpenButtonText", 
            typeof(string), 
            typeof(RadBarcodeReader), 
            new PropertyMetadata(null, OpenTextChanged));

        /// <summary>
        /// the dependency property for the decode button's text
        /// </summary>
        public static readonly DependencyProperty DecodeButtonTextProperty = DependencyProperty.Register(
            "DecodeButtonText", 
            typeof(string), 
            typeof(RadBarcodeReader), 
            new PropertyMetadata(null, DecodeTextChanged));

        /// <summary>
        /// the dependency proerty for the result text
        /// </summary>
        public static readonly DependencyProperty ResultTextProperty = DependencyProperty.Register("ResultText", typeof(string), typeof(RadBarcodeReader), new PropertyMetadata(null, ResultTextChanged));

        /// <summary>
        /// initializes the static instance of the RadBarcodeReader class
        /// </summary>
        static RadBarcodeReader()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodeReader), new FrameworkPropertyMetadata(typeof(RadBarcodeReader)));
        }

        /// <summary>
        /// Initializes a new instance of RadBarcodeReader type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodeReader type.")]
        public RadBarcodeReader()
        {
            this.DefaultStyleKey = typeof(RadBarcodeReader);            
        }

        /// <summary>
        /// Gets or sets the OpenButtonText
        /// </summary>
        [Description("Gets or sets the OpenButtonText")]
        public string OpenButtonText
        {
            get
            {
                return (string)this.GetValue(OpenButtonTextProperty);
            }

            set
            {
                this.SetValue(OpenButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DecodeButtonText
        /// </summary>
        [Description("Gets or sets the DecodeButtonText")]
        public string DecodeButtonText
        {
            get
            {
                return (string)this.GetValue(DecodeButtonTextProperty);
            }

            set
            {
                this.SetValue(DecodeButtonTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ResultText
        /// </summary>
        [Description("Gets or sets the ResultText")]
        public string ResultText
        {
            get
            {
                return (string)this.GetValue(ResultTextProperty);
            }

            set
            {
                this.SetValue(ResultTextProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DefaultReaderContainer
        /// </summary>
        private Grid DefaultReaderContainer
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the OpenButton
        /// </summary>
        private RadButton OpenButton
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the DecodeButton
        /// </summary>
        private RadButton DecodeButton
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the ReaderResult
        /// </summary>
        private TextBlock ReaderResult
        {
            get;
            set;
        }
        
        /// <summary>
        /// Gets or sets the Decoder
        /// </summary>
        private Decoder1D Decoder
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the imgsource that will be decoded
        /// </summary>
        private BitmapSource ImageSource
        {
            get;
            set;
        }
        
        /// <summary>
        /// Occurs when the template is applied.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            this.InitializeTemplateElementAccessors();
            this.InitializeValues();
        }

        /// <summary>
        /// Implements the template parts sending by string.
        /// </summary>
        internal void InitializeTemplateElementAccessors()
        {
            // The named buttons and result block are resolved inside the template Grid. Any one of
            // them may be missing, and each later use checks for null.
            DependencyObject barContainer = this.GetTemplateChild("PART_RadBarcodeReader");
            if (barContainer != null)
            {
                this.DefaultReaderContainer = barContainer as Grid;
                this.OpenButton = this.DefaultReaderContainer.FindName("OpenButton") as RadButton;
                this.DecodeButton = this.DefaultReaderContainer.FindName("DecodeButton") as RadButton;
                this.ReaderResult = this.DefaultReaderContainer.FindName("ReaderResult") as TextBlock;

                if (this.OpenButton != null)
                {
                    // Handlers are added each time the template is applied.
                    this.OpenButton.Click += new RoutedEventHandler(this.OpenClicked);
                }

                if (this.DecodeButton != null)
                {
                    this.DecodeButton.Click += new RoutedEventHandler(this.DecodeClicked);
                }
            }
        }

        /// <summary>
        /// initializes the values fo the control
        /// </summary>
        internal void InitializeValues()
        {
            // Texts set before the template existed could not reach the buttons through the change
            // callbacks, so they are copied here. Null or empty text leaves the template's own
            // content.
            if (this.OpenButton != null && !string.IsNullOrEmpty(this.OpenButtonText))
            {
                this.OpenButton.Content = this.OpenButtonText;
            }

            if (this.DecodeButton != null && !string.IsNullOrEmpty(this.DecodeButtonText))
            {
                this.DecodeButton.Content = this.DecodeButtonText;
            }

            // Default size is 400x120, applied only when no explicit Width or Height was set.
            if (double.IsNaN(this.Width))
            {
                this.Width = 400;
            }

            if (double.IsNaN(this.Height))
            {
                this.Height = 120;
            }
        }

        /// <summary>
        /// clbk for the open text changed
        /// </summary>
        /// <param name="source">the source of the property change</param>
        /// <param name="eventArgs">the args for the event</param>
        protected static void OpenTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Before the template is applied, OpenButton is null and the text is only stored.
            // InitializeValues applies it later.
            RadBarcodeReader barReader = source as RadBarcodeReader;
            if (barReader.OpenButton != null)
            {
                barReader.OpenButton.Content = barReader.OpenButtonText;
            }
        }

        /// <summary>
        /// clbk for the decodetext changed
        /// </summary>
        /// <param name="source">the source of the property change</param>
        /// <param name="eventArgs">the args for the event</param>
        protected static void DecodeTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadBarcodeReader barReader = source as RadBarcodeReader;
            if (barReader.DecodeButton != null)
            {
                barReader.DecodeButton.Content = barReader.DecodeButtonText;
            }
        }

        /// <summary>
        /// clbk for the resulttext changed
        /// </summary>
        /// <param name="source">the source of the property change</param>
        /// <param name="eventArgs">the args for the event</param>
        protected static void ResultTextChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            RadBarcodeReader reader = source as RadBarcodeReader;

            // A ResultText set before the template is applied is not pushed into the TextBlock
            // later, because InitializeValues does not copy it.
            if (reader.ReaderResult != null)
            {
                reader.ReaderResult.Text = reader.ResultText;
            }
        }

        /// <summary>
        /// Raises the <see cref="E:System.Windows.FrameworkElement.Initialized" /> event. This method is invoked whenever <see cref="P:System.Windows.FrameworkElement.IsInitialized" /> is set to true internally.
        /// </summary>
        /// <param name="e">The <see cref="T:System.Windows.RoutedEventArgs" /> that contains the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeReader));
        }

        /// <summary>
        /// Returns class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> implementations for the Silverlight automation infrastructure.
        /// </summary>
        /// <returns>
        /// The class-specific <see cref="T:System.Windows.Automation.Peers.AutomationPeer" /> subclass to return.
        /// </returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new RadBarcodeReaderAutomationPeer(this);
        }

        /// <summary>
        /// launches the decoding, if the image source isn't empty
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">the arguments of the event</param>
        private void DecodeClicked(object sender, RoutedEventArgs e)
        {
            // A new decoder is created per click. Nothing happens until an image has been opened,
            // so clicking Decode first leaves the result unchanged.
            BarcodeDecoder Decoder = new BarcodeDecoder();
            if (this.ImageSource != null)
            {
                Decoder.ImageSource = this.ImageSource;
                Decoder.DecodingComplete += new EventHandler<DecodingEventArgs>(this.Decoder_DecodingComplete);

                Decoder.StartDecoding();
            }
        }

        /// <summary>
        /// clbk of the decoding completion
        /// </summary>
        /// <param name="sender">the sender of the event</param>
        /// <param name="e">the event's arguments</param>
        private void Decoder_DecodingComplete(object sender, DecodingEventArgs e)
        {
            // An empty error message means success. Success shows the code type and decoded text
            // on two lines, and any error message replaces the result text instead.
            if (string.IsNullOrEmpty(e.ErrorMessage))
            {
                this.ResultText = string.Format("Code type: {0}\r\nDecoded text: {1}", e.CodeType, e.Result);
            }
            else
            {
                this.ResultText = e.ErrorMessage;
            }

        }

        /// <summary>
        /// clbk for clicking the open button
        /// </summary>
        /// <param name="sender">orig sender</param>
        /// <param name="e">events args</param>
        private void OpenClicked(object sender, RoutedEventArgs e)
        {
            OpenFileDialog FileDlg = new OpenFileDialog();

            //OpenDlg Filter for Image Files
            try
            {
                // A failure while setting the filter is shown in the result block, and the dialog
                // still opens.
                FileDlg.Filter = "Image Files (*.png, *.jpg)|*.png;*.jpg";
            }
            catch (Exception ex)
            {
                if (this.ReaderResult != null)
                {
                    this.ReaderResult.Text = ex.Message;
                }
            }            

            if (FileDlg.ShowDialog() == true)
            {
                // Get the selected file stream
                FileStream fStream = (FileStream)FileDlg.OpenFile();
                // Empty files are ignored, so the previously opened image, if any, stays as the
                // decode source.
                if (fStream != null && fStream.Length > 0L)
                {
                    BitmapImage bitmapImage = new BitmapImage();
                    bitmapImage.BeginInit();
                    // The open file stream is handed to BitmapImage as its source. The decoded
                    // bitmap becomes the input for the next Decode click.
                    bitmapImage.StreamSource = fStream;
                    bitmapImage.EndInit();
                    this.ImageSource = bitmapImage;
                }
            }
        }
    }
}
