/*
 * Event arguments carrying a property name, fixed at construction because the setter is private.
 */
using System;

namespace Telerik.BlackDragon.Client
{
    public class DataErrorsChangedEventArgs : EventArgs
    {
        public DataErrorsChangedEventArgs(string propertyName)
        {
            this.PropertyName = propertyName;
        }

        public string PropertyName
        {
            get;
            private set;
        }
    }
}
