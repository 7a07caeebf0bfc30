using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView.ExportHelpers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Provides data for the <see cref="RadGridView.ElementExported"/> event.
    /// </summary>
    public class GridViewElementExportedEventArgs : EventArgs
    {
        /// <summary>
        /// These are read-only after construction; the writer is the same stream the export is
        /// writing to, so text written through it lands among the exported content.
        /// </summary>
        internal GridViewElementExportedEventArgs(ExportElement element, ExportFormat format, object context, StreamWriter writer)
        {
            this.Element = element;
            this.Format = format;
            this.Context = context;
            this.Writer = writer;
        }

        /// <summary>
        /// Gets the current element context which was used to generate the exported content.
        /// The element context is the item or group whose <see cref="GridViewElementExportedEventArgs.Element"/> was rendered.
        /// </summary>
        public object Context { get; private set; }

        /// <summary>
        /// Gets the element which was exported.
        /// </summary>
        public ExportElement Element { get; private set; }

        /// <summary>
        /// Gets the format in which the content was exported.
        /// </summary>
        public ExportFormat Format { get; private set; }

        /// <summary>
        /// Gets the stream writer which should be used for the custom export writing.
        /// </summary>
        public StreamWriter Writer { get; private set; }
    }
}
