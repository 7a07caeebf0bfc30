using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Contains data for the PropertyGrid Validated event.
    /// </summary>
    public class PropertyGridValidatedEventArgs : RadRoutedEventArgs
    {
        /// <summary>
        /// Null stays possible until ValidationResults is first read, which replaces it with an
        /// empty list.
        /// </summary>
        private IEnumerable<ValidationResult> validationResults;

        /// <summary>
        /// Initializes a new instance of the PropertyGridValidatedEventArgs class.
        /// </summary>
        /// <param name="field">The PropertyGridField which is validated.</param>
        /// <param name="validationResults">Collection of validation results.</param>
        public PropertyGridValidatedEventArgs(PropertyGridField field, IEnumerable<ValidationResult> validationResults)
        {
            this.Field = field;
            this.validationResults = validationResults;
        }

        /// <summary>
        /// Gets the PropertyGridField which is validated.
        /// </summary>
        public PropertyGridField Field { get; set; }

        /// <summary>
        /// Gets any validation results from validation.
        /// </summary>
        public IEnumerable<ValidationResult> ValidationResults
        {
            get
            {
                if (this.validationResults == null)
                {
                    this.validationResults = new List<ValidationResult>();
                }

                return this.validationResults;
            }
        }
    }
}
