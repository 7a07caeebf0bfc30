/*
 * Validation rule for text boxes that accepts only positive integers written without leading zeros
 * and no longer than MaxLength characters. Both error messages name the field through FieldName.
 */
using System.Windows.Controls;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Telerik.BlackDragon.Client.UI.Validators
{
    public class StringToNumberValidationRule : ValidationRule
    {
        private string fieldName = "Field";
        /// <summary>
        /// Default limit is 11 characters.
        /// </summary>
        private int maxLength = 11;
        /// <summary>
        /// "10" passes, while "0", "007", "-5", "1.5" and an empty string all fail.
        /// </summary>
        private const string NumericRegexPattern = @"^[1-9][0-9]*$";
        private const string NotValidValueFormat = "{0} must be an integer.";
        private const string NotValidLengthFormat = "{0} cannot exceed {1} characters.";

        public string FieldName
        {
            get { return this.fieldName; }
            set { this.fieldName = value; }
        }

        public int MaxLength
        {
            get { return this.maxLength; }
            set { this.maxLength = value; }
        }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            var text = value.ToString();

            // Length is checked first, so a 12-digit number gets the length message rather than
            // the integer message.
            if (text.Length > this.MaxLength)
            {
                return new ValidationResult(false, string.Format(NotValidLengthFormat, this.FieldName, this.MaxLength));
            }

            var match = Regex.Match(text, NumericRegexPattern);
            if (!match.Success)
            {
                return new ValidationResult(false, string.Format(NotValidValueFormat, this.FieldName));
            }

            return ValidationResult.ValidResult;
        }
    }
}
