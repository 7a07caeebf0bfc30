/*
 * Writes the grid as an ExcelML (XML Spreadsheet) workbook. RenderTableBegin emits the XML prolog,
 * the styles gathered from the source plus a built-in GeneralDate style, and opens the Worksheet
 * and Table. RenderRowBegin and RenderDataRow open Row elements, and the cell renderers write Cell
 * elements with one-based ss:Index values. Cell types are chosen from each value's runtime type or
 * from the visual export parameters. Column width tags are written once, before the first header
 * row, with columnTagsAlreadyRendered guarding the repeat. RenderTableEnd closes the table, adds
 * an AutoFilter over the header row when headers are shown, and closes the worksheet and workbook.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    internal class GridViewExcelMLExportWriter : GridViewExportWriter
    {
        /// <summary>
        /// Set after the Column width elements have been written, so a second header row does not
        /// emit them again.
        /// </summary>
        private bool columnTagsAlreadyRendered;

        public GridViewExcelMLExportWriter(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {
        }

        protected override string GetEscapedString(string source, ExportFormat format)
        {
            // The ampersand must be replaced first; otherwise the ampersands introduced by &lt;
            // and &gt; would be escaped again. For example, a<b&c becomes a&lt;b&amp;c.
            return source.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
        }

        protected override void RenderEndTag(ExportElement element)
        {
            this.Write("</");
            if (element == ExportElement.Table)
            {
                string tagName = "Table";
                this.Write(tagName);
            }
            else if (GridViewExportWriter.IsRow(element))
            {
                string tagName = "Row";
                this.Write(tagName);
            }
            else if (GridViewExportWriter.IsCell(element))
            {
                string tagName = "Cell";
                this.Write(tagName);
            }

            // Cell end tags stay on the same line as their content, while Row and Table end tags
            // end the line.
            if (GridViewExportWriter.IsCell(element))
            {
                this.Write(">");
            }
            else
            {
                this.WriteLine(">");
            }
        }

        /// <summary>
        /// Writes one Cell element per column whose exporting event yields data, choosing both the
        /// ExcelML type and the text from the value's runtime type.
        /// </summary>
        protected override void RenderDataCells(object item)
        {
            foreach (var column in this.Columns)
            {
                var args = new GridViewExportEventArgs(ExportElement.Cell, this.Options.Format, column.GetCellContent(item), column);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    var strValue = string.Format("{0}", data.Value is IConvertible ?
                                                        ((IConvertible)data.Value).ToString(this.Options.ActualCulture) :
                                                        data.Value);

                    var encodedValue = data.ShouldEncodeValue ? this.GetEscapedString(strValue, Options.Format) : strValue;
                    // A null value is treated as object, which maps to the String type.
                    var dataType = data.Value != null ? data.Value.GetType() : typeof(object);

                    var cellValue = strValue;
                    string metadata = string.Empty;
                    if (dataType == typeof(bool))
                    {
                        if (data.Value != null)
                        {
                            // Booleans are written as 1 or 0, the form the Boolean cell type uses.
                            cellValue = (bool)data.Value ? "1" : "0";
                        }
                        else
                        {
                            cellValue = "0";
                        }
                    }
                    else if (dataType == typeof(DateTime))
                    {
                        // Without a column format string, dates get the GeneralDate style and an
                        // invariant, ISO-like text so the cell is typed DateTime. With a format
                        // string, the type is switched to string and the culture-formatted text is
                        // kept.
                        if (string.IsNullOrEmpty(GridViewExcelMLExportWriter.DataFormatStringSafeAccess(column)))
                        {
                            metadata = "ss:StyleID=\"GeneralDate\"";
                            cellValue = data.Value != null ? ((DateTime)data.Value).ToString("yyyy-MM-ddTHH:mm:sss.fff", CultureInfo.InvariantCulture) : string.Empty;
                        }
                        else
                        {
                            dataType = typeof(string);
                        }
                    }
                    else if (dataType.IsNumericType())
                    {
                        var numericValue = data.Value as IConvertible;
                        if (numericValue != null)
                        {
                            // Numbers use the invariant culture so the decimal separator is always
                            // a dot, e.g. 1234.5 stays 1234.5 under any UI culture.
                            cellValue = numericValue.ToString(System.Globalization.CultureInfo.InvariantCulture); // always use invariant culture for the numbers in excel
                        }
                    }
                    else
                    {
                        // Only values that are not bool, DateTime or numeric receive the
                        // XML-escaped text.
                        cellValue = encodedValue;
                    }

                    var excelMlParams = args.VisualParameters as GridViewExcelMLVisualExportParameters;

                    // A DataType set in the visual parameters overrides the type inferred from the
                    // value.
                    var excelType = excelMlParams.DataType != null ? excelMlParams.DataType.ToString() : GetExcelMLType(dataType);
                    // The one-based index pins the cell to its own column even when earlier cells
                    // were skipped; the third column gets ss:Index="3".
                    string indexAttribute = string.Format("ss:Index=\"{0}\"", this.Columns.IndexOf(column) + 1); // the Column attributes are one based
                    string dataTag = string.Format("<Data ss:Type=\"{0}\">{1}</Data>", excelType, cellValue);
                    // A StyleId from the visual parameters replaces any metadata set above,
                    // including the GeneralDate style for dates.
                    metadata = excelMlParams.StyleId != null ? string.Format("ss:StyleID=\"{0}\"", excelMlParams.StyleId) : metadata;

                    this.Write("<Cell {0} {1}>", indexAttribute, metadata);
                    this.Write("{0}", dataTag);
                    this.RenderEndTag(args.Element);

                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Cell, this.Options.Format, column, this));
                }
            }
        }

        /// <summary>
        /// Reads DataFormatString through the column's Dispatcher.Invoke, so the read runs
        /// synchronously on the thread that owns the column as a dependency object. The cast throws
        /// if the column is not a DependencyObject.
        /// </summary>
        private static string DataFormatStringSafeAccess(IExportableColumn column)
        {
            string dataFormatString = null;
            DependencyObject columnObject = (DependencyObject)column;
            columnObject.Dispatcher.Invoke(() =>
            {
                dataFormatString = column.DataFormatString;
            });
            return dataFormatString;
        }

        protected override void RenderDataRow(object item, GridViewExportEventArgs args, ExportData data)
        {
            // The Row start tag carries a height and/or a style depending on which of RowHeight
            // and StyleId are set.
            var styleAndHeightParams = args.VisualParameters as GridViewExcelMLVisualExportParameters;
            if (styleAndHeightParams != null)
            {
                if (styleAndHeightParams.RowHeight != null)
                {
                    if (styleAndHeightParams.StyleId != null)
                    {
                        // Height is formatted with the invariant culture, so 20.5 is written as
                        // ss:Height="20.5" rather than with a comma.
                        this.WriteLine(string.Format(CultureInfo.InvariantCulture, "<Row ss:Height=\"{0}\" ss:StyleID=\"{1}\">", styleAndHeightParams.RowHeight.Value, styleAndHeightParams.StyleId));
                    }
                    else
                    {
                        this.WriteLine(string.Format(CultureInfo.InvariantCulture, "<Row ss:Height=\"{0}\">", styleAndHeightParams.RowHeight.Value));
                    }
                }
                else if (styleAndHeightParams.StyleId != null)
                {
                    this.WriteLine(string.Format("<Row ss:StyleID=\"{0}\">", styleAndHeightParams.StyleId));
                }
                else
                {
                    this.WriteLine(string.Format("<Row>"));
                }
            }

            this.RenderDataCells(item);
            // The Row is closed after all cells are written, then the row-exported callback fires.
            this.RenderEndTag(args.Element);

            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Row, this.Options.Format, item, this));
        }

        protected override void RenderTableBegin()
        {
            GridViewExportEventArgs tableEventArgs = new GridViewExportEventArgs(ExportElement.Table, this.Options.Format, null, this);
            // The table-level exporting event is raised before anything is written, so its
            // VisualParameters can supply the Table style further down.
            this.RaiseExportingEventAndGetData(tableEventArgs);

            this.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\"?>");
            this.WriteLine("<?mso-application progid=\"Excel.Sheet\"?>");
            this.WriteLine("<Workbook xmlns:ss=\"urn:schemas-microsoft-com:office:spreadsheet\" xmlns:o=\"urn:schemas-microsoft-com:office:office\" xmlns:x=\"urn:schemas-microsoft-com:office:excel\" xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\">");
            this.WriteLine("<Styles>");
            var arg = new ExcelMLStylesEventArgs();
            // The source fills arg.Styles, and those styles are written ahead of the built-in
            // GeneralDate style that date cells refer to.
            this.Source.OnInitializingExcelMLStyles(arg);

            this.RenderStyles(arg.Styles);
            this.WriteLine("<Style ss:ID=\"GeneralDate\">");
            this.WriteLine("<NumberFormat ss:Format=\"General Date\"/>");
            this.WriteLine("</Style>");

            this.WriteLine("</Styles>");
            this.WriteLine("<Worksheet ss:Name=\"Worksheet1\">");

            var styleParams = tableEventArgs.VisualParameters as GridViewExcelMLVisualExportParameters;

            if (styleParams.StyleId == null)
            {
                this.WriteLine("<Table>");
            }
            else
            {
                this.WriteLine(string.Format("<Table ss:StyleID='{0}'>", styleParams.StyleId));
            }
        }

        protected override void RenderTableEnd()
        {
            // Table must be closed before AutoFilter, which belongs to the Worksheet and follows
            // the Table.
            this.RenderEndTag(ExportElement.Table);

            if (this.Options.ShowColumnHeaders)
            {
                RenderAutoFilterExcelmlTags();
            }

            this.WriteLine("</Worksheet>");
            this.WriteLine("</Workbook>");

            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Table, this.Options.Format, null, this));
        }

        /// <summary>
        /// Each style is converted by ExcelMLStyle.ParseStyle; styles it returns null for are
        /// skipped, and the rest are joined by newlines and written at once.
        /// </summary>
        private void RenderStyles(List<ExcelMLStyle> styles)
        {
            StringBuilder sb = new StringBuilder();
            foreach (var style in styles)
            {
                var styleElement = ExcelMLStyle.ParseStyle(style);
                if (styleElement != null)
                {
                    sb.Append(styleElement.ToString());
                    sb.Append("\n");
                }
            }
            this.WriteLine(sb.ToString());
        }

        protected override bool RenderRowBegin(ExportElement element, object context)
        {
            var args = new GridViewExportEventArgs(element, this.Options.Format, null, context);
            var data = this.RaiseExportingEventAndGetData(args);

            if (data != null)
            {
                // Column width tags must come before the first Row in the Table, so they are
                // emitted just ahead of the first header row.
                if (element == ExportElement.CommonColumnHeadersRow ||
                    element == ExportElement.HeaderRow)
                {
                    this.RenderExcelmlColumnTags();
                }

                this.WriteLine("<Row>");
                return true;
            }

            return false;
        }

        protected override void RenderMergedHeaderCells(CommonHeaderPresenter commonHeaderPresenter, int rowIndex)
        {
            // Tracks the zero-based column where the next merged header starts.
            int currentColumnIndex = 0;
            foreach (var groupHeader in commonHeaderPresenter.GetExportableCellsAtRow(rowIndex))
            {
                int colSpan = groupHeader.ExportedElementColumnSpan;

                var args = new GridViewExportEventArgs(ExportElement.CommonColumnHeader, this.Options.Format, groupHeader.Content, null);
                var styledParams = args.VisualParameters as GridViewExcelMLVisualExportParameters;
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    var strValue = string.Format("{0}", data.Value);
                    strValue = data.ShouldEncodeValue ? this.GetEscapedString(strValue, Options.Format) : strValue;

                    // MergeAcross counts the extra columns, so a span of 3 gives
                    // ss:MergeAcross="2".
                    string mergeAcross = string.Format("ss:MergeAcross=\"{0}\"", colSpan - 1);
                    string index = string.Format("ss:Index=\"{0}\"", currentColumnIndex + 1);
                    string dataIndex = string.Format("<Data ss:Type=\"String\">{0}</Data>", strValue);
                    string styleAttribute = styledParams.StyleId != null ? string.Format("ss:StyleID=\"{0}\"", styledParams.StyleId) : string.Empty;

                    this.Write("<Cell {0} {3} {1}>{2}</Cell>", mergeAcross, index, dataIndex, styleAttribute);

                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.CommonColumnHeader, this.Options.Format, null, this));
                }

                // The index advances even for skipped headers, so later headers keep their place.
                // For spans 2 then 3, the headers start at ss:Index="1" and ss:Index="3".
                currentColumnIndex += groupHeader.ExportedElementColumnSpan;
            }
        }

        /// <summary>
        /// Header and footer cells are always typed String after aggregate results are applied, and
        /// they are placed by one-based column index.
        /// </summary>
        protected override void RenderHeaderOrFooterCells(ExportElement element, object context)
        {
            foreach (var column in this.Columns)
            {
                var args = new GridViewExportEventArgs(element, this.Options.Format, column.GetCellContent(element) ?? context, column);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    GridViewExportWriter.GetAggregateResults(element, context, column, data);
                    GridViewExcelMLVisualExportParameters styling = args.VisualParameters as GridViewExcelMLVisualExportParameters;
                    var strValue = string.Format("{0}", data.Value);
                    strValue = data.ShouldEncodeValue ? this.GetEscapedString(strValue, Options.Format) : strValue;

                    string indexAttribute = string.Format("ss:Index=\"{0}\"", this.Columns.IndexOf(column) + 1);
                    string dataIndex = string.Format("<Data ss:Type=\"String\">{0}</Data>", strValue);
                    string styleAttribute = styling.StyleId != null ? string.Format("ss:StyleID=\"{0}\"", styling.StyleId) : string.Empty;
                    this.Write("<Cell {0} {2}>{1}</Cell>", indexAttribute, dataIndex, styleAttribute);

                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(element, this.Options.Format, column, this));
                }
            }
        }

        /// <summary>
        /// Maps a CLR type to an ExcelML cell type, with String as the default for null and for any
        /// unmatched type.
        /// </summary>
        private static string GetExcelMLType(Type type)
        {
            string cellType = "String";
            if (type != null)
            {
                if (type.IsNumericType())
                {
                    cellType = "Number";
                }
                else if (type == typeof(bool))
                {
                    cellType = "Boolean";
                }
                else if (type == typeof(DateTime))
                {
                    cellType = "DateTime";
                }
            }

            return cellType;
        }

        /// <summary>
        /// The filter row comes after any common header rows. With 2 common header rows it covers
        /// R3C1:R3Cn, where n is the number of visible bound columns in the source.
        /// </summary>
        private void RenderAutoFilterExcelmlTags()
        {
            int headerRowCount = 1;
            if (this.Source.HeaderRow != null && this.Source.HeaderRow.CommonHeaderPresenter != null)
            {
                headerRowCount = this.Source.HeaderRow.CommonHeaderPresenter.RowCount + 1; // Take in consideration the first row has index 1.
            }

            this.WriteLine("<AutoFilter x:Range=\"R{0}C1:R{0}C{1}\" xmlns=\"urn:schemas-microsoft-com:office:excel\"></AutoFilter>",
                headerRowCount,
                this.Source.Columns.OfType<GridViewBoundColumnBase>().Where(c => c.IsVisible).Count());
        }

        /// <summary>
        /// Only bound columns get a Column element. A positive width is truncated to an integer,
        /// e.g. 120.7 becomes 120, and any other width becomes 100.
        /// </summary>
        private void RenderExcelmlColumnTags()
        {
            if (this.columnTagsAlreadyRendered)
            {
                return;
            }

            foreach (var column in this.Columns)
            {
                if (column is GridViewBoundColumnBase)
                {
                    this.Write("<Column ss:Width=\"{0}\"></Column>", column.ExportedElementWidth > 0 ? (int)column.ExportedElementWidth : 100);
                }
            }

            this.columnTagsAlreadyRendered = true;
        }
    }
}
