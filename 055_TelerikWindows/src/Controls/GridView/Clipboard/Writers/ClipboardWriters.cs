using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows;
using Telerik.Windows.Controls.GridView.Selection;

namespace Telerik.Windows.Controls.GridView.Clipboard.Writers
{
    /// <summary>
    /// The copied cells as a table: the columns in display order and one row of cells per item;
    /// a position without a selected cell holds an empty cell, a cell whose copy a handler
    /// cancelled holds a cancelled one.
    /// </summary>
    internal class ClipboardData
    {
        public ClipboardData(IList<GridViewColumn> columns, IList<IList<CellData>> rows)
        {
            this.Columns = columns;
            this.Rows = rows;
        }

        public IList<GridViewColumn> Columns { get; private set; }

        public IList<IList<CellData>> Rows { get; private set; }
    }

    /// <summary>
    /// Writes copied cells in one clipboard format.
    /// </summary>
    internal abstract class WriterBase
    {
        protected WriterBase(ClipboardData data, GridViewClipboardCopyMode copyMode)
        {
            this.Data = data;
            this.CopyMode = copyMode;
        }

        protected ClipboardData Data { get; private set; }

        protected GridViewClipboardCopyMode CopyMode { get; private set; }

        /// <summary>
        /// The table of the selected cells: each selected cell's value goes through the grid's
        /// CopyingCellClipboardContent event, where a handler may change or cancel it.
        /// </summary>
        public static ClipboardData GetSelectedItemsAsClipboardData(CellInfoCollection cells)
        {
            if (cells == null || cells.Count == 0)
            {
                return new ClipboardData(new List<GridViewColumn>(), new List<IList<CellData>>());
            }

            var owner = cells.Owner;
            var selected = cells.ToList();
            var columns = selected.Select(c => c.Column).Distinct().OrderBy(c => c.DisplayIndex).ToList();
            var items = selected.Select(c => c.Item).Distinct().OrderBy(i => owner.Items.IndexOf(i)).ToList();
            var rows = new List<IList<CellData>>();
            foreach (var item in items)
            {
                var row = new List<CellData>();
                foreach (var column in columns)
                {
                    var info = selected.FirstOrDefault(c => c.Item == item && c.Column == column);
                    if (info == null)
                    {
                        row.Add(CellData.NullCell);
                        continue;
                    }

                    var bound = column as GridViewBoundColumnBase;
                    var args = new GridViewCellClipboardEventArgs(info, bound != null ? bound.GetValueForItem(item) : null);
                    owner.OnCopyingCellClipboardContent(args);
                    row.Add(args.Cancel ? CellData.CancelledCell : new CellData(args.Value, column));
                }

                rows.Add(row);
            }

            return new ClipboardData(columns, rows);
        }

        /// <summary>
        /// The copied cells as text of the format.
        /// </summary>
        public abstract string Render();

        /// <summary>
        /// The rows to write: the header texts first when the copy mode asks for them, then the values (cancelled cells left out).
        /// </summary>
        protected IEnumerable<IList<string>> Lines()
        {
            if ((this.CopyMode & GridViewClipboardCopyMode.Header) == GridViewClipboardCopyMode.Header)
            {
                yield return this.Data.Columns.Select(c => Convert.ToString(c.Header, CultureInfo.CurrentCulture) ?? string.Empty).ToList();
            }

            foreach (var row in this.Data.Rows)
            {
                yield return row.Where(c => c.Key).Select(c => Convert.ToString(c.Value, CultureInfo.CurrentCulture) ?? string.Empty).ToList();
            }
        }
    }

    /// <summary>
    /// Tab-separated text, one line per row.
    /// </summary>
    internal class TextWriter : WriterBase
    {
        public TextWriter(ClipboardData data, GridViewClipboardCopyMode copyMode)
            : base(data, copyMode)
        {
        }

        public override string Render()
        {
            return string.Join(Environment.NewLine, this.Lines().Select(l => string.Join("\t", l)));
        }
    }

    /// <summary>
    /// Comma-separated values; a value with a comma, quote or line break is quoted.
    /// </summary>
    internal class CsvWriter : WriterBase
    {
        public CsvWriter(ClipboardData data, GridViewClipboardCopyMode copyMode)
            : base(data, copyMode)
        {
        }

        public override string Render()
        {
            return string.Join(Environment.NewLine, this.Lines().Select(l => string.Join(",", l.Select(Quote))));
        }

        private static string Quote(string value)
        {
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
            {
                return value;
            }

            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }

    /// <summary>
    /// An HTML table in the clipboard's HTML format (with its header of offsets).
    /// </summary>
    internal class HtmlWriter : WriterBase
    {
        private const string Header = "Version:0.9\r\nStartHTML:{0:0000000000}\r\nEndHTML:{1:0000000000}\r\nStartFragment:{2:0000000000}\r\nEndFragment:{3:0000000000}\r\n";

        public HtmlWriter(ClipboardData data, GridViewClipboardCopyMode copyMode)
            : base(data, copyMode)
        {
        }

        public override string Render()
        {
            var table = new StringBuilder("<table>");
            foreach (var line in this.Lines())
            {
                table.Append("<tr>");
                foreach (var value in line)
                {
                    table.Append("<td>").Append(WebUtility.HtmlEncode(value)).Append("</td>");
                }

                table.Append("</tr>");
            }

            table.Append("</table>");
            const string Start = "<html><body><!--StartFragment-->";
            const string End = "<!--EndFragment--></body></html>";
            int headerLength = string.Format(CultureInfo.InvariantCulture, Header, 0, 0, 0, 0).Length;
            int startHtml = headerLength;
            int startFragment = startHtml + Encoding.UTF8.GetByteCount(Start);
            int endFragment = startFragment + Encoding.UTF8.GetByteCount(table.ToString());
            int endHtml = endFragment + Encoding.UTF8.GetByteCount(End);
            return string.Format(CultureInfo.InvariantCulture, Header, startHtml, endHtml, startFragment, endFragment) + Start + table + End;
        }
    }

    /// <summary>
    /// The writer of a clipboard format.
    /// </summary>
    internal static class WriterFactory
    {
        public static WriterBase Create(string format, ClipboardData data, GridViewClipboardCopyMode copyMode, CellInfoCollection cells)
        {
            if (format == DataFormats.Html)
            {
                return new HtmlWriter(data, copyMode);
            }

            if (format == DataFormats.CommaSeparatedValue)
            {
                return new CsvWriter(data, copyMode);
            }

            return new TextWriter(data, copyMode);
        }
    }
}
