/*
 * Draws an Interleaved 2 of 5 barcode as a templated control. CreatePathFigures validates Text and
 * has a Code25Interleaved encoder turn it into an encoded string. That string sizes a three-row
 * bar grid and is turned into bar geometry, and the geometry and caption are then pushed into the
 * template's Path and TextBlock. MeasureOverride resizes the same grid to a fixed 4:1 ratio when
 * RestrictAspectRatio is set. Both template lookups need the applied template.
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
    /// Renders a barcode in Interleaved 2 of 5 format.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    public class RadBarcode25Interleaved : SingleSectionBarcodeBase
    {
        /// <summary>
        /// The grid name is declared as a template part on the class and stored by
        /// InitializeTemplateElementAccessors. The path and text block names are only looked up in
        /// InitializeStructure.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcode25Interleaved";
        private const string PathName                   = "RadBarcode25InterleavedPath";
        private const string TextBlockName              = "RadBarcode25InterleavedFullText";

        /// <summary>
        /// Overrides the default style key metadata so the style keyed on this type is applied; the
        /// instance constructor sets the same key again.
        /// </summary>
        static RadBarcode25Interleaved()
        {
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(typeof(RadBarcode25Interleaved));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcode25Interleaved), metadata);
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcode25Interleaved" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcode25Interleaved type.")]
        public RadBarcode25Interleaved()
        {
            this.DefaultStyleKey = typeof(RadBarcode25Interleaved);
        }

        internal override void InitializeTemplateElementAccessors()
        {
            // The as cast leaves DefaultBarContainer null when the template has no element of that
            // name or it is not a Grid.
            DefaultBarContainer		= GetTemplateChild(DefaultBarcodeGridPartName)	as Grid;
        }

        /// <summary>
        /// Reads DefaultBarContainer and template children, so it expects the template to be
        /// applied first. Each call builds a fresh encoder and rewrites Text, Checksum, FullText,
        /// BarcodeEncodedText and Geometry.
        /// </summary>
        internal override void CreatePathFigures()
        {
            Code25Interleaved code25Interleaved = new Code25Interleaved();
            // RenderChecksum goes to the encoder. ShowChecksum below only decides whether the
            // encoder's CheckSum is copied into the caption: with RenderChecksum on and
            // ShowChecksum off, FullText is just Text.
            code25Interleaved.CalculateCheckSum = this.RenderChecksum;

            // Text is replaced by the validated value before encoding, so the bars and the caption
            // come from the same string.
            this.Text = Code25.ValidateValue(this.Text);

            this.BarcodeEncodedText = code25Interleaved.GetEncoding(this.Text);

            this.Checksum = this.ShowChecksum ? code25Interleaved.CheckSum : string.Empty;

            Grid barContainer = this.DefaultBarContainer;

            this.FullText = this.Text + this.Checksum;
            
            // The rows are these two counts plus the rest of the encoded length. For 100 encoded
            // characters with 10 leading and 12 trailing, the rows get 10, 78 and 12.
            int leadingZeros  = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);

            //Define grid rows.
            List<double> rowHeights = new List<double>() {     leadingZeros,
                                                                this.BarcodeEncodedText.Length - leadingZeros - trailingZeros,
                                                                trailingZeros
                                                            };
            BarcodeBase.DefineGridStructure(rowHeights, barContainer);

            // Geometry has to be set before InitializeStructure, which copies it into the template
            // path.
            this.Geometry = Code25Interleaved.GenerateGeometry(this.BarcodeEncodedText);

            this.InitializeStructure();
        }

        // Measure the size of the blocked UI element
        protected override Size MeasureOverride(Size availableSize)
        {
            // Resizing happens only when the ratio is restricted and the grid part exists. Before
            // the template is applied the container is null and only the base measure runs.
            if (this.RestrictAspectRatio)
            {
                if (this.DefaultBarContainer != null)
                {
                    const double narrowBarWidth = 4;
                    const double barHeight = 1;
                    // With these constants the ratio is 4 / 1 = 4.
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
            // Registers the default style key with StyleManager once base initialization has run.
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcode25Interleaved));
        }

        /// <summary>
        /// Copies Geometry and FullText into the template's path and text block. A missing part is
        /// replaced by a new detached Path or TextBlock, so nothing null is written to, but nothing
        /// visible changes either.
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
