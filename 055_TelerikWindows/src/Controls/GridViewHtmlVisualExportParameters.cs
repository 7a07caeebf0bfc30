/*
 * Holds the optional look of one HTML export element. Null properties add nothing to the tag.
 * Styles and Attributes start empty: the writer copies Styles and lets the typed properties
 * override CSS keys of the same name, then writes Attributes as name="value" pairs with encoded
 * values.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace Telerik.Windows.Controls.GridView.ExportHelpers
{
    /// <summary>
    /// The look of an element exported to HTML; set values become style and attributes of its tag.
    /// </summary>
    public class GridViewHtmlVisualExportParameters
    {
        public GridViewHtmlVisualExportParameters()
        {
            this.Styles = new Dictionary<string, string>();
            this.Attributes = new Dictionary<string, string>();
        }

        public TextAlignment? TextAlignment { get; set; }

        public VerticalAlignment? VerticalAlignment { get; set; }

        public Color? Background { get; set; }

        public Color? Foreground { get; set; }

        public FontFamily FontFamily { get; set; }

        public double? FontSize { get; set; }

        public FontWeight? FontWeight { get; set; }

        public double? Width { get; set; }

        public double? Height { get; set; }

        public IDictionary<string, string> Styles { get; private set; }

        public IDictionary<string, string> Attributes { get; private set; }
    }
}
