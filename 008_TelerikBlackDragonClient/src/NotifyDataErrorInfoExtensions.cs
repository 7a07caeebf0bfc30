/*
 * Reads an object's entity-level validation errors, requested with an empty property name, as
 * ValidationResult items.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Telerik.BlackDragon.Client
{
    public static class NotifyDataErrorInfoExtensions
    {
        public static System.Collections.Generic.IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> GetErrors(this INotifyDataErrorInfo notifyDataErrorInfo)
        {
            // OfType drops any error object that is not a ValidationResult, such as a plain
            // string.
            return notifyDataErrorInfo.GetErrors(string.Empty).OfType<System.ComponentModel.DataAnnotations.ValidationResult>();
        }
    }
}
