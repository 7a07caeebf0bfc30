/*
 * Abstract base for writers that stream a grid's export as text; subclasses supply the
 * format-specific markup for the table, rows and cells. Render first checks that the stream,
 * Source and Options are set. It then writes in a fixed order: table start, merged column headers
 * and the header row when headers are shown, the data rows (recursing into groups), the column
 * footer row when footers are shown, table end, and a final flush. RenderAsync runs the same
 * sequence as chained tasks. Before each data row the grid's exporting event is raised, and
 * cancelling it drops that row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using System.Collections;

namespace Telerik.Windows.Controls
{
    internal abstract class GridViewExportWriter : StreamWriter
    {
        /// <summary>
        /// Per-element payload passed from the exporting event to the subclass renderers; this base
        /// class never sets Style or Attributes.
        /// </summary>
        internal class ExportData
        {
            #region Properties

            public string Style
            {
                get;
                set;
            }

            public string Attributes
            {
                get;
                set;
            }

            public object Value
            {
                get;
                set;
            }

            public bool ShouldEncodeValue
            {
                get;
                set;
            }

            #endregion
        }

        /// <summary>
        /// Cached list of visible exportable columns, filled on first access to Columns or by
        /// RenderAsync.
        /// </summary>
        private IList<IExportableColumn> columns;

        public GridViewExportWriter(Stream stream, Encoding encoding)
            : base(stream, encoding)
        {

        }

        #region Properties

        public GridViewDataControl Source
        {
            get;
            set;
        }

        public GridViewExportOptions Options
        {
            get;
            set;
        }

        /// <summary>
        /// The list is built once per writer, so later changes to column visibility or order are
        /// not reflected.
        /// </summary>
        public IList<IExportableColumn> Columns
        {
            get
            {
                if (this.columns == null)
                {
                    this.InitializeColumns();
                }
                return this.columns;
            }
        }

        /// <summary>
        /// Uses the CSV options' effective delimiter when the options are CSV-specific, and the
        /// platform newline otherwise.
        /// </summary>
        private string CsvRowSeparator
        {
            get
            {
                GridViewCsvExportOptions csvExportOptions = this.Options as GridViewCsvExportOptions;

                if (csvExportOptions != null)
                {
                    return csvExportOptions.EffectiveRowDelimiter;
                }

                return Environment.NewLine;
            }
        }

        #endregion

        private void InitializeColumns()
        {
            // Keeps visible GridViewColumns sorted by DisplayIndex, then drops those that do not
            // implement IExportableColumn. For example, display indexes 2, 0, 1 come out in the
            // order 0, 1, 2.
            this.columns = this.Source.Columns
                                      .OfType<GridViewColumn>()
                                      .Where(c => c.IsVisible)
                                      .OrderBy(c => c.DisplayIndex)
                                      .OfType<IExportableColumn>()
                                      .ToList();
        }

        public void Render()
        {
            // Each failed check throws before anything is written, so the stream is left
            // untouched.
            if (this.BaseStream == null || (this.BaseStream != null && !this.BaseStream.CanWrite))
            {
                throw new ArgumentException("Please provide writable stream for export!");
            }

            if (this.Source == null)
            {
                throw new ArgumentException("Please provide GridViewDataControl for export!");
            }

            if (this.Options == null)
            {
                throw new ArgumentException("Please provide options for export!");
            }

            this.RenderTableBegin();

            if (this.Options.ShowColumnHeaders)
            {
                // Merged headers are written first because they sit above the ordinary header row.
                this.RenderMergedHeaders();

                this.RenderHeaderRow();
            }

            // When grouping, only the top-level groups are passed, and RenderDataRows recurses
            // into each group's items.
            IEnumerable items = this.Source.IsGrouping ? this.Source.Items.Groups : this.Source.Items;
            // When Options.Items is set, it replaces the grid's items or groups entirely.
            this.RenderDataRows(this.Options.Items ?? items);

            if (this.Options.ShowColumnFooters)
            {
                this.RenderFooterRow();
            }

            this.RenderTableEnd();

            // Pushes buffered text to the base stream; the writer is not disposed, so the stream
            // stays open.
            this.Flush();
        }

        /// <summary>
        /// Produces the same output order as Render, split into four chained tasks, and returns as
        /// soon as they are scheduled. shouldDisposeString decides whether the base stream is
        /// disposed when the chain ends.
        /// </summary>
        public void RenderAsync(bool shouldDisposeString)
        {
            // Columns are built eagerly here, on the calling thread, rather than lazily inside a
            // task.
            this.InitializeColumns();

            if (this.BaseStream == null || (this.BaseStream != null && !this.BaseStream.CanWrite))
            {
                throw new ArgumentException("Please provide writable stream for export!");
            }

            if (this.Source == null)
            {
                throw new ArgumentException("Please provide GridViewDataControl for export!");
            }

            if (this.Options == null)
            {
                throw new ArgumentException("Please provide options for export!");
            }
            
            Action tableBeginTask = () =>
            {
                this.RenderTableBegin();

                if (this.Options.ShowColumnHeaders)
                {
                    this.RenderMergedHeaders();

                    this.RenderHeaderRow();
                }
            };

            // Captures the caller's synchronization context, so this stage, the end stage and the
            // flush run on it. FromCurrentSynchronizationContext throws InvalidOperationException
            // when the calling thread has no context.
            Task tableBeginStage = Task.Factory.StartNew(tableBeginTask, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            
            // The item source is resolved now, on the calling thread, and captured by the data-row
            // stage.
            IEnumerable items = this.Source.IsGrouping ? this.Source.Items.Groups : this.Source.Items;

            // If the writer or stream has been disposed, the handler prints a message, flushes and
            // optionally disposes the stream. The exception is not rethrown, so the later stages
            // still run.
            Action<Task[]> renderDataRowsTask = (t) =>
            {
                try
                { 
                    this.RenderDataRows(this.Options.Items ?? items);
                }
                catch (ObjectDisposedException)
                {
                    Console.WriteLine("Please, do not use ExportAsync in a using statement, where the stream is a using parameter.");

                    this.Flush();

                    if (shouldDisposeString)
                    {
                        this.BaseStream.Dispose();
                    }
                    
                }
            };
            // Unlike the other stages, this one is not given the captured context as its
            // scheduler.
            Task dataRowsStage = Task.Factory.ContinueWhenAll(new[] { tableBeginStage }, renderDataRowsTask);

            Action<Task[]> tableEndTask = (t) =>
            {
                if (this.Options.ShowColumnFooters)
                {
                    this.RenderFooterRow();
                }

                this.RenderTableEnd();
            };

            // ContinueWhenAll starts the next stage even if the previous one faulted, so the
            // footer and table end are still attempted.
            Task tableEndStage = Task.Factory.ContinueWhenAll(new[] { dataRowsStage }, tableEndTask, CancellationToken.None, 
                                      TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

            // Final stage: flushes the buffer and, when requested, disposes the base stream after
            // all writing is done.
            Action<Task[]> flushAndCloseTask = (t) => 
                { 
                    this.Flush(); 

                    if (shouldDisposeString)
                    {
                        this.BaseStream.Dispose();
                    }
                };
            
            Task.Factory.ContinueWhenAll(new[] { tableEndStage }, flushAndCloseTask, CancellationToken.None, 
                         TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        protected abstract string GetEscapedString(string source, ExportFormat format);

        protected virtual void RenderEndTag(ExportElement element)
        {
        }

        protected static bool IsRow(ExportElement element)
        {
            return
                element == ExportElement.Row ||
                element == ExportElement.HeaderRow ||
                element == ExportElement.GroupHeaderRow ||
                element == ExportElement.GroupFooterRow ||
                element == ExportElement.FooterRow ||
                element == ExportElement.CommonColumnHeadersRow;
        }

        protected static bool IsCell(ExportElement element)
        {
            return
                element == ExportElement.Cell ||
                element == ExportElement.HeaderCell ||
                element == ExportElement.GroupIndentCell ||
                element == ExportElement.GroupHeaderCell ||
                element == ExportElement.GroupFooterCell ||
                element == ExportElement.FooterCell ||
                element == ExportElement.CommonColumnHeader;
        }

        /// <summary>
        /// When RenderRowBegin declines the row, neither its cells nor its end marker are written.
        /// </summary>
        private void RenderGroupFooterRow(IGroup group)
        {
            bool shouldRender = this.RenderRowBegin(ExportElement.GroupFooterRow, group);
            if (shouldRender)
            {
                this.RenderHeaderOrFooterCells(ExportElement.GroupFooterCell, group);

                this.RenderRowEnd();
            }
        }

        protected abstract void RenderDataCells(object item);

        /// <summary>
        /// Writes the group header, then its items through RenderDataRows, which recurses for
        /// nested groups, then optionally a footer. The footer's exported event fires even when
        /// RenderRowBegin declined that row.
        /// </summary>
        protected virtual void RenderGroup(QueryableCollectionViewGroup group)
        {
            this.RenderGroupHeaderRow(group);

            this.RenderDataRows(group.Items);

            if (this.Options.ShowGroupFooters)
            {
                this.RenderGroupFooterRow(group);

                this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.GroupFooterRow, this.Options.Format, group, this));
            }
        }

        protected virtual void RenderGroupHeaderRow(QueryableCollectionViewGroup group)
        {
        }

        /// <summary>
        /// Replaces the value of a group footer cell with the formatted aggregate results of its group.
        /// </summary>
        protected static void GetAggregateResults(ExportElement element, object context, IExportableColumn column, ExportData data)
        {
            // Acts only on group footer cells whose value is still the context object itself,
            // compared by reference; any other value is left unchanged.
            if (element == ExportElement.GroupFooterCell && data.Value == context)
            {
                QueryableCollectionViewGroup group = context as QueryableCollectionViewGroup;
                GridViewColumn gridViewColumn = column as GridViewColumn;

                if (group != null && gridViewColumn != null)
                {
                    // Joins each aggregate's formatted value, with null treated as empty text,
                    // using a comma and a space. For example, a count of 5 and a sum of 12.5 give
                    // "5, 12.5".
                    data.Value = string.Join(", ", gridViewColumn.GetAggregateResults(group)
                                                                .Select(r => r.FormattedValue != null ? r.FormattedValue.ToString() : string.Empty).ToArray());
                }
            }
        }

        protected abstract void RenderDataRow(object item, GridViewExportEventArgs args, ExportData data);

        protected virtual void RenderDataRows(IEnumerable items)
        {
            // Null items are skipped; groups recurse through RenderGroup, and every other item
            // becomes a data row.
            foreach (var item in items)
            {
                if (item != null)
                {
                    var group = item as QueryableCollectionViewGroup;
                    if (group != null)
                    {
                        this.RenderGroup(group);
                    }
                    else
                    {
                        // The container is passed to the event exactly as returned; nothing here
                        // requires it to be non-null.
                        var container = this.Source.ItemContainerGenerator.ContainerFromItem(item);

                        GridViewExportEventArgs args = new GridViewExportEventArgs(ExportElement.Row, this.Options.Format, item, container);
                        ExportData data = this.RaiseExportingEventAndGetData(args);
                        // A cancelled exporting event yields null, and the row is skipped
                        // entirely.
                        if (data == null)
                        {
                            continue;
                        }
                        this.RenderDataRow(item, args, data);
                    }
                }
            }
        }

        protected abstract void RenderTableBegin();

        protected abstract void RenderTableEnd();

        protected abstract bool RenderRowBegin(ExportElement element, object context);

        private void RenderFooterRow()
        {
            bool shouldRender = this.RenderRowBegin(ExportElement.FooterRow, this.Source.FooterRow);
            if (shouldRender)
            {
                this.RenderHeaderOrFooterCells(ExportElement.FooterCell, null);
                
                this.RenderRowEnd();
            }

            // Unlike the header row, the footer's exported event is raised even when
            // RenderRowBegin declined the row.
            this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.FooterRow, this.Options.Format, this.Source.FooterRow, this));
        }

        /// <summary>
        /// Row terminator by format: HTML delegates to RenderEndTag, Text writes a newline, CSV
        /// writes CsvRowSeparator and ExcelML writes a closing Row tag. Any other format writes
        /// nothing.
        /// </summary>
        private void RenderRowEnd()
        {
            if (this.Options.Format == ExportFormat.Html)
            {
                this.RenderEndTag(ExportElement.Row);
            }
            else if (this.Options.Format == ExportFormat.Text)
            {
                this.WriteLine();
            }
            else if (this.Options.Format == ExportFormat.Csv)
            {
                this.Write(this.CsvRowSeparator);
            }
            else if (this.Options.Format == ExportFormat.ExcelML)
            {
                this.WriteLine("</Row>");
            }
        }

        private void RenderHeaderRow()
        {
            bool shouldRender = this.RenderRowBegin(ExportElement.HeaderRow, this.Source.HeaderRow);
            if (shouldRender)
            {
                this.RenderHeaderOrFooterCells(ExportElement.HeaderCell, null);

                this.RenderRowEnd();

                this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.HeaderRow, this.Options.Format, this.Source.HeaderRow, this));
            }
        }

        /// <summary>
        /// Writes one row per common-header level, so a presenter with RowCount 2 gives two rows.
        /// Writes nothing when there is no header row or no common header presenter.
        /// </summary>
        private void RenderMergedHeaders()
        {
            if (this.Source.HeaderRow == null || this.Source.HeaderRow.CommonHeaderPresenter == null)
            {
                return;
            }

            CommonHeaderPresenter presenter = this.Source.HeaderRow.CommonHeaderPresenter;

            for (int i = 0; i < presenter.RowCount; i++)
            {
                bool shouldRender = this.RenderRowBegin(ExportElement.CommonColumnHeadersRow, null);
                if (shouldRender)
                {                                       
                    this.RenderMergedHeaderCells(presenter, i);

                    this.RenderRowEnd();

                    this.Source.OnElementExported(new GridViewElementExportedEventArgs(ExportElement.CommonColumnHeadersRow, this.Options.Format, null, this));
                }
            }
        }

        protected abstract void RenderMergedHeaderCells(CommonHeaderPresenter commonHeaderPresenter, int rowIndex);

        protected abstract void RenderHeaderOrFooterCells(ExportElement element, object context);

        /// <summary>
        /// Raises the grid's exporting event, then copies back Value and ShouldEncodeValue, which a
        /// handler may have changed; returns null if a handler cancelled.
        /// </summary>
        protected virtual ExportData RaiseExportingEventAndGetData(GridViewElementExportingEventArgs args)
        {
            ExportData data = new ExportData();

            this.Source.OnElementExporting(args);

            if (args.Cancel)
            {
                return null;
            }

            data.Value = args.Value;
            data.ShouldEncodeValue = args.ShouldEncodeValue;

            return data;
        }
    }
}
