using System;
using System.Globalization;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Defines options for exporting GridView content to the CSV format.
    /// </summary>
    public class GridViewCsvExportOptions : GridViewExportOptions
    {
        /// <summary>
        /// Default value for the column delimiter, constant value "," (comma).
        /// </summary>
        public static readonly string DefaultColumnDelimiter = ",";

        /// <summary>
        /// Default value for the row delimiter, constant value Environment.NewLine.
        /// </summary>
        public static readonly string DefaultRowDelimiter = Environment.NewLine;

        /// <summary>
        /// Initializes a new instance of the <see cref="GridViewCsvExportOptions"/> class.
        /// </summary>
        public GridViewCsvExportOptions()
        {
            this.RowDelimiter = DefaultRowDelimiter;
            this.ColumnDelimiter = DefaultColumnDelimiter;
        }

        /// <summary>
        /// Gets or sets the character used to separate the columns.
        /// </summary>
        public string ColumnDelimiter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the character used to separate the rows.
        /// </summary>
        public string RowDelimiter
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value whether the <see cref="CultureInfo"/>"/>.TextInfo.ListSeparator should be used
        /// as a column delimiter.
        /// </summary>
        public bool UseSystemCultureSeparator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets the format of the export.
        /// </summary>
        public override ExportFormat Format
        {
            get
            {
                return ExportFormat.Csv;
            }
        }

        /// <summary>
        /// The system list separator wins over ColumnDelimiter. It comes from CurrentCulture, not
        /// from the export Culture option.
        /// </summary>
        internal string EffectiveColumnDelimiter
        {
            get
            {
                if (this.UseSystemCultureSeparator)
                {
                    return CultureInfo.CurrentCulture.TextInfo.ListSeparator;
                }

                // Null or empty delimiters fall back to the defaults, so every row always has a
                // separator.
                if (!string.IsNullOrEmpty(this.ColumnDelimiter))
                {
                    return this.ColumnDelimiter;
                }

                return DefaultColumnDelimiter;
            }
        }

        internal string EffectiveRowDelimiter
        {
            get
            {
                // An empty row delimiter would join all rows into one line, so it falls back to
                // the default.
                if (string.IsNullOrEmpty(this.RowDelimiter))
                {
                    return DefaultRowDelimiter;
                }

                return this.RowDelimiter;
            }
        }
    }
}
