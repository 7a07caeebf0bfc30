using System;
using System.ComponentModel;

namespace Telerik.Windows.Controls.Data.DataForm
{
    /// <summary>   
    /// Represents event args of AutoGeneratingField event.   
    /// </summary>   
    public class AutoGeneratingFieldEventArgs : CancelEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="AutoGeneratingFieldEventArgs"/> class.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <param name="propertyType">Type of the property.</param>
        /// <param name="dataField">The data field.</param>
        public AutoGeneratingFieldEventArgs(string propertyName, Type propertyType, DataFormDataField dataField)
        {
            this.PropertyName = propertyName;
            this.PropertyType = propertyType;
            this.DataField = dataField;
            // Order starts as the field's DisplayOrder, and handlers may change it before
            // generation.
            this.Order = dataField.DisplayOrder;
        }



        /// <summary>
        /// Gets or sets the name of the property whose generated <see cref="DataFormDataField"/> is about to be generated.
        /// </summary>
        /// <value>The name of the property.</value>
        public string PropertyName { get; set; }

        /// <summary>
        /// Gets or sets type of the property.
        /// </summary>
        /// <value>The type of the property.</value>
        public Type PropertyType { get; set; }

        /// <summary>
        /// Gets or sets the data field to be generated.
        /// </summary>
        /// <value>The data field.</value>
        public DataFormDataField DataField { get; set; }

        /// <summary>
        /// Gets or sets the display order of the generated <see cref="DataFormDataField"/>.
        /// </summary>
        /// <value>The order.</value>
        public int? Order { get; set; }
    }
}
