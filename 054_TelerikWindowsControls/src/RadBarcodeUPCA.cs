/*
 * Builds a UPC-A barcode control. CreatePathFigures encodes Text with a UPCA encoder and can
 * remove the check digit's bars. It splits the encoding at its midpoint, sizes the template grid
 * from each half, and builds start, left, middle, right and trailing geometries.
 * InitializeStructure then copies those geometries and four caption strings into named template
 * Paths and TextBlocks. The Grid that InitializeTemplateElementAccessors stores in
 * DefaultBarContainer is used by CreatePathFigures to size cells and by MeasureOverride to keep
 * proportions when RestrictAspectRatio is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Barcode;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the UPC A barcode symbology.
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodeUPCA : MultiSectionBarcodeBase, ISupportLeadingText, ISupportTrailingText
    {
        /// <summary>
        /// Template name of the bar Grid, used both in the TemplatePart attribute and in the lookup
        /// in InitializeTemplateElementAccessors.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeUPCA";

        /// <summary>
        /// Identifies the LeadingText dependency property.
        /// </summary>
        public static readonly DependencyProperty LeadingTextProperty =
            DependencyProperty.Register("LeadingText",
                typeof(string),
                typeof(RadBarcodeUPCA),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the TrailingText dependency property.
        /// </summary>
        public static readonly DependencyProperty TrailingTextProperty =
      DependencyProperty.Register("TrailingText",
          typeof(string),
          typeof(RadBarcodeUPCA),
          new PropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes static members of the <see cref="RadBarcodeUPCA"/> class.
        /// </summary>
        static RadBarcodeUPCA()
        {
            // Points the default style key of every RadBarcodeUPCA at its own type, so the theme
            // style keyed by this type applies.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RadBarcodeUPCA),
                new FrameworkPropertyMetadata(typeof(RadBarcodeUPCA)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadBarcodeUPCA"/> class.
        /// </summary>
        [System.ComponentModel.Description("Initializes a new instance of RadBarcodeUPCA type.")]
        public RadBarcodeUPCA()
        {
            this.DefaultStyleKey = typeof(RadBarcodeUPCA);
        }

        /// <summary>
        /// Gets or sets the LeadingText property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.ComponentModel.Description("Gets or sets the LeadingText")]
        [System.ComponentModel.Browsable(false)]
        public string LeadingText
        {
            get { return (string)this.GetValue(LeadingTextProperty); }
            set { this.SetValue(LeadingTextProperty, value); }
        }

        /// <summary>
        /// Gets or sets the TrailingText property.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.ComponentModel.Description("Gets or sets the TrailingText")]
        [System.ComponentModel.Browsable(false)]
        public string TrailingText
        {
            get { return (string)this.GetValue(TrailingTextProperty); }
            set { this.SetValue(TrailingTextProperty, value); }
        }

        /// <summary>
        /// The as cast leaves DefaultBarContainer null when the template has no element of that
        /// name or it is not a Grid, and MeasureOverride tests for that null.
        /// </summary>
        internal override void InitializeTemplateElementAccessors()
        {
            DefaultBarContainer = this.GetTemplateChild(RadBarcodeUPCA.DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            var upca = new UPCA();
            // BarcodeEncodedText is replaced on every call, so each run rebuilds the barcode from
            // the current Text.
            this.BarcodeEncodedText = upca.GetEncoding(this.Text);

            // Length of one encoded unit; the truncation below removes exactly one unit of this
            // length, so this has to be set before it.
            this.EncodedUnitLength = 7;

            // Taken from the full encoding before any truncation: an 84-character encoding gives
            // 42, and with RenderChecksum off the string drops to 77 characters, leaving a right
            // half of 35.
            int halfLength = this.BarcodeEncodedText.Length / 2;

            if (this.RenderChecksum == false)
            {
                // Removes the last seven encoded characters, the final digit's unit, so that digit
                // gets no bars.
                this.BarcodeEncodedText = this.BarcodeEncodedText.Substring(0, this.BarcodeEncodedText.Length - this.EncodedUnitLength);
            }

            var layout = this.DefaultBarContainer;
            // Caption strings are read from the encoder after GetEncoding; they are stored in
            // properties here and reach the TextBlocks only in InitializeStructure.
            this.LeadingText = upca.LeadingTextboxText;
            this.LeftText = upca.LeftTextboxText;
            // With ShowChecksum off the last character of the right caption is cut, so "123456"
            // becomes "12345"; this is separate from RenderChecksum, which affects only the bars.
            this.RightText = (this.ShowChecksum) ? upca.RightTextboxText : upca.RightTextboxText.Substring(0, upca.RightTextboxText.Length - 1);
            this.TrailingText = upca.EndTextboxText;

            // The split is at the midpoint of the full encoding, so each half holds whole digits
            // and only the right half is shorter when the check digit's bars are dropped.
            string left = this.BarcodeEncodedText.Substring(0, halfLength);
            string right = this.BarcodeEncodedText.Substring(halfLength);
            // GetLeadingZeros and GetTrailingZeros split each half into two edge counts and a
            // middle count for the grid sizes below.
            int leftLeadingZeros = BarcodeBase.GetLeadingZeros(left);
            int leftTrailingZeros = BarcodeBase.GetTrailingZeros(left);
            int rightLeadingZeros = BarcodeBase.GetLeadingZeros(right);
            int rightTrailingZeros = BarcodeBase.GetTrailingZeros(right);

            // Eleven sizes: 8 and 3 at each end, 3 between the halves, and three per half. Each
            // half's three entries add up to its length plus one. A 42-character left half with
            // counts 1 and 0 gives 1, 41 and 1, total 43. The right half puts its extra one on its
            // leading entry instead.
            var gridValues = new List<double> { 8, 3, leftLeadingZeros, left.Length - leftLeadingZeros - leftTrailingZeros, leftTrailingZeros + 1, 3, rightLeadingZeros + 1, right.Length - rightLeadingZeros - rightTrailingZeros, rightTrailingZeros, 3, 8 };
            BarcodeBase.DefineGridStructure(gridValues, layout);

            // Start, trailing and centre bars come from EAN13's fixed patterns, and both halves
            // are drawn with EAN13.GenerateGeometry as well.
            this.StartGeometry = EAN13.GenerateGeometry(EAN13.Prefix);
            this.TrailingGeometry = EAN13.GenerateGeometry(EAN13.Suffix);
            this.MiddleGeometry = EAN13.GenerateGeometry(EAN13.Center);
            this.LeftGeometry = EAN13.GenerateGeometry(left);
            this.RightGeometry = EAN13.GenerateGeometry(right);
            // Runs last because it reads every geometry and caption property assigned above.
            this.InitializeStructure();
        }

        /// <summary>
        /// Content measurement of the barcode
        /// </summary>
        /// <param name="availableSize"><see cref="Size"/> that represents the size of the control.</param>
        /// <returns>
        /// A <see cref="Size"/>that represents the size that is required to arrange child content
        /// </returns>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            // The grid is adjusted only when proportions are restricted and the template grid was
            // found; otherwise the base measurement alone decides.
            if (this.RestrictAspectRatio && (this.DefaultBarContainer != null))
            {
                double width = 37.29;
                double height = 25.93;
                // 37.29 / 25.93 gives a width-to-height ratio of about 1.438; SetGridDimensions
                // also receives the raw width and height.
                double desiredAspectRatio = width / height;
                var layout = this.DefaultBarContainer;
                BarcodeBase.SetGridDimensions(desiredAspectRatio, availableSize, layout, width, height);
            }

            return base.MeasureOverride(availableSize);
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeUPCA));
        }

        /// <summary>
        /// Each part is looked up by template name. When a name is absent, the newly created,
        /// unattached element is kept, so the assignments at the end run without a null check and
        /// have no visible effect.
        /// </summary>
        private void InitializeStructure()
        {
            Path startPath = new System.Windows.Shapes.Path();
            Path leftPath = new System.Windows.Shapes.Path();
            Path middlePath = new System.Windows.Shapes.Path();
            Path rightPath = new System.Windows.Shapes.Path();
            Path trailingPath = new System.Windows.Shapes.Path();

            TextBlock upcaLeadingText = new TextBlock();
            TextBlock upcaLeftText = new TextBlock();
            TextBlock upcaRightText = new TextBlock();
            TextBlock upcaTrailingText = new TextBlock();

            if (this.GetTemplateChild("RadBarcodeUPCAStartGeometry") != null)
            {
                startPath = this.GetTemplateChild("RadBarcodeUPCAStartGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCALeftGeometry") != null)
            {
                leftPath = this.GetTemplateChild("RadBarcodeUPCALeftGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCAMiddleGeometry") != null)
            {
                middlePath = this.GetTemplateChild("RadBarcodeUPCAMiddleGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCARightGeometry") != null)
            {
                rightPath = this.GetTemplateChild("RadBarcodeUPCARightGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCATrailingGeometry") != null)
            {
                trailingPath = this.GetTemplateChild("RadBarcodeUPCATrailingGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCALeadingText") != null)
            {
                upcaLeadingText = this.GetTemplateChild("RadBarcodeUPCALeadingText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeUPCALeftText") != null)
            {
                upcaLeftText = this.GetTemplateChild("RadBarcodeUPCALeftText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeUPCARightText") != null)
            {
                upcaRightText = this.GetTemplateChild("RadBarcodeUPCARightText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeUPCATrailingText") != null)
            {
                upcaTrailingText = this.GetTemplateChild("RadBarcodeUPCATrailingText") as TextBlock;
            }

            // These are plain assignments, not bindings, so the elements show the values held when
            // this method runs.
            startPath.Data = this.StartGeometry;
            leftPath.Data = this.LeftGeometry;
            middlePath.Data = this.MiddleGeometry;
            rightPath.Data = this.RightGeometry;
            trailingPath.Data = this.TrailingGeometry;

            upcaLeadingText.Text = this.LeadingText;
            upcaLeftText.Text = this.LeftText;
            upcaRightText.Text = this.RightText;
            upcaTrailingText.Text = this.TrailingText;
        }
    }
}
