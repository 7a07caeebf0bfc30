/*
 * Exports a grid's contents to an in-memory string as ExcelML, HTML, plain text or CSV. Every
 * public overload fills in defaults and forwards to GetContent, which builds a
 * GridViewExportOptions, has the grid write into a MemoryStream and reads that stream back as
 * text. Overloads without includeHeader set it to true, and those without includeFooter set it to
 * false. Overloads without items pass null, so the export writer falls back to the grid's own
 * items, or its groups when grouping.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    public static class ExportExtensions
    {
        /// <summary>
        /// Simplest form: column headers on, footers off, and rows taken from the grid.
        /// </summary>
        public static string ToExcelML(this GridViewDataControl source)
        {
            return GetContent(ExportFormat.ExcelML, source, true, false, null);
        }

        public static string ToExcelML(this GridViewDataControl source, bool includeHeader)
        {
            return GetContent(ExportFormat.ExcelML, source, includeHeader, false, null);
        }

        public static string ToExcelML(this GridViewDataControl source, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.ExcelML, source, includeHeader, includeFooter, null);
        }

        /// <summary>
        /// Passing items replaces the grid's rows. For example, a list of three selected items
        /// exports only those three rows, while null falls back to Source.Items or its groups.
        /// </summary>
        public static string ToExcelML(this GridViewDataControl source, IEnumerable items, bool includeHeader)
        {
            return GetContent(ExportFormat.ExcelML, source, includeHeader, false, items);
        }

        public static string ToExcelML(this GridViewDataControl source, IEnumerable items, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.ExcelML, source, includeHeader, includeFooter, items);
        }

        public static string ToHtml(this GridViewDataControl source)
        {
            return GetContent(ExportFormat.Html, source, true, false, null);
        }

        public static string ToHtml(this GridViewDataControl source, bool includeHeader)
        {
            return GetContent(ExportFormat.Html, source, includeHeader, false, null);
        }

        public static string ToHtml(this GridViewDataControl source, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.Html, source, includeHeader, includeFooter, null);
        }

        public static string ToHtml(this GridViewDataControl source, IEnumerable items, bool includeHeader)
        {
            return GetContent(ExportFormat.Html, source, includeHeader, false, items);
        }

        public static string ToHtml(this GridViewDataControl source, IEnumerable items, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.Html, source, includeHeader, includeFooter, items);
        }

        public static string ToText(this GridViewDataControl source)
        {
            return GetContent(ExportFormat.Text, source, true, false, null);
        }

        public static string ToText(this GridViewDataControl source, bool includeHeader)
        {
            return GetContent(ExportFormat.Text, source, includeHeader, false, null);
        }

        public static string ToText(this GridViewDataControl source, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.Text, source, includeHeader, includeFooter, null);
        }

        public static string ToText(this GridViewDataControl source, IEnumerable items, bool includeHeader)
        {
            return GetContent(ExportFormat.Text, source, includeHeader, false, items);
        }

        public static string ToText(this GridViewDataControl source, IEnumerable items, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.Text, source, includeHeader, includeFooter, items);
        }

        public static string ToCsv(this GridViewDataControl source)
        {
            return GetContent(ExportFormat.Csv, source, true, false, null);
        }

        public static string ToCsv(this GridViewDataControl source, bool includeHeader)
        {
            return GetContent(ExportFormat.Csv, source, includeHeader, false, null);
        }

        public static string ToCsv(this GridViewDataControl source, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.Csv, source, includeHeader, includeFooter, null);
        }

        public static string ToCsv(this GridViewDataControl source, IEnumerable items, bool includeHeader)
        {
            return GetContent(ExportFormat.Csv, source, includeHeader, false, items);
        }

        public static string ToCsv(this GridViewDataControl source, IEnumerable items, bool includeHeader, bool includeFooter)
        {
            return GetContent(ExportFormat.Csv, source, includeHeader, includeFooter, items);
        }

        /// <summary>
        /// Runs one export synchronously and returns the whole output. The stream exists only for
        /// this call, so the caller gets a string and has nothing to dispose.
        /// </summary>
        private static string GetContent(ExportFormat format, GridViewDataControl source, bool includeHeader, bool includeFooter, IEnumerable items)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                // Export fills the stream and leaves its position after the last byte written.
                source.Export(stream, GetGridViewExportOptions(format, includeHeader, includeFooter, items));

                // Rewinds before reading; without this, ReadToEnd would start at the end and
                // return an empty string.
                stream.Position = 0;
                // StreamReader honours a byte-order mark if one was written and otherwise decodes
                // as UTF-8.
                using (StreamReader reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// One includeFooter flag drives both group footers and the column footer row, so these
        /// overloads cannot request one without the other.
        /// </summary>
        private static GridViewExportOptions GetGridViewExportOptions(ExportFormat format, bool includeHeader, bool includeFooter, IEnumerable items)
        {
            return new GridViewExportOptions
            {
                Format = format,
                ShowColumnHeaders = includeHeader,
                ShowGroupFooters = includeFooter,
                ShowColumnFooters = includeFooter,
                Items = items
            };
        }
    }
}
