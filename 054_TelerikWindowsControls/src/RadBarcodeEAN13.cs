/*
 * Draws an EAN-13 barcode as a templated control. InitializeTemplateElementAccessors stores the
 * template grid in DefaultBarContainer. CreatePathFigures then encodes Text with the EAN13
 * encoder, splits the bar pattern into left and right halves around a centre guard, sizes the grid
 * from those halves and builds one geometry per section. InitializeStructure hands those
 * geometries and three caption strings to named Path and TextBlock parts of the template.
 * RenderChecksum decides whether the last digit's bars are drawn, while ShowChecksum separately
 * decides whether its digit appears in the right caption.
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
    /// Represents a barcode element containing EAN13 numbers.
    /// </summary>
    [TemplatePart(Name = DefaultBarcodeGridPartName, Type = typeof(Grid))]
    [TelerikToolboxCategory("Visualization")]
    public class RadBarcodeEAN13 : MultiSectionBarcodeBase, ISupportLeadingText
    {
        /// <summary>
        /// Shared by the TemplatePart attribute and InitializeTemplateElementAccessors, so the grid
        /// in the template must carry exactly this name.
        /// </summary>
        private const string DefaultBarcodeGridPartName = "PART_RadBarcodeEAN13";

        /// <summary>
        /// Identifies the LeadingText dependency property.
        /// </summary>
        public static readonly DependencyProperty LeadingTextProperty;

        static RadBarcodeEAN13()
        {
            // Registered with an empty default. CreatePathFigures overwrites it from the encoder
            // on every rebuild, so a value assigned from outside lasts only until the next
            // rebuild.
            LeadingTextProperty =
                DependencyProperty.Register("LeadingText",
                                            typeof(string),
                                            typeof(RadBarcodeEAN13),
                                            new PropertyMetadata(string.Empty));

            // Makes theme style lookup use this type's key instead of the base class's; the
            // constructor and OnInitialized set the same key again.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RadBarcodeEAN13), new FrameworkPropertyMetadata(typeof(RadBarcodeEAN13)));
        }

        /// <summary>
        /// Initializes a new instance of <see cref="RadBarcodeEAN13" /> type.
        /// </summary>
        [Description("Initializes a new instance of RadBarcodeEAN13 type.")]
        public RadBarcodeEAN13()
        {
            this.DefaultStyleKey = typeof(RadBarcodeEAN13);
        }

        #region ISupportLeadingText

        /// <summary>
        /// Gets or sets the LeadingText <see cref="string" />.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [Description("Gets or sets the LeadingText")]
        public string LeadingText
        {
            get
            {
               return (string)this.GetValue(LeadingTextProperty);
            }
            set
            {
               this.SetValue(LeadingTextProperty, value);
            }
        }

        #endregion
        
        internal override void InitializeTemplateElementAccessors()
        {
            // The as cast leaves DefaultBarContainer null when the part is missing or is not a
            // Grid.
            DefaultBarContainer = GetTemplateChild(DefaultBarcodeGridPartName) as Grid;
        }

        internal override void CreatePathFigures()
        {
            EAN13 ean = new EAN13();

            BarcodeEncodedText = ean.GetEncoding(this.Text);

            // Seven modules per digit, as EAN-13 encodes each digit; the checksum trim below
            // removes exactly one such unit.
            this.EncodedUnitLength = 7;

            int halfLength = this.BarcodeEncodedText.Length / 2;

            // Removing the last 7 modules drops the bars of the final digit, taken here as the
            // checksum. This happens before the halves are split, so both halves come from the
            // shortened string.
            if (!this.RenderChecksum)
            {
               this.BarcodeEncodedText = this.BarcodeEncodedText.Substring(0, this.BarcodeEncodedText.Length - this.EncodedUnitLength);
            }

            var grid = this.DefaultBarContainer;

            LeadingText = ean.LeadingTextboxText;
            LeftText = ean.LeftTextboxText;
            // ShowChecksum only affects this caption, while RenderChecksum above governs the bars.
            // With it off the last character is dropped, e.g. '123457' becomes '12345'. The
            // caption must be non-empty or Substring throws.
            RightText = ShowChecksum ? ean.RightTextboxText : ean.RightTextboxText.Substring(0, ean.RightTextboxText.Length - 1);

            // The encoding is split at the midpoint of the full encoding so the centre guard can be
            // drawn between the halves. With 84 modules each half gets 42; after the checksum trim,
            // the left half keeps 42 and the right half gets 35.
            string leftEncodedText = this.BarcodeEncodedText.Substring(0, halfLength);
            string rightEncodedText = this.BarcodeEncodedText.Substring(halfLength);

            int leftLeadingZeros = GetLeadingZeros(leftEncodedText);
            // The extra 1 on the left trailing count and on the right leading count narrows each
            // half's inner span by one module beside the centre guard, and the list below adds one
            // more to those same edge entries.
            int leftTrailingZeros = GetTrailingZeros(leftEncodedText) + 1;
            int rightLeadingZeros = GetLeadingZeros(rightEncodedText) + 1;
            int rightTrailingZeros = GetTrailingZeros(rightEncodedText);

            // Worked example for a 42-module left half whose counts are 1 leading and 0 trailing:
            // leftTrailingZeros is 1, so the left entries are 1, 40 and 2, summing to 43, one more
            // than the half. The right half likewise sums to its length plus one. These sit
            // between fixed entries of 6 and 3 at the start, 3 at the centre and 3 at the end.
            List<double> grids = new List<double>()
	        {  
                6, 3, 
                leftLeadingZeros, leftEncodedText.Length - leftLeadingZeros - leftTrailingZeros,
                leftTrailingZeros + 1,
                3,
                rightLeadingZeros + 1, rightEncodedText.Length - rightLeadingZeros - rightTrailingZeros,
                rightTrailingZeros, 3
            };

            BarcodeBase.DefineGridStructure(grids, grid);

            // Prefix, Suffix and Center are static members of EAN13, so these three geometries do
            // not depend on Text; only the left and right ones do.
            this.StartGeometry = EAN13.GenerateGeometry(EAN13.Prefix);
            this.TrailingGeometry = EAN13.GenerateGeometry(EAN13.Suffix);
            this.MiddleGeometry = EAN13.GenerateGeometry(EAN13.Center);
            this.LeftGeometry = EAN13.GenerateGeometry(leftEncodedText);
            this.RightGeometry = EAN13.GenerateGeometry(rightEncodedText);

            // Must come last: InitializeStructure copies the geometries and captions just set into
            // the template parts.
            this.InitializeStructure();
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
                double initialWidth = 37.29;
                double initialHeight = 25.93;
                // 37.29 / 25.93 is about 1.438, the width-to-height ratio handed to
                // SetGridDimensions.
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
            StyleManager.SetDefaultStyleKey(this, typeof(RadBarcodeEAN13));
        }

        /// <summary>
        /// Each part is looked up by name. When one is absent, a detached element created here
        /// takes the value, so that section simply is not shown. A part found under the name but of
        /// another type turns null through the as cast, so each must be the Path or TextBlock
        /// listed.
        /// </summary>
        private void InitializeStructure()
        {
            Path startGeometry = new Path();
            Path leftGeometry = new Path();
            Path middleGeometry = new Path();
            Path rightGeometry = new Path();
            Path trailingGeometry = new Path();

            TextBlock leadingText = new TextBlock();
            TextBlock leftText = new TextBlock();
            TextBlock rightText = new TextBlock();

            if (this.GetTemplateChild("RadBarcodeEAN13StartGeometry") != null)
            {
                startGeometry = this.GetTemplateChild("RadBarcodeEAN13StartGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13LeftGeometry") != null)
            {
                leftGeometry = this.GetTemplateChild("RadBarcodeEAN13LeftGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13MiddleGeometry") != null)
            {
                middleGeometry = this.GetTemplateChild("RadBarcodeEAN13MiddleGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13RightGeometry") != null)
            {
                rightGeometry = this.GetTemplateChild("RadBarcodeEAN13RightGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13TrailingGeometry") != null)
            {
                trailingGeometry = this.GetTemplateChild("RadBarcodeEAN13TrailingGeometry") as Path;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13LeadingText") != null)
            {
                leadingText = this.GetTemplateChild("RadBarcodeEAN13LeadingText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13LeftText") != null)
            {
                leftText = this.GetTemplateChild("RadBarcodeEAN13LeftText") as TextBlock;
            }

            if (this.GetTemplateChild("RadBarcodeEAN13RightText") != null)
            {
                rightText = this.GetTemplateChild("RadBarcodeEAN13RightText") as TextBlock;
            }

            startGeometry.Data = this.StartGeometry;
            leftGeometry.Data = this.LeftGeometry;
            middleGeometry.Data = this.MiddleGeometry;
            rightGeometry.Data = this.RightGeometry;
            trailingGeometry.Data = this.TrailingGeometry;

            leadingText.Text = LeadingText;
            leftText.Text = LeftText;
            rightText.Text = RightText;
        }
    }
}
