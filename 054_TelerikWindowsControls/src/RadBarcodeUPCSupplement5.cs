/*
 * Builds a UPC Supplement 5 barcode as a single section. CreatePathFigures configures a
 * UPCSupplement5 encoder with RenderChecksum and replaces Text with the validated value. When
 * ShowChecksum is on, it also fills Checksum. It then encodes the text, sizes the template grid
 * from the encoding and builds one geometry. InitializeStructure puts that geometry and the
 * FullText caption into the named template Path and TextBlock. MeasureOverride keeps a 4:1 ratio
 * when RestrictAspectRatio is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Barcode;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the UPC Supplemet 5 barcode symbology.
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodeUPCSupplement5 : SingleSectionBarcodeBase
    {
        /// <summary>
        /// Used both in the TemplatePart attribute and in InitializeTemplateElementAccessors.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeUPCSupplement5";
        /// <summary>
        /// Template names of the Path and TextBlock that InitializeStructure fills.
        /// </summary>
        private const string PathName = "RadBarcodeUPCSupplement5Path";
        private const string TextBlockName = "RadBarcodeUPCSupplement5FullText";

        /// <summary>
        /// Initializes static members of the <see cref="RadBarcodeUPCSupplement5"/> class.
        /// </summary>
        static RadBarcodeUPCSupplement5()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RadBarcodeUPCSupplement5),
                new FrameworkPropertyMetadata(typeof(RadBarcodeUPCSupplement5)));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RadBarcodeUPCSupplement5"/> class.
        /// </summary>
        [System.ComponentModel.Description("Initializes a new instance of RadBarcodeUPCSupplement5 type.")]
        public RadBarcodeUPCSupplement5()
        {
            this.DefaultStyleKey = typeof(RadBarcodeUPCSupplement5);
        }

        internal override void InitializeTemplateElementAccessors()
        {
            // Null when the template has no Grid of this name, which MeasureOverride checks.
            DefaultBarContainer = this.GetTemplateChild(RadBarcodeUPCSupplement5.DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            // CalculateCheckSum is set in the initializer, so it applies to ValidateValue,
            // GetChecksum and GetEncoding.
            var supps = new UPCSupplement5()
            {
                CalculateCheckSum = this.RenderChecksum
            };

            // Text is replaced by the validated value before the checksum and encoding are
            // computed from it.
            this.Text = supps.ValidateValue(this.Text);
            // ShowChecksum decides only whether the checksum appears as text; RenderChecksum was
            // already handed to the encoder.
            this.Checksum = (this.ShowChecksum) ? supps.GetChecksum(this.Text).ToString() : string.Empty;
            this.BarcodeEncodedText = supps.GetEncoding(this.Text);

            var layout = this.DefaultBarContainer;
            
            // With ShowChecksum off FullText is just Text; Text "12345" with a checksum of 7 gives
            // "123457".
            this.FullText = this.Text + this.Checksum;

            int leadingZeros = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);
            // Three sizes that add up to exactly the encoding length: a 47-character encoding with
            // counts 1 and 2 gives 1, 44 and 2.
            var gridValues = new List<double> { leadingZeros, this.BarcodeEncodedText.Length - leadingZeros - trailingZeros, trailingZeros };
            BarcodeBase.DefineGridStructure(gridValues, layout);

            this.Geometry = UPCSupplement5.GenerateGeometry(this.BarcodeEncodedText);
            // Called last because it reads Geometry and FullText.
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
            if (this.RestrictAspectRatio && (this.DefaultBarContainer != null))
            {
                double width = 4;
                double height = 1;
                // Width 4 and height 1 give a ratio of 4, a strip four times wider than it is
                // tall.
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
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeUPCSupplement5));
        }

        /// <summary>
        /// A missing template part leaves the newly created, unattached element in place, so the
        /// assignments still run and show nothing.
        /// </summary>
        private void InitializeStructure()
        {
            Path supplement5Paths = new System.Windows.Shapes.Path();
            TextBlock supplement5Text = new TextBlock();

            if (this.GetTemplateChild(PathName) != null)
            {
                supplement5Paths = this.GetTemplateChild(PathName) as Path;
            }

            if (this.GetTemplateChild(TextBlockName) != null)
            {
                supplement5Text = this.GetTemplateChild(TextBlockName) as TextBlock;
            }
            
            // Plain assignments, so later changes to Geometry or FullText show only after this
            // runs again.
            supplement5Paths.Data = this.Geometry;
            supplement5Text.Text = this.FullText;
        }
    }
}
