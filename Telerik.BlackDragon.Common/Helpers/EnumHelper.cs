namespace Telerik.BlackDragon.Common.Helpers
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Typed forms of the Enum helpers.
    /// </summary>
    public static class EnumHelper
    {
        public static IEnumerable<T> GetValues<T>()
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }

        /// <summary>
        /// Gives null for a name or number that is not a defined value of T.
        /// </summary>
        public static T? Parse<T>(string value, bool ignoreCase)
            where T : struct
        {
            T result;
            if (Enum.TryParse(value, ignoreCase, out result) && Enum.IsDefined(typeof(T), result))
            {
                return result;
            }

            return null;
        }
    }
}
