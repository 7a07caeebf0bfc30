/*
 * Draws a Codebar barcode as a templated control. CreatePathFigures encodes Text with a Codebar
 * encoder, with no validation step and no checksum, and uses Text unchanged as the caption. It
 * splits the bar grid into three rows from the encoded string and builds the geometry that
 * InitializeStructure places in the template's Path. MeasureOverride fixes the grid at a 4:1 ratio
 * when RestrictAspectRatio is on.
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
    /// Renders a barcode in Codebar format.
    /// </summary>
    [TelerikToolboxCategory("Visualization")]
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    public class RadBarcodeCodebar : SingleSectionBarcodeBase
    {
        /// <summary>
        /// The grid is the declared template part; the path and text block are only looked up in
        /// InitializeStructure.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeCodebar";
        private const string PathName                   = "RadBarcodeCodebarPath";
        private const string TextBlockName              = "RadBarcodeCodebarFullText";

        /// <summary>
        /// Overrides default style key metadata for this type; the constructor assigns the key as
        /// well.
        /// </summary>
        static RadBarcodeCodebar()
		{
			FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata(typeof(RadBarcodeCodebar));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodeCodebar), metadata);
		}

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcodeCodebar" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodeCodebar type.")]
        public RadBarcodeCodebar()
        {
            this.DefaultStyleKey = typeof(RadBarcodeCodebar);
        }

        internal override void InitializeTemplateElementAccessors()
        {
            // The as cast gives null when the template lacks a Grid of this name.
            DefaultBarContainer		= GetTemplateChild(DefaultBarcodeGridPartName)	as Grid;
        }

        /// <summary>
        /// Needs the applied template, since it reads DefaultBarContainer and template children.
        /// Unlike the other barcode controls here, it neither sets CalculateCheckSum nor reads
        /// ShowChecksum or RenderChecksum.
        /// </summary>
        internal override void CreatePathFigures()
        {
            Codebar codebar = new Codebar();
            this.BarcodeEncodedText = codebar.GetEncoding(this.Text);

            Grid barContainer = this.DefaultBarContainer;

            // Only the raw Text is shown; no checksum is appended.
            this.FullText = this.Text;
            
            // These counts give the top and bottom row heights, and the middle row gets the
            // remainder. For 50 encoded characters with 5 leading and 10 trailing, the rows are 5,
            // 35 and 10.
            int leadingZeros  = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);

            //Define grid rows.
            List<double> rowHeights = new List<double>() {     leadingZeros,
                                                                this.BarcodeEncodedText.Length - leadingZeros - trailingZeros,
                                                                trailingZeros
                                                            };
            BarcodeBase.DefineGridStructure(rowHeights, barContainer);

            // Assigned before InitializeStructure, which copies it into the path.
            this.Geometry = Codebar.GenerateGeometry(this.BarcodeEncodedText);

            this.InitializeStructure();
        }

        // Measure the size of the blocked UI element
        protected override Size MeasureOverride(Size availableSize)
        {
            // Applies only with a restricted ratio and an existing grid part; otherwise only the
            // base measure runs.
            if (this.RestrictAspectRatio)
            {
                if (this.DefaultBarContainer != null)
                {
                    const double narrowBarWidth = 4;
                    const double barHeight = 1;
                    // Equals 4 / 1 = 4.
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
            // Registers the StyleManager default key once base initialization has run.
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeCodebar));
        }

        /// <summary>
        /// Sends Geometry and FullText to the template's path and text block. If a part is absent,
        /// a new detached element receives the value, so no null is written and nothing shows.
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
