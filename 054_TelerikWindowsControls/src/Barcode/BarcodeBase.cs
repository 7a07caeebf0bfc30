using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Barcode {
    /// <summary>
    /// Represents the base class for barcodes presenting information using bars and
    /// spaces of varying widths.
    /// </summary>
    public abstract class BarcodeBase : System.Windows.Controls.Control {
        /// <summary>
        /// Identifies the Text dependency property.
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(BarcodeBase), new PropertyMetadata(string.Empty, new PropertyChangedCallback(TextChangedHandler), null));

        /// <summary>
        /// Identifies the RestrictAspectRatio dependency property.
        /// </summary>
        public static readonly DependencyProperty RestrictAspectRatioProperty =
            DependencyProperty.Register("RestrictAspectRatio", typeof(bool), typeof(BarcodeBase), new PropertyMetadata(false, new PropertyChangedCallback(RestrictAspectRatioChangedHandler), null));

        /// <summary>
        /// Identifies the ShowChecksum dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowChecksumProperty =
            DependencyProperty.Register("ShowChecksum", typeof(bool), typeof(BarcodeBase), new PropertyMetadata(true, new PropertyChangedCallback(ShowChecksumChangedHandler), null));

        /// <summary>
        /// Identifies the RenderChecksum dependency property.
        /// </summary>
        public static readonly DependencyProperty RenderChecksumProperty =
            DependencyProperty.Register("RenderChecksum", typeof(bool), typeof(BarcodeBase), new PropertyMetadata(true, new PropertyChangedCallback(RenderChecksumChangedHandler), null));

        private string checksum;

        private string barCodeEncodedText;

        /// <summary>
        /// Initializes a new instance of the <see cref="BarcodeBase"/> class.
        /// </summary>
        protected BarcodeBase() {
        }

        /// <summary>
        /// Gets or sets a value indicating whether the aspect ratio of the barcode is restricted.
        /// </summary>
        [Description("Gets or sets the RestrictAspectRatio")]
        public bool RestrictAspectRatio {
            get { return (bool)this.GetValue(BarcodeBase.RestrictAspectRatioProperty); }
            set { this.SetValue(BarcodeBase.RestrictAspectRatioProperty, value); }
        }

        /// <summary>
        /// Gets or sets the information that will be represented by the barcode.
        /// </summary>
        [Description("Gets or sets the Text")]
        public string Text {
            get { return (string)this.GetValue(BarcodeBase.TextProperty); }
            set { this.SetValue(BarcodeBase.TextProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether the checksum will be displayed at the end of the text.
        /// </summary>
        [Description("Gets or sets a value that determines whether the checksum will be displayed at the end of the text.")]
        public bool ShowChecksum {
            get { return (bool)this.GetValue(BarcodeBase.ShowChecksumProperty); }
            set { this.SetValue(BarcodeBase.ShowChecksumProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value determining whether if the checksum should be included in the barcode's image.
        /// </summary>
        [Description("Gets or sets a value that determines whether the checksum should be included in the barcode's image.")]
        public bool RenderChecksum {
            get { return (bool)this.GetValue(BarcodeBase.RenderChecksumProperty); }
            set { this.SetValue(BarcodeBase.RenderChecksumProperty, value); }
        }

        /// <summary>
        /// Gets or sets the grid in which the barcode bars are drawn.
        /// </summary>
        internal Grid DefaultBarContainer {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the length of the encoded unit.
        /// </summary>
        internal int EncodedUnitLength {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the checksum of the barcode.
        /// </summary>
        protected string Checksum {
            get {
                return this.checksum;
            }

            set {
                this.checksum = value;
            }
        }

        /// <summary>
        /// Gets or sets the encoded text of the barcode.
        /// </summary>
        protected string BarcodeEncodedText {
            get {
                return this.barCodeEncodedText;
            }

            set {
                this.barCodeEncodedText = value;
            }
        }

        /// <summary>
        /// Applies the control template and draws the barcode.
        /// </summary>
        public override void OnApplyTemplate() {
            // The template parts must be fetched before drawing, because CreatePathFigures draws
            // into them.
            base.OnApplyTemplate();
            this.InitializeTemplateElementAccessors();
            this.CreatePathFigures();
        }

        /// <summary>
        /// Defines the grid structure where the barcode bars will be drawn.
        /// </summary>
        /// <param name="columns">A list definitions specifying available column widths.</param>
        /// <param name="codeGrid">The grid contest where the columns will be placed.</param>
        internal static void DefineGridStructure(List<double> columns, Grid codeGrid) {
            // Assumes codeGrid already has at least columns.Count ColumnDefinitions; star widths
            // make each bar take its share of the total width.
            for (int column = 0; column < columns.Count; column++) {
                if (codeGrid != null) {
                    codeGrid.ColumnDefinitions[column].Width = new GridLength(columns[column], GridUnitType.Star);
                }
            }
        }

        /// <summary>
        /// Retrieves the elements of the control template.
        /// </summary>
        internal abstract void InitializeTemplateElementAccessors();

        /// <summary>
        /// Draws the barcode bars.
        /// </summary>
        internal virtual void CreatePathFigures() {
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer() {
            return new Telerik.Windows.Automation.Peers.BarcodeBaseAutomationPeer(this);
        }

        #region Utility methods

        /// <summary>
        /// When any property of the barcode triggers redrawing these methods are called.
        /// </summary>
        /// <param name="source">The Dependency Object that triggered the event</param>
        /// <param name="eventArgs">Event arguments</param>
        protected static void TextChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            BarcodeBase barcode = source as BarcodeBase;

            // Before the template is applied there is no container to draw into; OnApplyTemplate
            // performs the first draw.
            if (barcode.DefaultBarContainer != null) {
                barcode.CreatePathFigures();
            }
        }

        /// <summary>
        /// When any property of the barcode triggers redrawing these methods are called.
        /// </summary>
        /// <param name="source">The Dependency Object that triggered the event</param>
        /// <param name="eventArgs">Event arguments</param>
        protected static void RestrictAspectRatioChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            BarcodeBase barcode = source as BarcodeBase;

            // Redraws only after the template has supplied the bar container.
            if (barcode.DefaultBarContainer != null) {
                barcode.CreatePathFigures();
            }
        }

        /// <summary>
        /// When any property of the barcode triggers redrawing these methods are called.
        /// </summary>
        /// <param name="source">The Dependency Object that triggered the event</param>
        /// <param name="eventArgs">Event arguments</param>
        protected static void ShowChecksumChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            BarcodeBase barcode = source as BarcodeBase;

            // Changing ShowChecksum changes the drawn output, so the barcode is rebuilt once a
            // container exists.
            if (barcode.DefaultBarContainer != null) {
                barcode.CreatePathFigures();
            }
        }

        /// <summary>
        /// When any property of the barcode triggers redrawing these methods are called.
        /// </summary>
        /// <param name="source">The Dependency Object that triggered the event</param>
        /// <param name="eventArgs">Event arguments</param>
        protected static void RenderChecksumChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs) {
            BarcodeBase barcode = source as BarcodeBase;

            // Changes before the template is applied are ignored here and picked up by the draw in
            // OnApplyTemplate.
            if (barcode.DefaultBarContainer != null) {
                barcode.CreatePathFigures();
            }
        }

        /// <summary>
        /// Sets the dimensions the grid controling the barcode drawing.
        /// </summary>
        /// <param name="codeRatio">The required code ratio</param>
        /// <param name="availableSize">The available size in which the grid will fit</param>
        /// <param name="codeGrid">The grid controling the drawing</param>
        /// <param name="ratioWidth">The ratio width</param>
        /// <param name="ratioHeight">The ratio height</param>
        protected static void SetGridDimensions(double codeRatio, Size availableSize, Grid codeGrid, double ratioWidth, double ratioHeight) {
            // A zero height gives an infinite or NaN ratio, and then the comparisons below decide
            // which branch runs.
            double availableAspectRatio = availableSize.Width / availableSize.Height;

            // The space is wider than the code, so height is the limit. For example, codeRatio 2
            // and an available size of 300x100 give a grid of 200x100.
            if (availableAspectRatio > codeRatio) {
                double width = codeRatio * availableSize.Height;

                // When the ratios are exactly equal, neither branch runs and the grid size is left
                // as it was.
                if (codeGrid != null) {
                    codeGrid.Width = width;
                    codeGrid.Height = availableSize.Height;
                }
            } else if (availableAspectRatio < codeRatio) {
                // The space is narrower than the code, so width is the limit. For example, a ratio
                // of 2:1 and an available size of 100x300 give a grid of 100x50.
                double height = ratioHeight * availableSize.Width / ratioWidth;

                if (codeGrid != null) {
                    codeGrid.Height = height;
                    codeGrid.Width = availableSize.Width;
                }
            }
        }

        /// <summary>
        /// Gets the number of trailing zeros in the specified string.
        /// </summary>
        /// <param name="value">The string to use</param>
        /// <returns>An integer representing the number of trailing zeros</returns>
        protected static int GetTrailingZeros(string value) {
            // An empty string has no zeros; the loop below would also return 0 for it.
            if (value.Length == 0) {
                return 0;
            }

            int index = value.Length - 1;
            int numZeros = 0;

            // Counts from the end until a non-zero character, so "1200" gives 2 and "000" gives 3.
            while (index >= 0 && value[index] == '0') {
                numZeros++;
                index--;
            }

            return numZeros;
        }

        /// <summary>
        /// Gets the number of leading zeros in the specified string.
        /// </summary>
        /// <param name="value">The string to use</param>
        /// <returns>An integer representing the number of leading zeros</returns>
        protected static int GetLeadingZeros(string value) {
            if (value.Length == 0) {
                return 0;
            }

            int index = 0;

            // Stops at the first non-zero character, so "0012" gives 2 and an all-zero string
            // gives its full length.
            while (index < value.Length && value[index] == '0') {
                index++;
            }

            return index;
        }
        #endregion
    }
}
