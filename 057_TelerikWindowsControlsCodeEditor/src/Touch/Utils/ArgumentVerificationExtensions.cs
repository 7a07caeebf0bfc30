/*
 * Extension methods that throw argument exceptions naming the given parameter.
 */
using System;

namespace Telerik.Windows.Controls.CodeEditor.Touch.Utils
{
    internal static class ArgumentVerificationExtensions
    {
        public static void TestNotNull(this object parameter, string parameterName)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void TestNotEmptyString(this string parameter, string parameterName)
        {
            // Null counts as empty here, so it throws ArgumentException rather than
            // ArgumentNullException; whitespace-only strings pass.
            if (string.IsNullOrEmpty(parameter))
            {
                throw new ArgumentException(string.Format("The parameter '{0}' should not be empty string.", parameterName), parameterName);
            }
        }
    }
}
