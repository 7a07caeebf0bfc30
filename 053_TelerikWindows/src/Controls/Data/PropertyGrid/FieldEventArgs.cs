/*
 * Event data carrying one PropertyGridField, replaceable only by derived types or this assembly.
 */
using System;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class FieldEventArgs : EventArgs
    {
        public FieldEventArgs(PropertyGridField field)
        {
            this.Field = field;
        }

        public PropertyGridField Field { get; protected internal set; }
    }
}
