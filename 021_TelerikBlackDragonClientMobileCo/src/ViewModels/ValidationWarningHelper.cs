/*
 * Checks identifiers and version strings against several naming patterns and yields a
 * ValidationWarning for each platform whose pattern rejects a value. Results are produced lazily
 * by iterators, so the patterns run only when a caller enumerates them.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Telerik.BlackDragon.Client.Mobile.Core.UI.Properties;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
    internal static class ValidationWarningHelper
    {
        public static IEnumerable<ValidationWarning> CheckAppIdentifierPlatformCompatibility(string appIdentifier)
        {
            // Requires at least two characters, allows letters, digits, dot, underscore and
            // hyphen, and must not end with a dot or underscore.
            var isValidAndroidPackageName = Regex.IsMatch(appIdentifier, @"^[a-zA-Z0-9]+[a-zA-Z0-9\._-]*[a-zA-Z0-9\-]+$");
            // Requires two or more dot-separated segments. Each segment starts with a letter and
            // uses only letters, digits and underscores, and none may be one of the listed Java
            // keywords.
            var isValidJavaPackageName = Regex.IsMatch(appIdentifier, @"^(?![A-Z])(\b(?!(abstract|assert|boolean|break|byte|case|catch|char|class|const|continue|default|do|double|else|enum|extends|final|finally|float|for|goto|if|implements|import|instanceof|int|interface|long|native|new|package|private|protected|public|return|short|static|strictfp|super|switch|synchronized|this|throw|transient|try|void|volatile|while)\b)[a-zA-Z][a-zA-Z0-9_]*\b(\.(?!$)|$)){2,}$");
            var isValidCFBundleName = Regex.IsMatch(appIdentifier, @"^[a-zA-Z0-9]+[a-zA-Z0-9\.-]*[a-zA-Z0-9\-]+$");

            // Warnings appear only when the first pattern accepts the value. For example,
            // "my-app.test" fails only the Java-style pattern, so it yields only the Android
            // warning. "my_app" fails both other patterns and yields both warnings.
            if (isValidAndroidPackageName && !isValidJavaPackageName)
            {
                yield return new ValidationWarning(Resources.AndroidWarningTitle, Resources.AppIdentifierAndroidWarning);
            }

            if (isValidAndroidPackageName && !isValidCFBundleName)
            {
                yield return new ValidationWarning(Resources.iOSWarningTitle, Resources.AppIdentifieriOSWarning);
            }
        }

        public static IEnumerable<ValidationWarning> CheckBundleVersionPlatformCompatibility(string bundleVersion)
        {
            var isApplicationVersionStringFormat = Regex.IsMatch(bundleVersion, @"^(\d+)(\.\d+)(\.\d+)?(\.\d+)?$");
            var isShortVersionStringFormat = Regex.IsMatch(bundleVersion, @"^(\d+)(\.\d+)(\.\d+)?$");

            if(isApplicationVersionStringFormat && !isShortVersionStringFormat)
            {
                yield return new ValidationWarning(Resources.iOSWarningTitle, Resources.BundleVersioniOSWarning);
            }
        }
    }
}
