/*
 * Exports grid content as tab-separated lines with each value wrapped in double quotes. Values are
 * never escaped: the escaping hook returns its input unchanged and the cell writers do not call
 * it. Each cell goes through the exporting event, and a null result drops that cell from its line.
 * Data rows end with WriteLine, and the element-exported callbacks fire for cells, rows and the
 * table.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    internal class GridViewPlainTextExportWriter : GridViewExportWriter
    {
        public GridViewPlainTextExportWriter(Stream stream, Encoding encoding) :
            base(stream, encoding)
        {
        }

        /// <summary>
        /// Returns the text unchanged.
        /// </summary>
        protected override string GetEscapedString(string source, ExportFormat format)
        {
            return source;
        }

        /// <summary>
        /// Builds one line from the item's quoted cell values; the line break is added by
        /// RenderDataRow.
        /// </summary>
        protected override void RenderDataCells(object item)
        {
            List<string> rowValues = new List<string>();
            foreach (var column in this.Columns)
            {
                var args = new GridViewExportEventArgs(ExportElement.Cell, this.Options.Format, column.GetCellContent(item), column);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    // IConvertible values are formatted with ActualCulture, which is the options'
                    // Culture or else the current culture.
                    var strValue = string.Format("{0}", data.Value is IConvertible ?
                                                        ((IConvertible)data.Value).ToString(this.Options.ActualCulture) :
                                                        data.Value);
                    rowValues.Add(string.Format("\"{0}\"", strValue));
                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Cell, this.Options.Format, column, this));
                }
            }

            // Cells are joined by a tab, e.g. "Ann" and "30" produce "Ann"<tab>"30".
            this.Write(string.Join("\t", rowValues.ToArray()));
        }

        protected override void RenderDataRow(object item, GridViewExportEventArgs args, ExportData data)
        {
            this.RenderDataCells(item);
            // The line break written here is what separates data rows.
            this.WriteLine();

            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Row, this.Options.Format, item, this));
        }

        protected override void RenderTableBegin()
        {
            // table begin, not implemented
        }

        protected override void RenderTableEnd()
        {
            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Table, this.Options.Format, null, this));
        }

        protected override bool RenderRowBegin(ExportElement element, object context)
        {
            // The row-level exporting event is raised with the context but no value.
            var args = new GridViewExportEventArgs(element, this.Options.Format, null, context);
            var data = this.RaiseExportingEventAndGetData(args);

            if (data != null)
            {
                // The result reports only whether the row's exporting event produced data.
                return true;
            }

            return false;
        }

        protected override void RenderMergedHeaderCells(CommonHeaderPresenter commonHeaderPresenter, int rowIndex)
        {
            List<string> rowValues = new List<string>();
            foreach (var groupHeader in commonHeaderPresenter.GetExportableCellsAtRow(rowIndex))
            {
                int colSpan = groupHeader.ExportedElementColumnSpan;

                var args = new GridViewExportEventArgs(ExportElement.CommonColumnHeader, this.Options.Format, groupHeader.Content, null);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    var strValue = string.Format("{0}", data.Value);

                    // The header text is repeated for each spanned column, so the header line
                    // keeps one field per grid column.
                    for (int j = 0; j < colSpan; j++)
                    {
                        rowValues.Add(string.Format("\"{0}\"", strValue));
                    }
                }
            }

            this.Write(string.Join("\t", rowValues.ToArray()));
        }

        protected override void RenderHeaderOrFooterCells(ExportElement element, object context)
        {
            List<string> rowValues = new List<string>();
            foreach (var column in this.Columns)
            {
                // When the column has no content for this header or footer element, the supplied
                // context is used instead.
                var args = new GridViewExportEventArgs(element, this.Options.Format, column.GetCellContent(element) ?? context, column);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    // Aggregate results are applied to data before its Value is quoted.
                    GridViewExportWriter.GetAggregateResults(element, context, column, data);
                    rowValues.Add(string.Format("\"{0}\"", data.Value));
                }
            }

            // Like the data cells, header and footer values are tab-joined with no line break of
            // their own.
            this.Write(string.Join("\t", rowValues.ToArray()));
        }
    }
}
