/*
 * Checks that a path names an existing directory; a null or missing path yields an error tied to
 * the validated member, so the annotated property fails validation.
 */
using System.ComponentModel.DataAnnotations;
using System.IO;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public static class ProjectPathValidator
    {
        public static ValidationResult ValidateProjectsLocation(string path, ValidationContext validationContext)
        {
            if (!Directory.Exists(path))
            {
                return new ValidationResult("Directory does not exist.", new string[] { validationContext.MemberName });
            }

            return ValidationResult.Success;
        }
    }
}
