using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.Text;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Defines base options for exporting GridView content.
    /// </summary>
    public class GridViewExportOptions
    {
        /// <summary>
        /// Gets or sets the format of the exporter.
        /// </summary>
        public virtual ExportFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the encoding used when exporting the text to a string destination.
        /// A null value is interpreted as <see cref="Encoding.Default"/>.
        /// </summary>
        public Encoding Encoding { get; set; }

        /// <summary>
        /// Gets or sets the culture to use during the export, or null if the culture will be obtained
        /// from the exported elements.
        /// </summary>
        public CultureInfo Culture { get; set; }

        /// <summary>
        /// Gets or sets the items that should be exported if they are filtered or custom input is used.
        /// </summary>
        public IEnumerable Items { get; set; }

        /// <summary>
        /// Gets or sets whether the column headers should be exported.
        /// </summary>
        public bool ShowColumnHeaders { get; set; }

        /// <summary>
        /// Gets or sets whether the column footers should be exported.
        /// </summary>
        public bool ShowColumnFooters { get; set; }

        /// <summary>
        /// Gets or sets whether the group footers should be exported.
        /// </summary>
        public bool ShowGroupFooters { get; set; }

        /// <summary>
        /// Falls back to the current thread's culture when no Culture is set.
        /// </summary>
        internal CultureInfo ActualCulture
        {
            get
            {
                if (this.Culture != null)
                {
                    return this.Culture;
                }
                return CultureInfo.CurrentCulture;
            }
        }
    }
}
