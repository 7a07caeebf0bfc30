/*
 * Exports grid content as delimiter-separated text with every value wrapped in double quotes.
 * Header, footer and merged header rows are written much like data rows. Every cell first goes
 * through the exporting event, and a null result leaves that cell out of its row. Cells are joined
 * with the column delimiter from the CSV options. Data rows are followed by the row delimiter, and
 * the element-exported callbacks fire as cells, rows and the table finish.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Telerik.Windows.Controls.GridView;

namespace Telerik.Windows.Controls
{
    internal class GridViewCsvExportWriter : GridViewExportWriter
    {
        public GridViewCsvExportWriter(Stream stream, Encoding encoding) :
            base(stream, encoding)
        {
        }

        /// <summary>
        /// Doubles each embedded quote so the value can sit inside the surrounding quotes, e.g. 5"
        /// pipe becomes 5"" pipe.
        /// </summary>
        protected override string GetEscapedString(string source, ExportFormat format)
        {
            return source.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Collects the quoted values of one item's cells and writes them as a single joined line,
        /// without the row delimiter; RenderDataRow adds that afterwards.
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
                    // Culture or else the current culture, so numbers and dates follow that
                    // culture's separators.
                    var strValue = string.Format("{0}", data.Value is IConvertible ?
                                                        ((IConvertible)data.Value).ToString(this.Options.ActualCulture) :
                                                        data.Value);
                    strValue = data.ShouldEncodeValue ? GetEscapedString(strValue, Options.Format) : strValue;
                    // Every value is quoted whether or not it was escaped, e.g. 12.5 is written as
                    // "12.5".
                    rowValues.Add(string.Format("\"{0}\"", strValue));
                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.Cell, this.Options.Format, column, this));
                }
            }

            // Joining only the collected values means a skipped cell shortens the row instead of
            // leaving an empty field.
            this.Write(string.Join(this.CsvSeparator, rowValues.ToArray()));
        }

        protected override void RenderDataRow(object item, GridViewExportEventArgs args, ExportData data)
        {
            this.RenderDataCells(item);
            // The row delimiter is written after the cells so each data row ends on its own line.
            this.Write(this.CsvRowSeparator);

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
            // Each common header cell may span several columns.
            foreach (var groupHeader in commonHeaderPresenter.GetExportableCellsAtRow(rowIndex))
            {
                int colSpan = groupHeader.ExportedElementColumnSpan;

                var args = new GridViewExportEventArgs(ExportElement.CommonColumnHeader, this.Options.Format, groupHeader.Content, null);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    var strValue = string.Format("{0}", data.Value);

                    // The header text is repeated once per spanned column, so the row keeps one
                    // field per column; a span of 3 over "Name" gives "Name","Name","Name".
                    for (int j = 0; j < colSpan; j++)
                    {
                        rowValues.Add(string.Format("\"{0}\"", strValue));
                    }
                }
            }

            this.Write(string.Join(this.CsvSeparator, rowValues.ToArray()));
        }

        protected override void RenderHeaderOrFooterCells(ExportElement element, object context)
        {
            List<string> rowValues = new List<string>();
            foreach (var column in this.Columns)
            {
                // When the column has no content for this header or footer element, the supplied
                // context is used as the exported value instead.
                var args = new GridViewExportEventArgs(element, this.Options.Format, column.GetCellContent(element) ?? context, column);
                var data = this.RaiseExportingEventAndGetData(args);

                if (data != null)
                {
                    // Aggregate results are applied to data before its Value is quoted and
                    // written.
                    GridViewExportWriter.GetAggregateResults(element, context, column, data);
                    rowValues.Add(string.Format("\"{0}\"", data.Value));
                }
            }

            this.Write(string.Join(this.CsvSeparator, rowValues.ToArray()));
        }

        /// <summary>
        /// Uses the CSV options' effective delimiter when those options are in use: the culture
        /// list separator if requested, else ColumnDelimiter unless it is null or empty, else the
        /// comma default.
        /// </summary>
        private string CsvSeparator
        {
            get
            {
                GridViewCsvExportOptions csvOptions = this.Options as GridViewCsvExportOptions;
                if (csvOptions != null)
                {
                    return csvOptions.EffectiveColumnDelimiter;
                }

                return GridViewCsvExportOptions.DefaultColumnDelimiter;
            }
        }

        /// <summary>
        /// Falls back to Environment.NewLine when the options are not CSV options.
        /// </summary>
        private string CsvRowSeparator
        {
            get
            {
                GridViewCsvExportOptions csvOptions = this.Options as GridViewCsvExportOptions;
                if (csvOptions != null)
                {
                    return csvOptions.EffectiveRowDelimiter;
                }

                return Environment.NewLine;
            }
        }
    }
}
