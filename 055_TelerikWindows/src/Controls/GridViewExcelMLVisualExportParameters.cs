using System;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.ExportHelpers;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Contains visual parameters for the <see cref="RadGridView.ElementExporting"/> event when the export format is <see cref="ExportFormat.ExcelML"/>.
    /// </summary>
    public class GridViewExcelMLVisualExportParameters
    {
        /// <summary>
        /// Gets or sets the id of the style which should be used for the exporting element.
        /// </summary>
        public string StyleId { get; set; }

        /// <summary>
        /// Gets or sets the row height of the exporting Row.
        /// </summary>
        public double? RowHeight { get; set; }

        /// <summary>
        /// Determines the kind of data held in a cell.  Can be String, Number, DateTime, 
        /// Boolean, or Error. More information about this property can be found on: 
        /// http://msdn.microsoft.com/en-us/library/dd945173(v=office.12).aspx
        /// </summary>
        public ExcelMLDataType? DataType { get; set; }
    }
}
