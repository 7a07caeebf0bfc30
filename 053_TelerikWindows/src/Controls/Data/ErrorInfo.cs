using System.Linq;

namespace Telerik.Windows.Controls.Data
{
    /// <summary>
    /// One validation error entry. IsItemLevelValidationError is internal, so only this library
    /// marks entries that came from item-level validation.
    /// </summary>
    public class ErrorInfo
    {
        /// <summary>
        /// Gets or sets the content which will be displayed in the ValidationSummary control.
        /// </summary>
        public string SourceFieldDisplayName { get; set; }

        /// <summary>
        /// Gets or sets the path to the source field of the error.
        /// </summary>
        public string ErrorContent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the this <see cref="ErrorInfo"/> is generated from an item level validation error.
        /// </summary>
        internal bool IsItemLevelValidationError { get; set; }
    }
}
