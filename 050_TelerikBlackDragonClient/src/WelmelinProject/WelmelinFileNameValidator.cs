/*
 * Checks project file and folder names by passing them to PathEx.IsValidItemName and returning its
 * verdict and error message unchanged.
 */
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    public class WelmelinFileNameValidator : IFileNameValidator
    {   
        public bool ValidateFileOrFolderName(string name, out string errorMessage)
        {
            var isValid = PathEx.IsValidItemName(name, out errorMessage);
            return isValid;
        }
    }
}
