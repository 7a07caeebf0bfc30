/*
 * Builds a UPC Supplement 2 barcode as a single section. CreatePathFigures configures a
 * UPCSupplement2 encoder with RenderChecksum, replaces Text with the encoder's validated value and
 * encodes it. It then sizes the template grid from the encoding and builds one geometry.
 * InitializeStructure puts that geometry and the FullText caption into the named template Path and
 * TextBlock. MeasureOverride keeps the grid at a 4:1 ratio when RestrictAspectRatio is set.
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
    /// Represents the UPC Supplement 2 barcode symbology.
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodeUPCSupplement2 : SingleSectionBarcodeBase
    {
        /// <summary>
        /// Used both in the TemplatePart attribute and in InitializeTemplateElementAccessors.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeUPCSupplement2";
        /// <summary>
        /// Template names of the Path and TextBlock that InitializeStructure fills.
        /// </summary>
        private const string PathName = "RadBarcodeUPCSupplement2Path";
        private const string TextBlockName = "RadBarcodeUPCSupplement2FullText";

        /// <summary>
        /// Initializes static members of the <see cref="RadBarcodeUPCSupplement2"/> class.
        /// </summary>
        static RadBarcodeUPCSupplement2()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(RadBarcodeUPCSupplement2),
                new FrameworkPropertyMetadata(typeof(RadBarcodeUPCSupplement2)));
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="RadBarcodeUPCSupplement2"/> class.
        /// </summary>
        [System.ComponentModel.Description("Initializes a new instance of RadBarcodeUPCSupplement5 type.")]
        public RadBarcodeUPCSupplement2()
        {
            this.DefaultStyleKey = typeof(RadBarcodeUPCSupplement2);
        }

        internal override void InitializeTemplateElementAccessors()
        {
            // Null when the template has no Grid of this name, which MeasureOverride checks.
            DefaultBarContainer = this.GetTemplateChild(RadBarcodeUPCSupplement2.DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            // CalculateCheckSum is set in the initializer, so it is in place before ValidateValue
            // and GetEncoding run.
            var supps = new UPCSupplement2()
            {
                CalculateCheckSum = this.RenderChecksum
            };

            // Text is overwritten with the validated value, so the encoding and the caption both
            // use it instead of the raw input.
            this.Text = supps.ValidateValue(this.Text);
            this.BarcodeEncodedText = supps.GetEncoding(this.Text);

            var layout = this.DefaultBarContainer;
            
            // Checksum is not assigned in this method, so FullText appends whatever value the
            // Checksum property already holds.
            this.FullText = this.Text + this.Checksum;

            int leadingZeros = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);
            // Three sizes with no fixed end cells that add up to exactly the encoding length: a
            // 20-character encoding with counts 2 and 1 gives 2, 17 and 1.
            var gridValues = new List<double> { leadingZeros, this.BarcodeEncodedText.Length - leadingZeros - trailingZeros, trailingZeros };
            BarcodeBase.DefineGridStructure(gridValues, layout);

            this.Geometry = UPCSupplement2.GenerateGeometry(this.BarcodeEncodedText);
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
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeUPCSupplement2));
        }

        /// <summary>
        /// A missing template part leaves the newly created, unattached element in place, so the
        /// assignments still run and show nothing.
        /// </summary>
        private void InitializeStructure()
        {
            Path supplement2Paths = new System.Windows.Shapes.Path();
            TextBlock supplement2Text = new TextBlock();

            if (this.GetTemplateChild(PathName) != null)
            {
                supplement2Paths = this.GetTemplateChild(PathName) as Path;
            }

            if (this.GetTemplateChild(TextBlockName) != null)
            {
                supplement2Text = this.GetTemplateChild(TextBlockName) as TextBlock;
            }
            
            // Plain assignments, so later changes to Geometry or FullText show only after this
            // runs again.
            supplement2Paths.Data = this.Geometry;
            supplement2Text.Text = this.FullText;
        }
    }
}
