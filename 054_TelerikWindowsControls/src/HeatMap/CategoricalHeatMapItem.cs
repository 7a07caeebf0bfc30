using System;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <summary>
    /// Represents a cell of intensity data in a <see cref="RadHeatMap"/>.
    /// </summary>
    internal class CategoricalHeatMapItem : DataItemBase
    {
        internal const string RowGroupPathPropertyName = "RowGroupPath";
        internal const string ColumnGroupPathPropertyName = "ColumnGroupPath";
        internal const string ValuePropertyName = "Value";

        private string rowGroupPath;
        private string columnGroupPath;
        private string valuePath;

        /// <summary>
        /// Gets or sets a string path to be resolved to the property of the data that will be used for rows in this heat map.
        /// </summary>
        internal string RowGroupPath
        {
            get
            {
                return this.rowGroupPath;
            }
            set
            {
                // Re-registration and notification happen only when the path really changes. The
                // old path is unregistered before the field is overwritten.
                if (this.rowGroupPath != value)
                {
                    this.UpdatePropertyRegistration(this.rowGroupPath, value, RowGroupPathPropertyName);
                    this.rowGroupPath = value;
                    this.OnPropertyChanged(RowGroupPathPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets a string path to be resolved to the property of the data that will be used for columns in this heat map.
        /// </summary>
        internal string ColumnGroupPath
        {
            get
            {
                return this.columnGroupPath;
            }
            set
            {
                if (this.columnGroupPath != value)
                {
                    this.UpdatePropertyRegistration(this.columnGroupPath, value, ColumnGroupPathPropertyName);
                    this.columnGroupPath = value;
                    this.OnPropertyChanged(ColumnGroupPathPropertyName);
                }
            }
        }

        /// <summary>
        /// Gets or sets a string path to be resolved to the property of the data that will provide the values in this heat map.
        /// </summary>
        internal string ValuePath
        {
            get 
            { 
                return this.valuePath; 
            }
            set 
            {
                if (this.valuePath != value)
                {
                    this.UpdatePropertyRegistration(this.valuePath, value, ValuePropertyName);
                    this.valuePath = value;
                    this.OnPropertyChanged(ValuePropertyName);
                }
            }
        }

        /// <summary>
        /// Gets the category responsible for the row categorization of the data item.
        /// </summary>
        internal object RowCategory
        {
            get
            {
                var value = this.GetValue(this.RowGroupPath);
                return value;
            }
        }
        
        /// <summary>
        /// Gets the category responsible for the column categorization of the data item.
        /// </summary>
        internal object ColumnCategory
        {
            get
            {
                var value = this.GetValue(this.ColumnGroupPath);
                return value;
            }
        }

        /// <summary>
        /// Gets the value this data item represents. If the resolved value is missing or non-numeric, Double.NaN is returned.
        /// </summary>
        internal double Value
        {
            // Non-numeric or missing values become NaN, which every colorizer treats as "no color"
            // and returns 0 for.
            get
            {
                var instance = this.GetValue(this.ValuePath);
                // Strings are not parsed. A numeric value held as text still yields NaN.
                if (instance != null && instance.GetType().IsNumericType())
                {
                    return Convert.ToDouble(instance);
                }

                return double.NaN;
            }
        }
    }
}
