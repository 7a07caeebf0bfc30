/*
 * Stores validation errors keyed by property name and passes that name to the constructor's
 * callback whenever a property's error list is stored or removed. A key exists only while its
 * property has at least one error, so HasErrors is just a non-empty check on the dictionary.
 */
namespace Telerik.BlackDragon.Client.UI.ViewModels
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using BlackDragon.Common;

    public class ErrorContainer<T>
    {
        private readonly Action<string> raiseErrorsChanged;

        private readonly Dictionary<string, List<T>> validationResults;
        private static readonly T[] noErrors = new T[0];

        public ErrorContainer(Action<string> raiseErrorsChanged)
        {
            Argument.MustNotBeNull(raiseErrorsChanged, "raiseErrorsChanged");

            this.raiseErrorsChanged = raiseErrorsChanged;
            this.validationResults = new Dictionary<string, List<T>>();
        }

        public bool HasErrors
        {
            get
            {
                return this.validationResults.Count != 0;
            }
        }

        public IEnumerable<T> GetErrors(string propertyName)
        {
            // A null or empty name returns the errors of every property as one flattened sequence.
            if (string.IsNullOrEmpty(propertyName))
            {
                return this.validationResults.SelectMany(r => r.Value);
            }

            List<T> errors = null;

            if (this.validationResults.TryGetValue(propertyName, out errors))
            {
                return errors;
            }

            // Unknown properties get a shared empty array instead of null.
            return noErrors;
        }

        public void SetErrors(string propertyName, IEnumerable<T> newValidationResults)
        {
            // A null property name is stored under the empty-string key.
            string normalizedPropertyName = propertyName ?? string.Empty;
            var containsProperty = this.validationResults.ContainsKey(normalizedPropertyName);

            var hasErrors = newValidationResults != null && newValidationResults.Count() > 0;

            // Clearing a property that has no stored errors does nothing and raises nothing;
            // clearing one that had errors removes its key and raises the callback.
            if (containsProperty || hasErrors)
            {
                if (hasErrors)
                {
                    // Copied into a new list so later changes to the caller's sequence do not
                    // alter the stored errors.
                    this.validationResults[normalizedPropertyName] = new List<T>(newValidationResults);
                    this.raiseErrorsChanged(normalizedPropertyName);
                }
                else
                {
                    this.validationResults.Remove(normalizedPropertyName);
                    this.raiseErrorsChanged(normalizedPropertyName);
                }
            }
        }

        public void SetErrors(string propertyName, params T[] newValidationResults)
        {
            SetErrors(propertyName, newValidationResults.AsEnumerable());
        }
    }
}
