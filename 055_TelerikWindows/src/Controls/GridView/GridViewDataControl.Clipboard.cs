using System;
using System.Windows;
using System.IO;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.GridView.Clipboard;
using Telerik.Windows.Controls.GridView.Clipboard.Writers;
using System.Linq;
using Telerik.Windows.Controls.GridView.Selection;


namespace Telerik.Windows.Controls.GridView
{
    public partial class GridViewDataControl
    {
        private IClipboardProvider clipboardProvider;

        /// <summary>
        /// Defaults to None, so copying produces no content until a copy mode is set.
        /// </summary>
        public static readonly DependencyProperty ClipboardCopyModeProperty = DependencyProperty.Register(
            "ClipboardCopyMode",
            typeof(GridViewClipboardCopyMode),
            typeof(GridViewDataControl),
            new PropertyMetadata(GridViewClipboardCopyMode.None, GridViewDataControl.OnClipboardModesChanged));

        public GridViewClipboardCopyMode ClipboardCopyMode
        {
            get { return (GridViewClipboardCopyMode)this.GetValue(ClipboardCopyModeProperty); }
            set { this.SetValue(ClipboardCopyModeProperty, value); }
        }

        /// <summary>
        /// Defaults to None, so pasting does nothing until a paste mode is set.
        /// </summary>
        public static readonly DependencyProperty ClipboardPasteModeProperty = DependencyProperty.Register(
            "ClipboardPasteMode",
            typeof(GridViewClipboardPasteMode),
            typeof(GridViewDataControl),
            new PropertyMetadata(GridViewClipboardPasteMode.None, GridViewDataControl.OnClipboardModesChanged));

        public GridViewClipboardPasteMode ClipboardPasteMode
        {
            get { return (GridViewClipboardPasteMode)this.GetValue(ClipboardPasteModeProperty); }
            set { this.SetValue(ClipboardPasteModeProperty, value); }
        }

        public static readonly RoutedEvent CopyingEvent;

        public static readonly RoutedEvent CopiedEvent;

        public static readonly RoutedEvent PastingEvent;

        public static readonly RoutedEvent PastedEvent;

        public static readonly RoutedEvent CopyingCellClipboardContentEvent;

        public static readonly RoutedEvent PastingCellClipboardContentEvent;

        private static void OnClipboardModesChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as GridViewDataControl).SuggestCommandRequery();
        }

        /// <summary>
        /// Occurs when copy operatoin is about to be performed.
        /// </summary>
        public event EventHandler<GridViewClipboardEventArgs> Copying
        {
            add { this.AddHandler(CopyingEvent, value); }
            remove { this.RemoveHandler(CopyingEvent, value); }
        }

        /// <summary>
        /// Occurs after clipboard content is copied.
        /// </summary>
        public event EventHandler<RadRoutedEventArgs> Copied
        {
            add { this.AddHandler(CopiedEvent, value); }
            remove { this.RemoveHandler(CopiedEvent, value); }
        }

        /// <summary>
        /// Occurs when paste operatoin is about to be performed.
        /// </summary>
        public event EventHandler<GridViewClipboardEventArgs> Pasting
        {
            add { this.AddHandler(PastingEvent, value); }
            remove { this.RemoveHandler(PastingEvent, value); }
        }

        /// <summary>
        /// Occurs after clipboard content is pasted.
        /// </summary>
        public event EventHandler<RadRoutedEventArgs> Pasted
        {
            add { this.AddHandler(PastedEvent, value); }
            remove { this.RemoveHandler(PastedEvent, value); }
        }

        /// <summary>
        /// Occurs when a cell is about to copy its clipboard content.
        /// </summary>
        public event EventHandler<GridViewCellClipboardEventArgs> CopyingCellClipboardContent
        {
            add { this.AddHandler(CopyingCellClipboardContentEvent, value); }
            remove { this.RemoveHandler(CopyingCellClipboardContentEvent, value); }
        }

        /// <summary>
        /// Virtual so a derived control can change how per-cell copy notification is raised; the
        /// routed event is stamped onto the args before raising.
        /// </summary>
        internal virtual void OnCopyingCellClipboardContent(GridViewCellClipboardEventArgs args)
        {
            args.RoutedEvent = GridViewDataControl.CopyingCellClipboardContentEvent;
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Occurs when a cell is about to paste its clipboard content.
        /// </summary>
        public event EventHandler<GridViewCellClipboardEventArgs> PastingCellClipboardContent
        {
            add { this.AddHandler(PastingCellClipboardContentEvent, value); }
            remove { this.RemoveHandler(PastingCellClipboardContentEvent, value); }
        }

        /// <summary>
        /// Sets the routed event on the args before raising so handlers see
        /// PastingCellClipboardContent whatever the args were built with.
        /// </summary>
        internal void OnPastingCellClipboardContent(GridViewCellClipboardEventArgs args)
        {
            args.RoutedEvent = GridViewDataControl.PastingCellClipboardContentEvent;
            this.RaiseEvent(args);
        }

        internal IClipboardProvider ClipboardProvider
        {
            get 
            {
                if (this.clipboardProvider == null)
                {
                    // The provider is created lazily on first read, so a test or host can assign a
                    // different provider before any clipboard call and the system clipboard is
                    // never touched.
                    this.clipboardProvider = new SystemClipboardProvider();
                }

                return this.clipboardProvider; 
            }

            // Assigning null does not disable the clipboard: the next read creates a fresh
            // SystemClipboardProvider.
            set { this.clipboardProvider = value; }
        }

        internal void CopyToClipboard()
        {
            // A handler that marks Copying as handled takes over the whole copy; nothing is
            // written to the clipboard and Copied is not raised.
            bool eventHandled = this.RaiseCopyingEvent();

            if (eventHandled)
            {
                return;
            }

            // One DataObject carries all three formats so the target application can pick HTML,
            // plain Unicode text or CSV from the same copy.
            string[] formats = new string[] { DataFormats.Html, DataFormats.UnicodeText, DataFormats.CommaSeparatedValue };

            // The "as" cast yields null if SelectedCells is some other collection type; the
            // writers then receive null cells.
            CellInfoCollection selectedCells = this.SelectedCells as CellInfoCollection;
            // The selection is turned into ClipboardData once and shared by every format writer,
            // so all formats describe the same cells.
            ClipboardData data = WriterBase.GetSelectedItemsAsClipboardData(selectedCells);

            DataObject result = new DataObject();
            WriterBase currentWriter;
            foreach (var format in formats)
            {
                // Each format gets its own writer, built from the same data and the current
                // ClipboardCopyMode.
                currentWriter = WriterFactory.Create(format, data, this.ClipboardCopyMode, selectedCells);
                // The false argument turns off automatic conversion, so a target only sees the
                // three formats set here.
                result.SetData(format, currentWriter.Render(), false);
            }

            // Copied is raised only after the data object has been handed to the provider.
            this.ClipboardProvider.SetDataObject(result);
            
            this.RaiseCopiedEvent();
        }

        internal void PasteFromClipboard()
        {
            // Paste reads through the same provider as copy, so a provider assigned to
            // ClipboardProvider affects both directions.
            IDataObject dataObject = this.ClipboardProvider.GetDataObject();

            string[] formats = dataObject.GetFormats();

            // Only Unicode text is used for paste; clipboard content in HTML or CSV alone is
            // ignored and nothing happens.
            if (formats.Contains(DataFormats.UnicodeText))
            {
                this.PerformPaste((string)dataObject.GetData(DataFormats.UnicodeText));
            }
        }
    }
}
