/*
 * Subclasses GridViewElementExportingEventArgs without adding members, so all its data and
 * behavior, including format-dependent VisualParameters, come from the base class.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView.ExportHelpers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Provides data for the <see cref="RadGridView.ElementExporting"/> event.
    /// </summary>
    [Obsolete("This class is obsolete and it will be removed with Q1 2014. Please, use GridViewElementExportingEventArgs instead")]
    public class GridViewExportEventArgs : GridViewElementExportingEventArgs
    {
        /// <summary>
        /// Passes every argument unchanged to the base constructor, which sets ShouldEncodeValue to
        /// true and, for Html header cells, copies the column width.
        /// </summary>
        internal GridViewExportEventArgs(ExportElement element, ExportFormat format, object value, object context)
            : base(element, format, value, context)
        {
        }
    }
}
