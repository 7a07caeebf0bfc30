/*
 * Routed event data for validating a field. IsValid starts true, and the result collection is
 * created lazily.
 */
using System.Collections.Generic;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class PropertyGridValidatingEventArgs : RadRoutedEventArgs
    {
        private IEnumerable<ValidationResult> validationResults;

        public PropertyGridValidatingEventArgs(PropertyGridField field)
        {
            this.IsValid = true;
            this.Field = field;
        }

        public PropertyGridField Field { get; set; }

        public bool IsValid { get; set; }

        /// <summary>
        /// Has no setter; the getter is the only place the collection is assigned.
        /// </summary>
        public IEnumerable<ValidationResult> ValidationResults
        {
            get
            {
                // Created as an empty List on first read, so reads never return null and later
                // reads return the same instance.
                if (this.validationResults == null)
                {
                    this.validationResults = new List<ValidationResult>();
                }

                return this.validationResults;
            }
        }
    }
}
