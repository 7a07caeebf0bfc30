/*
 * A validation-error contract: HasErrors, the errors for one property from GetErrors, and
 * ErrorsChanged when those errors change.
 */
using System;
using System.Collections;

namespace Telerik.BlackDragon.Client
{
    public interface INotifyDataErrorInfo
    {
        event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        IEnumerable GetErrors(string propertyName);

        bool HasErrors
        {
            get;
        }
    }
}
