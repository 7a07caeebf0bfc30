/*
 * Builds a UPC-E barcode control whose bars form one body section instead of two halves.
 * CreatePathFigures encodes Text with a UPCE encoder and can remove the last seven-character unit.
 * It sizes the template grid from the whole encoding and builds start, body and trailing
 * geometries. InitializeStructure assigns these to named template Paths along with three caption
 * strings. The body geometry and the centre caption are kept in the internal Geometry and FullText
 * dependency properties, and DefaultBarContainer is shared by CreatePathFigures and
 * MeasureOverride.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Barcode;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the UPC E barcode symbology.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    [TemplatePart(Name = "PART_RadBarcodeUPCE", Type = typeof(Grid))]
    public class RadBarcodeUPCE : MultiSectionBarcodeBase, ISupportLeadingText, ISupportTrailingText
    {
        /// <summary>
        /// The TemplatePart attribute repeats this name as a literal, so the two must change
        /// together.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeUPCE";

        /// <summary>
        /// Identifies the Geometry dependency property.
        /// </summary>
        public static readonly DependencyProperty GeometryProperty =
        DependencyProperty.Register("Geometry",
      typeof(GeometryGroup),
      typeof(RadBarcodeUPCE),
      new PropertyMetadata(new GeometryGroup()));

        /// <summary>
        /// Identifies the LeadingText dependency property.
        /// </summary>
        public static readonly DependencyProperty LeadingTextProperty =
        DependencyProperty.Register("LeadingText",
            typeof(string),
            typeof(RadBarcodeUPCE),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the FullText dependency property.
        /// </summary>
        public static readonly DependencyProperty FullTextProperty =
            DependencyProperty.Register("FullText",
                typeof(string),
                typeof(RadBarcodeUPCE),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Identifies the TrailingText dependency property.
        /// </summary>
        public static readonly DependencyProperty TrailingTextProperty = 
            DependencyProperty.Register("TrailingText",
                typeof(string),
                typeof(RadBarcodeUPCE),
                new PropertyMetadata(string.Empty));

        /// <summary>
        /// Initializes static members of the <see cref="RadBarcodeUPCE"/> class.
        /// </summary>
        static RadBarcodeUPCE()
        {
            // Points the default style key of every RadBarcodeUPCE at its own type so the style
            // keyed by this type applies.
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RadBarcodeUPCE),
                new FrameworkPropertyMetadata(typeof(RadBarcodeUPCE)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadBarcodeUPCE"/> class.
        /// </summary>
        [System.ComponentModel.Description("Initializes a new instance of RadBarcodeUPCE type.")]
        public RadBarcodeUPCE()
        {
            this.DefaultStyleKey = typeof(RadBarcodeUPCE);
        }

        /// <summary>
        /// Gets or sets the LeadingText.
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
        /// Gets or sets the TrailingText.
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
        /// Holds the body geometry built from the whole encoding. Its metadata default is a single
        /// GeometryGroup instance, which WPF shares as the default among all RadBarcodeUPCE
        /// controls until CreatePathFigures assigns a new one.
        /// </summary>
        internal GeometryGroup Geometry
        {
            get { return (GeometryGroup)this.GetValue(GeometryProperty); }
            set { this.SetValue(GeometryProperty, value); }
        }

        /// <summary>
        /// Gets or sets the FullText.
        /// </summary>
        [System.ComponentModel.Description("Gets or sets the FullText")]
        internal string FullText
        {
            // Holds the encoder's LeftTextboxText, shown as the centre caption.
            get { return (string)this.GetValue(FullTextProperty); }
            set { this.SetValue(FullTextProperty, value); }
        }

        internal override void InitializeTemplateElementAccessors()
        {
            // Null when the template has no Grid of this name; MeasureOverride checks for that.
            DefaultBarContainer = this.GetTemplateChild(DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            var upce = new UPCE();
            this.BarcodeEncodedText = upce.GetEncoding(this.Text);

            // Length of one encoded unit; the truncation that follows depends on it.
            this.EncodedUnitLength = 7;

            if (this.RenderChecksum == false)
            {
                // Drops the final seven characters so the last digit gets no bars; a 42-character
                // encoding is left with 35.
                this.BarcodeEncodedText = this.BarcodeEncodedText.Substring(0, this.BarcodeEncodedText.Length - this.EncodedUnitLength);
            }

            var layout = this.DefaultBarContainer;
            this.LeadingText = upce.LeadingTextboxText;
            // The centre caption comes from LeftTextboxText; this control sets no RightText.
            this.FullText = upce.LeftTextboxText;
            // With ShowChecksum off the trailing caption loses its last character, so "12" becomes
            // "1"; RenderChecksum, by contrast, only affects the bars.
            this.TrailingText = (this.ShowChecksum) ? upce.EndTextboxText : upce.EndTextboxText.Substring(0, upce.EndTextboxText.Length - 1);

            // Counted after the optional truncation, so they describe the bars actually drawn.
            int frontZeroCount = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeroCount = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);

            // Seven sizes: 6.7 at both ends, 3 before the body and 4 after it. The body's three
            // entries add up to its length plus one, so a 35-character body with counts 1 and 2
            // gives 1, 32 and 3, total 36.
            var gridValues = new List<double> { 6.7, 3, frontZeroCount, this.BarcodeEncodedText.Length - frontZeroCount - trailingZeroCount, trailingZeroCount + 1, 4, 6.7 };
            BarcodeBase.DefineGridStructure(gridValues, layout);

            // Start and trailing bars come from UPCE's own Prefix and Suffix patterns, and the
            // whole encoding becomes one body geometry.
            this.StartGeometry = UPCE.GenerateGeometry(UPCE.Prefix);
            this.TrailingGeometry = UPCE.GenerateGeometry(UPCE.Suffix);
            this.Geometry = UPCE.GenerateGeometry(this.BarcodeEncodedText);
            // Called last because it reads the geometries and captions set above.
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
            // Proportions are imposed only when requested and the template grid exists.
            if (this.RestrictAspectRatio && (this.DefaultBarContainer != null))
            {
                double width = 22.11;
                double height = 25.93;
                // The literals equal width and height above and give a ratio of about 0.853, so
                // the code is taller than it is wide.
                double desiredAspectRatio = 22.11 / 25.93;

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
            // Registers the same default style key with StyleManager after base initialization.
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeUPCE));
        }

        /// <summary>
        /// Looks up each part by template name and keeps the newly created, unattached element when
        /// a name is absent, so the assignments below run without a null check and have no visible
        /// effect.
        /// </summary>
        private void InitializeStructure()
        {
            Path startPath = new System.Windows.Shapes.Path();
            Path middlePath = new System.Windows.Shapes.Path();
            Path trailingPath = new System.Windows.Shapes.Path();

            TextBlock upceLeadingText = new TextBlock();
            TextBlock upceFullText = new TextBlock();
            TextBlock upceTrailingText = new TextBlock();

            if (this.GetTemplateChild("RadBarcodeUPCEStartGeometry") != null)
            {
                startPath = this.GetTemplateChild("RadBarcodeUPCEStartGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCEGeometry") != null)
            {
                middlePath = this.GetTemplateChild("RadBarcodeUPCEGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCETrailingGeometry") != null)
            {
                trailingPath = this.GetTemplateChild("RadBarcodeUPCETrailingGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeUPCELeadingText") != null)
            {
                upceLeadingText = this.GetTemplateChild("RadBarcodeUPCELeadingText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeUPCEFullText") != null)
            {
                upceFullText = this.GetTemplateChild("RadBarcodeUPCEFullText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeUPCETrailingText") != null)
            {
                upceTrailingText = this.GetTemplateChild("RadBarcodeUPCETrailingText") as TextBlock;
            }

            // Plain assignments, so the elements show the values held at this call.
            startPath.Data = this.StartGeometry;
            middlePath.Data = this.Geometry;
            trailingPath.Data = this.TrailingGeometry;

            upceLeadingText.Text = this.LeadingText;
            upceFullText.Text = this.FullText;
            upceTrailingText.Text = this.TrailingText;
        }
    }
}
