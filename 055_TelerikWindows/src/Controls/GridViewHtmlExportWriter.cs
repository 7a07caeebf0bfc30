/*
 * Writes the grid export as an HTML table. Each element first goes through
 * RaiseExportingEventAndGetData; a null result skips that element, and RenderRowBegin reports the
 * skip by returning false. The override turns the handler's GridViewHtmlVisualExportParameters
 * into the style and attribute strings of ExportData, which Attributes writes into the opening
 * tag. Data cells are formatted with the options' culture and encoded only when asked, while
 * header, footer and merged header cells are always encoded.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.ExportHelpers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Writes the grid as an HTML table: a row per header, item, group header and footer; the look
    /// a handler sets in the visual parameters becomes the style of the tags.
    /// </summary>
    internal class GridViewHtmlExportWriter : GridViewExportWriter
    {
        public GridViewHtmlExportWriter(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
        }

        protected override string GetEscapedString(string source, ExportFormat format)
        {
            // HTML-encodes the text whatever the export format, so markup characters in cell
            // values can't open or close tags.
            return WebUtility.HtmlEncode(source);
        }

        protected override void RenderEndTag(ExportElement element)
        {
            // Rows close with tr, cells with td and the table with table; any other element writes
            // an empty string.
            this.Write(IsRow(element) ? "</tr>" : IsCell(element) ? "</td>" : element == ExportElement.Table ? "</table>" : string.Empty);
        }

        protected override void RenderDataCells(object item)
        {
            foreach (var column in this.Columns)
            {
                var args = new GridViewExportEventArgs(ExportElement.Cell, this.Options.Format, column.GetCellContent(item), column);
                var data = this.RaiseExportingEventAndGetData(args);
                if (data != null)
                {
                    // IConvertible values such as numbers and dates use ActualCulture, so 1234.5
                    // under a German culture becomes "1234,5". Other values go through
                    // string.Format, and a null value gives an empty string.
                    var text = string.Format(CultureInfo.InvariantCulture, "{0}", data.Value is IConvertible ? ((IConvertible)data.Value).ToString(this.Options.ActualCulture) : data.Value);
                    // A value whose ShouldEncodeValue is false is written as raw markup.
                    this.RenderCell(data, data.ShouldEncodeValue ? this.GetEscapedString(text, this.Options.Format) : text, 1);
                    // The exported event is raised only for cells that were written; skipped cells
                    // raise nothing.
                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Cell, this.Options.Format, column, this));
                }
            }
        }

        protected override void RenderDataRow(object item, GridViewExportEventArgs args, ExportData data)
        {
            // The row's style and attributes come from the data the caller passes in, not from a
            // new event raised here.
            this.Write("<tr" + Attributes(data) + ">");
            this.RenderDataCells(item);
            this.RenderEndTag(ExportElement.Row);
            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Row, this.Options.Format, item, this));
        }

        protected override void RenderTableBegin()
        {
            var data = this.RaiseExportingEventAndGetData(new GridViewExportEventArgs(ExportElement.Table, this.Options.Format, null, null));
            // The table is never skipped; with null data the tag is written with no attributes.
            this.Write("<table" + (data != null ? Attributes(data) : string.Empty) + ">");
        }

        protected override void RenderTableEnd()
        {
            this.RenderEndTag(ExportElement.Table);
            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Table, this.Options.Format, null, this));
        }

        protected override bool RenderRowBegin(ExportElement element, object context)
        {
            var data = this.RaiseExportingEventAndGetData(new GridViewExportEventArgs(element, this.Options.Format, null, context));
            if (data == null)
            {
                // No tr was written, and false tells the caller so.
                return false;
            }

            this.Write("<tr" + Attributes(data) + ">");
            return true;
        }

        protected override void RenderMergedHeaderCells(CommonHeaderPresenter commonHeaderPresenter, int rowIndex)
        {
            foreach (var groupHeader in commonHeaderPresenter.GetExportableCellsAtRow(rowIndex))
            {
                var args = new GridViewExportEventArgs(ExportElement.CommonColumnHeader, this.Options.Format, groupHeader.Content, null);
                var data = this.RaiseExportingEventAndGetData(args);
                if (data != null)
                {
                    // The header's span becomes the colspan, which RenderCell writes only when the
                    // span is above 1.
                    this.RenderCell(data, this.GetEscapedString(string.Format(CultureInfo.InvariantCulture, "{0}", data.Value), this.Options.Format), groupHeader.ExportedElementColumnSpan);
                }
            }
        }

        protected override void RenderHeaderOrFooterCells(ExportElement element, object context)
        {
            foreach (var column in this.Columns)
            {
                // When the column has no content for this element, the context object becomes the
                // exported value.
                var args = new GridViewExportEventArgs(element, this.Options.Format, column.GetCellContent(element) ?? context, column);
                var data = this.RaiseExportingEventAndGetData(args);
                if (data != null)
                {
                    // Runs before the cell is written, so any change it makes to data is what gets
                    // rendered.
                    GridViewExportWriter.GetAggregateResults(element, context, column, data);
                    this.RenderCell(data, this.GetEscapedString(string.Format(CultureInfo.InvariantCulture, "{0}", data.Value), this.Options.Format), 1);
                }
            }
        }

        /// <summary>
        /// The handler's visual parameters become the style and attributes of the element's tag.
        /// </summary>
        protected override ExportData RaiseExportingEventAndGetData(GridViewElementExportingEventArgs args)
        {
            var data = base.RaiseExportingEventAndGetData(args);
            var visual = args.VisualParameters as GridViewHtmlVisualExportParameters;
            if (data == null || visual == null)
            {
                return data;
            }

            // The handler's Styles are copied, so they are never changed here, and each typed
            // property below overrides the CSS key of the same name. If Styles has color set to
            // red and Foreground is blue, color becomes "#0000FF".
            var styles = new Dictionary<string, string>(visual.Styles);
            if (visual.Background.HasValue)
            {
                styles["background-color"] = ToHtml(visual.Background.Value);
            }

            if (visual.Foreground.HasValue)
            {
                styles["color"] = ToHtml(visual.Foreground.Value);
            }

            if (visual.FontFamily != null)
            {
                styles["font-family"] = visual.FontFamily.Source;
            }

            if (visual.FontSize.HasValue)
            {
                // The invariant culture keeps the decimal point, so 12.5 becomes "12.5px" under
                // any culture.
                styles["font-size"] = visual.FontSize.Value.ToString(CultureInfo.InvariantCulture) + "px";
            }

            if (visual.FontWeight.HasValue)
            {
                // The CSS weight is the OpenType number, so Bold gives "700".
                styles["font-weight"] = visual.FontWeight.Value.ToOpenTypeWeight().ToString(CultureInfo.InvariantCulture);
            }

            if (visual.TextAlignment.HasValue)
            {
                styles["text-align"] = visual.TextAlignment.Value.ToString().ToLowerInvariant();
            }

            if (visual.VerticalAlignment.HasValue)
            {
                // Center maps to CSS "middle"; every other value is its lower-case name, so Top
                // gives "top".
                styles["vertical-align"] = visual.VerticalAlignment.Value == System.Windows.VerticalAlignment.Center ? "middle" : visual.VerticalAlignment.Value.ToString().ToLowerInvariant();
            }

            if (visual.Width.HasValue)
            {
                styles["width"] = visual.Width.Value.ToString(CultureInfo.InvariantCulture) + "px";
            }

            if (visual.Height.HasValue)
            {
                styles["height"] = visual.Height.Value.ToString(CultureInfo.InvariantCulture) + "px";
            }

            // Written as "key:value" pairs joined by ";", replacing any style the data already
            // had.
            data.Style = string.Join(";", styles.Select(s => s.Key + ":" + s.Value));
            // Attribute values are HTML-encoded and names are not; empty Attributes give an empty
            // string.
            data.Attributes = string.Join(" ", visual.Attributes.Select(a => a.Key + "=\"" + WebUtility.HtmlEncode(a.Value) + "\""));
            return data;
        }

        private void RenderCell(ExportData data, string text, int columnSpan)
        {
            this.Write("<td" + Attributes(data) + (columnSpan > 1 ? " colspan=\"" + columnSpan.ToString(CultureInfo.InvariantCulture) + "\"" : string.Empty) + ">");
            this.Write(text);
            this.RenderEndTag(ExportElement.Cell);
        }

        private static string Attributes(ExportData data)
        {
            var result = new StringBuilder();
            if (!string.IsNullOrEmpty(data.Style))
            {
                // The style string is inserted as built, inside double quotes.
                result.Append(" style=\"").Append(data.Style).Append('"');
            }

            if (!string.IsNullOrEmpty(data.Attributes))
            {
                result.Append(' ').Append(data.Attributes);
            }

            return result.ToString();
        }

        private static string ToHtml(Color color)
        {
            // Only red, green and blue are written and alpha is dropped, so R 255, G 128, B 0
            // gives "#FF8000".
            return string.Format(CultureInfo.InvariantCulture, "#{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B);
        }
    }
}
