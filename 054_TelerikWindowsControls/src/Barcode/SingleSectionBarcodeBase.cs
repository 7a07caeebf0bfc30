/*
 * Gives a single-section barcode one GeometryGroup for all its bars and one string for its
 * human-readable text, both stored as dependency properties behind internal wrappers. The
 * RadBarcode controls in this document fill both in CreatePathFigures, then copy them onto their
 * template's Path and TextBlock.
 */
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.Barcode
{
    /// <summary>
    /// Represents a single-section barcode, such as Code 128 and Code 39.
    /// </summary>
    public abstract class SingleSectionBarcodeBase : BarcodeBase
    {
        #region Dependency properties

        /// <summary><see cref="PathGeometry"/> for BarcodeGeometry.Data.</summary>
        public static readonly DependencyProperty GeometryProperty = DependencyProperty.Register(
            "Geometry", typeof(GeometryGroup), typeof(SingleSectionBarcodeBase), new PropertyMetadata(new GeometryGroup()));

        /// <summary><see cref="TextBlock"/> for FullBarcodeText.Text.</summary>
        public static readonly DependencyProperty FullTextProperty = DependencyProperty.Register(
            "FullText", typeof(string), typeof(SingleSectionBarcodeBase), new PropertyMetadata(string.Empty));

#endregion //Dependency Properties

        #region Properties

        /// <summary>
        /// Until assigned, this reads the one GeometryGroup from the registration metadata, which
        /// every instance without a value shares.
        /// </summary>
        internal GeometryGroup Geometry
        {
            get { return (GeometryGroup)this.GetValue(GeometryProperty); }
            set { this.SetValue(GeometryProperty, value); }
        }

        /// <summary>Gets or sets the FullText</summary>
        [System.ComponentModel.Description("Gets or sets the FullText")]
        internal string FullText
        {
            // Set to Text followed by Checksum; Checksum is empty when ShowChecksum is off.
            get { return (string)this.GetValue(FullTextProperty); }
            set { this.SetValue(FullTextProperty, value); }
        }

        #endregion //Properties
    }
}
