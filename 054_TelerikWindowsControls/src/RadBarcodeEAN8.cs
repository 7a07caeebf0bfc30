/*
 * Draws an EAN-8 barcode through the same steps as the EAN-13 control.
 * InitializeTemplateElementAccessors stores the template grid, and CreatePathFigures encodes Text
 * with EAN8, splits the bars into left and right halves around a centre guard, sizes the grid from
 * those halves and builds five section geometries. InitializeStructure then copies the geometries
 * and two captions into named template parts. It has no leading caption, and its grid list and
 * measure constants differ from the EAN-13 ones. RenderChecksum governs the checksum bars and
 * ShowChecksum the checksum digit in the right caption.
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
    /// Represents a barcode element containing EAN8 numbers. 
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodeEAN8 : MultiSectionBarcodeBase
    {
        /// <summary>
        /// Used by both the TemplatePart attribute and InitializeTemplateElementAccessors, so the
        /// template's grid must use this name.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeEAN8";

        static RadBarcodeEAN8()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodeEAN8), new FrameworkPropertyMetadata(typeof(RadBarcodeEAN8)));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcodeEAN8" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodeEAN8 type.")]
        public RadBarcodeEAN8()
        {
            this.DefaultStyleKey = typeof(RadBarcodeEAN8);
        }
        
        internal override void InitializeTemplateElementAccessors()
        {
            // A missing part or a part that is not a Grid leaves DefaultBarContainer null.
            DefaultBarContainer = GetTemplateChild(DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            EAN8 ean = new EAN8();

            BarcodeEncodedText = ean.GetEncoding(this.Text);

            // Each EAN-8 digit is seven modules wide, so the trim below removes the bars of
            // exactly one digit.
            this.EncodedUnitLength = 7;

            // Fixed before the trim. For example, if the encoding were 56 modules, halfLength is
            // 28; with RenderChecksum off the string shrinks to 49, leaving 28 on the left and 21
            // on the right.
            int halfLength = this.BarcodeEncodedText.Length / 2;

            if (!this.RenderChecksum)
            {
                this.BarcodeEncodedText = this.BarcodeEncodedText.Substring(0, this.BarcodeEncodedText.Length - this.EncodedUnitLength);
            }

            var grid = this.DefaultBarContainer;

            LeftText = ean.LeftTextboxText;
            // Drops the last caption character when ShowChecksum is off, independently of
            // RenderChecksum; the caption must not be empty or Substring throws.
            RightText = ShowChecksum ? ean.RightTextboxText : ean.RightTextboxText.Substring(0, ean.RightTextboxText.Length - 1);

            // The encoding is split at the midpoint of the full encoding so the centre guard falls
            // between the two halves.
            string leftEncodedText = this.BarcodeEncodedText.Substring(0, halfLength);
            string rightEncodedText = this.BarcodeEncodedText.Substring(halfLength);

            // Unlike the EAN-13 control, no extra 1 is added to these counts; the +1 appears only
            // in the grid list, on the left trailing entry and the right leading entry.
            int leftLeadingZeros = GetLeadingZeros(leftEncodedText);
            int leftTrailingZeros = GetTrailingZeros(leftEncodedText);
            int rightLeadingZeros = GetLeadingZeros(rightEncodedText);
            int rightTrailingZeros = GetTrailingZeros(rightEncodedText);

            // Order: 3, then the left half's leading run, inner span and trailing entry, 3 for the
            // centre, the right half's three entries, and a final 3. Example with a 28-module left
            // half counted as 0 leading and 1 trailing: the entries are 0, 27 and 2, which sum to
            // 29. Each half's entries sum to its length plus one.
            List<double> grids = new List<double>()
                                                     {  
                                                        3, 
                                                        leftLeadingZeros, leftEncodedText.Length - leftLeadingZeros - leftTrailingZeros,
                                                        leftTrailingZeros + 1,
                                                        3,
                                                        rightLeadingZeros + 1, rightEncodedText.Length - rightLeadingZeros - rightTrailingZeros,
                                                        rightTrailingZeros, 3
                                                     };

            BarcodeBase.DefineGridStructure(grids, grid);

            // The start, trailing and centre geometries come from static EAN8 members and do not
            // depend on Text.
            this.StartGeometry = EAN8.GenerateGeometry(EAN8.Prefix);
            this.TrailingGeometry = EAN8.GenerateGeometry(EAN8.Suffix);
            this.MiddleGeometry = EAN8.GenerateGeometry(EAN8.Center);
            this.LeftGeometry = EAN8.GenerateGeometry(leftEncodedText);
            this.RightGeometry = EAN8.GenerateGeometry(rightEncodedText);

            // Runs last so the template parts receive the geometries and captions set above.
            this.InitializeStructure();
        }

        /// <summary>
        /// Measure the content.
        /// </summary>
        /// <param name="availableSize"><see cref="Size"/></param>
        /// <returns><see cref="Size"/></returns>
        protected override Size MeasureOverride(Size availableSize)
        {
            // Skipped unless RestrictAspectRatio is on and the grid was found; the width, height
            // and ratio below are passed as given to SetGridDimensions.
            if (this.RestrictAspectRatio && this.DefaultBarContainer != null)
            {
                double initialWidth = 26.73;
                double initialHeight = 21.31;
                double initialAspectRatio = 0.852680293096799;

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
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeEAN8));
        }

        /// <summary>
        /// Same fallback as the EAN-13 control: an absent part gets a detached element, so its
        /// value is not shown. A part of the wrong type becomes null through the as cast.
        /// </summary>
        private void InitializeStructure()
        {
            Path startGeometry = new Path();
            Path leftGeometry = new Path();
            Path middleGeometry = new Path();
            Path rightGeometry = new Path();
            Path trailingGeometry = new Path();
            
            TextBlock leftText = new TextBlock();
            TextBlock rightText = new TextBlock();

            if (this.GetTemplateChild("RadBarcodeEAN8StartGeometry") != null)
            {
                startGeometry = this.GetTemplateChild("RadBarcodeEAN8StartGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN8LeftGeometry") != null)
            {
                leftGeometry = this.GetTemplateChild("RadBarcodeEAN8LeftGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN8MiddleGeometry") != null)
            {
                middleGeometry = this.GetTemplateChild("RadBarcodeEAN8MiddleGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN8RightGeometry") != null)
            {
                rightGeometry = this.GetTemplateChild("RadBarcodeEAN8RightGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN8TrailingGeometry") != null)
            {
                trailingGeometry = this.GetTemplateChild("RadBarcodeEAN8TrailingGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN8LeftText") != null)
            {
                leftText = this.GetTemplateChild("RadBarcodeEAN8LeftText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeEAN8RightText") != null)
            {
                rightText = this.GetTemplateChild("RadBarcodeEAN8RightText") as TextBlock;
            }

            // Reads values set by CreatePathFigures, so this method is only meaningful right after
            // that call.
            startGeometry.Data = this.StartGeometry;
            leftGeometry.Data = this.LeftGeometry;
            middleGeometry.Data = this.MiddleGeometry;
            rightGeometry.Data = this.RightGeometry;
            trailingGeometry.Data = this.TrailingGeometry;

            leftText.Text = LeftText;
            rightText.Text = RightText;
        }
    }
}
