/*
 * Draws a Code 39 Extended barcode as a templated control. CreatePathFigures validates Text with
 * Code39Extended.ValidateValue and encodes it with a Code39Extended encoder. It builds the caption
 * from the validated text and optional checksum, sizes a three-row bar grid from the encoded
 * string, and draws it with the Code39 geometry routine. InitializeStructure pushes the results
 * into the template, and MeasureOverride holds the grid at 4:1 when RestrictAspectRatio is set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Shapes;

using Telerik.Windows.Controls.Barcode;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Renders a barcode in Code 39 Extended format.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    public class RadBarcode39Extended : SingleSectionBarcodeBase
    {
        /// <summary>
        /// The grid name is a declared template part; the path and text block names are looked up
        /// in InitializeStructure.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcode39Extended";
        private const string PathName                   = "RadBarcode39ExtendedPath";
        private const string TextBlockName              = "RadBarcode39ExtendedFullText";

        /// <summary>
        /// Sets default style key metadata for this type; the instance constructor assigns the same
        /// key.
        /// </summary>
        static RadBarcode39Extended()
		{
			FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(typeof(RadBarcode39Extended));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcode39Extended), metadata);
		}

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcode39Extended" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcode39Extended type.")]
        public RadBarcode39Extended()
        {
            this.DefaultStyleKey = typeof(RadBarcode39Extended);
        }

        internal override void InitializeTemplateElementAccessors()
        {
            // The as cast gives null when the named element is missing or not a Grid.
            DefaultBarContainer		= GetTemplateChild(DefaultBarcodeGridPartName)	as Grid;
        }

        /// <summary>
        /// Relies on the applied template through DefaultBarContainer and template children. Each
        /// call creates a new encoder and overwrites Text, Checksum, FullText, the encoded text and
        /// Geometry.
        /// </summary>
        internal override void CreatePathFigures()
        {
            Code39Extended code = new Code39Extended();
            // RenderChecksum is handed to the encoder, whereas ShowChecksum only decides if the
            // checksum is copied into the caption.
            code.CalculateCheckSum = this.RenderChecksum;

            // The validated value replaces Text before encoding, so bars and caption share one
            // string.
            this.Text = Code39Extended.ValidateValue(this.Text);

            this.BarcodeEncodedText = code.GetEncoding(this.Text);

            this.Checksum = this.ShowChecksum ? code.CheckSum : string.Empty;

            Grid barContainer = this.DefaultBarContainer;

            this.FullText = this.Text + this.Checksum;

            // The outer rows take these counts and the middle row the remainder. For 120 encoded
            // characters with 8 leading and 12 trailing, the rows are 8, 100 and 12.
            int leadingZeros  = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);

            //Define grid rows.
             List<double> rowHeights = new List<double>() {     leadingZeros,
                                                                this.BarcodeEncodedText.Length - leadingZeros - trailingZeros,
                                                                trailingZeros
                                                            };
            BarcodeBase.DefineGridStructure(rowHeights, barContainer);

            // The extended encoding is drawn with Code39.GenerateGeometry, the same routine
            // RadBarcode39 uses.
            this.Geometry = Code39.GenerateGeometry(this.BarcodeEncodedText);

            this.InitializeStructure();
        }

        // Measure the size of the blocked UI element
        protected override Size MeasureOverride(Size availableSize)
        {
            // Only active with a restricted ratio and an existing grid part; otherwise only the
            // base measure runs.
            if (this.RestrictAspectRatio)
            {
                if (this.DefaultBarContainer != null)
                {
                    const double narrowBarWidth = 4;
                    const double barHeight = 1;
                    // Works out to 4 / 1 = 4.
                    double totalAspectRatio = narrowBarWidth / barHeight;
                    Grid barContainer = this.DefaultBarContainer;

                    BarcodeBase.SetGridDimensions(totalAspectRatio, availableSize, barContainer, narrowBarWidth, barHeight);
                }
            }

            return base.MeasureOverride(availableSize);
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Registers the StyleManager default key after base initialization.
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcode39Extended));
        }

        /// <summary>
        /// Puts Geometry and FullText into the template's path and text block. A missing part is
        /// replaced by a detached new element, which avoids a null write but shows nothing.
        /// </summary>
        private void InitializeStructure()
        {
            Path actualBarsPath = new Path();
            TextBlock fullCodeTextBlock = new TextBlock();

            if (this.GetTemplateChild(PathName) != null)
            {
                actualBarsPath = this.GetTemplateChild(PathName) as Path;
            }

            if (this.GetTemplateChild(TextBlockName) != null)
            {
                fullCodeTextBlock = this.GetTemplateChild(TextBlockName) as TextBlock;
            }

            actualBarsPath.Data = this.Geometry;
            fullCodeTextBlock.Text = this.FullText;
        }
    }
}
