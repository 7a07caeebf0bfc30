/*
 * Draws text as a Code128B barcode in the control's template. InitializeTemplateElementAccessors
 * stores the template grid in DefaultBarContainer. CreatePathFigures then encodes Text with the
 * Code128B encoder, keeps the encoded string and optional checksum, divides the grid into five
 * columns, and builds the bars with the static Code128.GenerateGeometry from the encoded string.
 * InitializeStructure then hands geometry and text to the template. DefaultBarContainer is used
 * unchecked there, so the accessor has to run first. MeasureOverride can fit the grid to a 4:1
 * shape before measuring.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telerik.Windows.Controls.Barcode;
using System.Collections.Generic;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// A RadBarcode which represents text encoded using the Code128B type.
    /// </summary>
    [TelerikToolboxCategoryAttribute("Visualization")]
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    public class RadBarcode128B : SingleSectionBarcodeBase
    {
        #region Fields

        /// <summary>
        /// Template Grid part name. With the as cast, a missing or non-Grid element leaves
        /// DefaultBarContainer null.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcode128B";
        /// <summary>
        /// Optional named elements; when absent, InitializeStructure writes to detached instances
        /// instead.
        /// </summary>
        private const string PathName = "RadBarcode128BPath";
        private const string TextBlockName = "RadBarcode128BFullText";

        #endregion Fields

        #region Ctors

        /// <summary>
        /// Initializes a static instance of the <see cref="RadBarcode128B"/> class.
        /// </summary>
        static RadBarcode128B()
        {
            //// Override the metadata of the DefaultStyleKeyProperty dependency property
            DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcode128B), new FrameworkPropertyMetadata(typeof(RadBarcode128B)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RadBarcode128B"/> class.
        /// </summary>
        [System.ComponentModel.Description("Initializes a new instance of RadBarcode128B type.")]
        public RadBarcode128B()
        {
            this.DefaultStyleKey = typeof(RadBarcode128B);
        }

        #endregion Ctors

        #region General

        internal override void InitializeTemplateElementAccessors()
        {
            this.DefaultBarContainer = this.GetTemplateChild(DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            Code128B barcode = new Code128B();
            barcode.CalculateCheckSum = this.RenderChecksum;

            // Text is encoded as given and is not written back.
            this.BarcodeEncodedText = barcode.GetEncoding(this.Text);
            // The encoder receives RenderChecksum as CalculateCheckSum. The checksum appears in
            // FullText only when ShowChecksum is true.
            this.Checksum = this.ShowChecksum ? barcode.CheckSum : string.Empty;

            Grid barcodeGrid = this.DefaultBarContainer;

            this.FullText = this.Text + this.Checksum;

            int leadingZeros = BarcodeBase.GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = BarcodeBase.GetTrailingZeros(this.BarcodeEncodedText);

            // Fixed columns of 10 on each side enclose the leading-zero, bar and trailing-zero
            // columns. For example, length 60 with 10 leading and 8 trailing zeros yields 10, 10,
            // 42, 8, 10.
            var columnWidths = new List<double>() { 10, leadingZeros, this.BarcodeEncodedText.Length - leadingZeros - trailingZeros, trailingZeros, 10 };

            BarcodeBase.DefineGridStructure(columnWidths, barcodeGrid);

            // Only the encoding step uses the subset type; the geometry depends only on the
            // encoded string. Set before InitializeStructure copies it.
            Geometry = Code128.GenerateGeometry(this.BarcodeEncodedText);

            this.InitializeStructure();
        }

        /// <inheritdoc/>
        protected override System.Windows.Size MeasureOverride(System.Windows.Size availableSize)
        {
            // Skipped while the grid is missing. The ratio is 4 / 1 = 4.
            if (this.RestrictAspectRatio && this.DefaultBarContainer != null)
            {
                double columnWidths = 4;
                double rowHeights = 1;
                double ratio = columnWidths / rowHeights;

                Grid barcodeGrid = this.DefaultBarContainer;

                BarcodeBase.SetGridDimensions(ratio, availableSize, barcodeGrid, columnWidths, rowHeights);
            }

            return base.MeasureOverride(availableSize);
        }

        /// <inheritdoc/>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcode128B));
        }

        #endregion General

        #region Private methods

        /// <summary>
        /// Fetches each part by name. If one is missing, a new unattached element takes its place,
        /// so the assignments succeed but show nothing.
        /// </summary>
        private void InitializeStructure()
        {
            var path = new Path();
            var textBlock = new TextBlock();

            if (this.GetTemplateChild(PathName) != null)
            {
                path = this.GetTemplateChild(PathName) as Path;
            }

            if (this.GetTemplateChild(TextBlockName) != null)
            {
                textBlock = this.GetTemplateChild(TextBlockName) as TextBlock;
            }

            path.Data = this.Geometry;
            textBlock.Text = this.FullText;
        }

        #endregion Private methods
    }
}
