/*
 * Validates project names with a method taking a value and a ValidationContext, the shape
 * CustomValidationAttribute accepts. A name must first pass PathEx.IsValidProjectName, whose
 * message is reported unchanged, and must then differ, ignoring case, from every name in the
 * UsedItemNames of the object being validated.
 */
using System.Linq;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Common.Helpers;
using System.ComponentModel.DataAnnotations;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI.Validators
{
    public static class ProjectNameValidator
    {
        public static ValidationResult ValidateProjectName(string newName, ValidationContext validationContext)
        {
            var validationMessage = "";

            if (!PathEx.IsValidProjectName(newName, out validationMessage))
            {
                return new ValidationResult(validationMessage, new string[] { validationContext.MemberName });
            }

            var usedNames = GetUsedNames(validationContext);

            // Matching ignores case, so "MyApp" is rejected when "myapp" is already used.
            if (usedNames.Contains(newName, System.StringComparer.OrdinalIgnoreCase))
            {
                return new ValidationResult(
                    "Project with this name already exists.",
                    new string[] { validationContext.MemberName });
            }

            return ValidationResult.Success;
        }

          public static IEnumerable<string> GetUsedNames(ValidationContext validationContext)
        {
            // UsedItemNames is read dynamically at runtime. When the instance does not implement
            // IValidationSupportViewModel, the list is empty and only the format check applies.
            dynamic validationSupport = validationContext.ObjectInstance as IValidationSupportViewModel;

            return validationSupport != null ? validationSupport.UsedItemNames : Enumerable.Empty<string>();
        }

        public static bool HasProperty(dynamic objectValue, string name)
        {
            // GetProperty finds public properties only, matched by exact name.
            return objectValue.GetType().GetProperty(name) != null;
        }
    }
}
