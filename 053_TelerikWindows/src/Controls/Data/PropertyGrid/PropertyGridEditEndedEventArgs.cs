/*
 * Event data for the end of a property edit. The edit action is fixed when the object is built,
 * while the old and new values can be set only from inside the assembly.
 */
using System;
using System.Windows;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class PropertyGridEditEndedEventArgs : RadRoutedEventArgs
    {
        public PropertyGridEditEndedEventArgs(PropertyGridEditEndedAction editAction)
        {
            this.EditAction = editAction;
        }

        public PropertyGridEditEndedAction EditAction
        {
            get;
            internal set;
        }

        public Object OldValue
        {
            get;
            internal set;
        }

        public Object NewValue
        {
            get;
            internal set;
        }
    }
}
