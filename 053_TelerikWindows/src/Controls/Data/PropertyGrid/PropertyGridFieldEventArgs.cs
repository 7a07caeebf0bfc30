using System;
using System.Collections.Generic;
namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Provides data for the ValueChanged event handler of <see cref="FlatPropertyGridField"/>.
    /// </summary>
    [Obsolete("This type is marked as obsolete. Please, use Telerik.Windows.Controls.SelectionChanged instead")]
    public class PropertyGridFieldEventArgs : SelectionChangeEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the PropertyGridFieldEventArgs class.
        /// </summary>
        public PropertyGridFieldEventArgs(IList<object> addedItems, IList<object> removedItems) : base(addedItems, removedItems) { }

        /// <summary>
        /// Gets the property definition associated with the property grid field.
        /// </summary>
        public PropertyDefinition PropertyDefinition { get; protected internal set; }
        /// <summary>
        /// Gets the property grid field associated with the event.
        /// </summary>
        public PropertyGridField Field { get; protected internal set; }
    }
}
