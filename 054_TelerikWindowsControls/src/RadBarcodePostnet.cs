namespace Telerik.Windows.Controls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using Telerik.Windows.Controls.Barcode;

    /// <summary>
    /// Implements the POSTNET Barcode control
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory(ControlCategory.Visualization)]
    public class RadBarcodePostnet : SingleSectionBarcodeBase
    {
        /// <summary>
        /// Template part name of the Grid whose columns are rebuilt on every regeneration; the
        /// style must supply a Grid under this name.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodePostnet";
        /// <summary>
        /// The Path and TextBlock names are looked up on each regeneration; when the template lacks
        /// them, InitializeStructure writes into detached elements instead.
        /// </summary>
        private const string PathName = "RadBarcodePostnetGeometry";
        private const string TextBlockName = "RadBarcodePostnetFullText";

        static RadBarcodePostnet()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodePostnet), new FrameworkPropertyMetadata(typeof(RadBarcodePostnet)));
        }

        /// <summary>
        /// Initializes a new instance of RadBarPostnet type.
        /// </summary>
        [Description("Initializes a new instance of RadBarPostnet type.")]
        public RadBarcodePostnet()
        {
            this.DefaultStyleKey = typeof(RadBarcodePostnet);
        }

        internal override void InitializeTemplateElementAccessors()
        {
            DefaultBarContainer = this.GetTemplateChild(DefaultBarcodeGridPartName) as Grid;
        }

        /// <summary>
        /// Order matters: Text is normalized before encoding, so FullText and the checksum both
        /// describe the validated value rather than what the caller assigned.
        /// </summary>
        internal override void CreatePathFigures()
        {
            Postnet codeInstance = new Postnet();
            codeInstance.CalculateCheckSum = this.RenderChecksum;
            // The validated value is written back into Text, so the bound property itself changes
            // to the accepted form.
            this.Text = Postnet.ValidateValue(this.Text);
            this.BarcodeEncodedText = codeInstance.GetEncoding(this.Text);
            // The checksum is computed whenever RenderChecksum asks the encoder for it, but it is
            // shown in the caption only when ShowChecksum is set; otherwise it is cleared to an
            // empty string.
            this.Checksum = this.ShowChecksum ? codeInstance.CheckSum : string.Empty;
            Grid defaultContainer = this.DefaultBarContainer;
            this.FullText = this.Text + this.Checksum;

            // The encoded text is split into three columns: the leading zeros, the marked middle,
            // and the trailing zeros. The Grid proportions then follow the bar pattern, and the
            // middle width is the total length minus both ends.
            int leadingZeros = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);
            List<double> columnsStructure = new List<double>
            {
                leadingZeros, 
                this.BarcodeEncodedText.Length - leadingZeros - trailingZeros, 
                trailingZeros
            };
            BarcodeBase.DefineGridStructure(columnsStructure, defaultContainer);
            // The geometry is built after the grid is laid out, so it is placed into the new
            // column structure.
            this.Geometry = Postnet.GenerateGeometry(this.BarcodeEncodedText);
            this.InitializeStructure();
        }

        /// <summary>
        /// Provides the behavior for the Measure pass of Silverlight layout. Classes can override
        /// this method to add any measure pass customization logic.
        /// </summary>
        /// <param name="availableSize">The available size that this object can give to child objects. 
        /// Infinity (Double.PositiveInfinity) can be specified as a value to indicate that the object will size to whatever content is available.</param>
        /// <returns>
        /// The size that this object determines it needs during layout, based on its calculations of child object allotted sizes.
        /// </returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // With RestrictAspectRatio set, the bar grid is held at a 4:1 width-to-height ratio.
            // Without a template container there is nothing to size, and layout falls through to
            // the base class.
            if (this.RestrictAspectRatio && this.DefaultBarContainer != null)
            {
                double width = 4;
                double height = 1;
                double relationRatio = width / height;
                Grid container = this.DefaultBarContainer;
                BarcodeBase.SetGridDimensions(relationRatio, availableSize, container, width, height);
            }

            return base.MeasureOverride(availableSize);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodePostnet));
        }

        private void InitializeStructure()
        {
            // These are detached fallback elements, so the two assignments at the end need no null
            // checks when the template omits either part.
            Path barGeometry = new Path();
            TextBlock barText = new TextBlock();

            if (this.GetTemplateChild(PathName) != null)
            {
                barGeometry = this.GetTemplateChild(PathName) as Path;
            }

            if (this.GetTemplateChild(TextBlockName) != null)
            {
                barText = this.GetTemplateChild(TextBlockName) as TextBlock;
            }

            barGeometry.Data = this.Geometry;
            barText.Text = this.FullText;
        }
    }
}
