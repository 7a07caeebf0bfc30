/*
 * Draws an MSI barcode as a single bar section with one caption. CreatePathFigures normalises Text
 * with CodeMSI.ValidateValue and encodes it with a CodeMSI encoder configured from RenderChecksum
 * and ChecksumType. It then builds one geometry and a caption made of the text plus any shown
 * checksum. The grid gets three entries that split the encoding into a leading run, the bars and a
 * trailing run. InitializeStructure hands the geometry and caption to two named template parts,
 * and changing ChecksumType rebuilds everything once the template grid has been found.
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
    /// Represents a barcode element containing Modified Plessey numbers. 
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodeMSI : SingleSectionBarcodeBase
    {
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeMSI";

        /// <summary>
        /// Identifies the ChecksumType dependency property.
        /// </summary>
        public static readonly DependencyProperty ChecksumTypeProperty =
            DependencyProperty.Register(
                    "ChecksumType",
                    typeof(CheckMSI),
                    typeof(RadBarcodeMSI),
                    new PropertyMetadata(CheckMSI.Modulo10, ChecksumTypeChangedHandler));

        /// <summary>
        /// Names of the Path and TextBlock parts looked up by InitializeStructure; the template
        /// must use these exact names for the bars and caption to appear.
        /// </summary>
        private const string PathName = "RadBarcodeMSIPath";
        private const string TextBlockName = "RadBarcodeMSIFullText";

        static RadBarcodeMSI()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodeMSI), new FrameworkPropertyMetadata(typeof(RadBarcodeMSI)));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcodeMSI" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodeMSI type.")]
        public RadBarcodeMSI()
        {
            this.DefaultStyleKey = typeof(RadBarcodeMSI);
        }

        /// <summary>
        /// Gets or sets the type of the checksum.
        /// </summary>
        /// <value>The type of the checksum.</value>
        public CheckMSI ChecksumType
        {
            get
            {
                return (CheckMSI)this.GetValue(ChecksumTypeProperty);
            }
            set
            {
                this.SetValue(ChecksumTypeProperty, value);
            }
        }
        
        internal override void InitializeTemplateElementAccessors()
        {
            DefaultBarContainer = GetTemplateChild(DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            // RenderChecksum maps to CalculateCheckSum, so it decides whether check characters are
            // part of the encoding, and ChecksumType, Modulo10 by default, selects the algorithm.
            CodeMSI msi = new CodeMSI
                      {
                          CalculateCheckSum = this.RenderChecksum,
                          Algorithm = this.ChecksumType
                      };

            // The validated value is written back to Text before encoding, so the bars, FullText
            // and Text all use the same string.
            this.Text = CodeMSI.ValidateValue(this.Text);

            this.BarcodeEncodedText = msi.GetEncoding(this.Text);
            // ShowChecksum only governs the caption; with it off, Checksum is empty and FullText
            // is just Text.
            this.Checksum = ShowChecksum ? msi.CheckSum : string.Empty;
            var grid = this.DefaultBarContainer;
            this.FullText = this.Text + this.Checksum;

            // If these counts are 2 and 3 for a 40-character encoding, the entries are 2, 35 and
            // 3. The three entries always add up to the encoding's length.
            int leadingZeros = GetLeadingZeros(this.BarcodeEncodedText);
            int trailingZeros = GetTrailingZeros(this.BarcodeEncodedText);
            List<double> grids = new List<double>()
	        {  
                leadingZeros, this.BarcodeEncodedText.Length - leadingZeros - trailingZeros, trailingZeros
            };

            BarcodeBase.DefineGridStructure(grids, grid);

            this.Geometry = CodeMSI.GenerateGeometry(this.BarcodeEncodedText);

            this.InitializeStructure();
        }

        /// <summary>
        /// ChecksumType property changed handler.
        /// </summary>
        /// <param name="source">RadBarcodeMSI</param>
        /// <param name="eventArgs">DependencyPropertyChangedEventArgs</param>
        protected static void ChecksumTypeChangedHandler(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            // Registered only on RadBarcodeMSI, so the cast sees this control. The container check
            // skips rebuilding before the template grid is found, leaving the new ChecksumType for
            // the next CreatePathFigures call.
            var radBarcodeMSI = source as BarcodeBase;
            if (radBarcodeMSI.DefaultBarContainer != null)
            {
                radBarcodeMSI.CreatePathFigures();
            }
        }

        /// <summary>
        /// Measure the content.
        /// </summary>
        /// <param name="availableSize"><see cref="Size"/></param>
        /// <returns><see cref="Size"/></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (this.RestrictAspectRatio && this.DefaultBarContainer != null)
            {
                double initialWidth = 4; 
                double initialHeight = 1;
                // 4 by 1 gives a width-to-height ratio of 4.0 for SetGridDimensions.
                double initialAspectRatio = initialWidth / initialHeight;

                var grid = this.DefaultBarContainer;
                BarcodeBase.SetGridDimensions(initialAspectRatio, availableSize, grid, initialWidth, initialHeight);
            }

            return base.MeasureOverride(availableSize);
        }
        
        /// <summary>
        /// Called when the initialization is about to end.
        /// </summary>
        /// <param name="e"><see cref="System.EventArgs"/></param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeMSI));
        }

        /// <summary>
        /// As in the EAN controls, an absent part gets a detached element, so the value is dropped.
        /// A part with the right name but the wrong type makes the as cast return null.
        /// </summary>
        private void InitializeStructure()
        {
            Path barcodeGeometry = new Path();
            TextBlock barText = new TextBlock();

            if (this.GetTemplateChild(PathName) != null)
            {
                barcodeGeometry = this.GetTemplateChild(PathName) as Path;
            }

            if (this.GetTemplateChild(TextBlockName) != null)
            {
                barText = this.GetTemplateChild(TextBlockName) as TextBlock;
            }

            barcodeGeometry.Data = this.Geometry;
            barText.Text = this.FullText;
        }
    }
}
