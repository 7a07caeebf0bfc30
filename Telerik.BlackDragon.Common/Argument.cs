/*
 * Guard methods that throw ArgumentNullException or ArgumentException so that a bad argument fails
 * at the call.
 */
namespace Telerik.BlackDragon.Common
{
    using System;

    /// <summary>
    /// Checks of method arguments; each throws the matching argument exception.
    /// </summary>
    public static class Argument
    {
        public static void MustNotBeNull(object value, string parameterName)
        {
            if (value == null)
            {
                throw new ArgumentNullException(parameterName);
            }
        }

        public static void MustNotBeNullOrEmpty(string value, string parameterName)
        {
            // The null check comes first, so null raises ArgumentNullException instead of failing
            // on Length; "" raises ArgumentException.
            MustNotBeNull(value, parameterName);
            if (value.Length == 0)
            {
                throw new ArgumentException("The value must not be empty.", parameterName);
            }
        }

        /// <summary>
        /// parameterName may be left null when the failed condition involves no single parameter.
        /// </summary>
        public static void Assert(bool condition, string message, string parameterName = null)
        {
            if (!condition)
            {
                throw new ArgumentException(message, parameterName);
            }
        }
    }
}
