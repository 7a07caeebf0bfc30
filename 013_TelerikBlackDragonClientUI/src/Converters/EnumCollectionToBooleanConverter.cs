using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    /// <summary>
    /// Converts a list of <see cref="Enum"/> value to a boolean indicating if the specified member of that same <see cref="Enum"/> has been selected.
    /// </summary>
    public class EnumCollectionToBooleanConverter : IValueConverter
    {
        /// <summary>
        /// Holds the set built by the last Convert call; ConvertBack edits and returns this same
        /// set.
        /// </summary>
        HashSet<Enum> storedValue;
        #region IValueConverter Members

        /// <summary>
        /// Takes a collection of <see cref="Enum"/> and the member of that same <see cref="Enum"/> to determine if it's been selected.
        /// </summary>
        /// <param name="value">The collection of the <see cref="Enum"/></param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">The specific member of the <see cref="Enum"/> to check if it is selected.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>True if specific member of the <see cref="Enum"/> has been selected.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            IEnumerable enumCollection = value as IEnumerable;
            Enum enumMember = parameter as Enum;

            if (enumCollection != null && enumMember != null)
            {
                // Each Convert rebuilds the set from the bound collection, so every item must be
                // an Enum or Cast throws.
                storedValue = new HashSet<Enum>(enumCollection.Cast<Enum>());
                return storedValue.Contains(enumMember);
            }

            // DoNothing leaves the target unchanged when the value is not a collection or the
            // parameter is not an enum.
            return Binding.DoNothing;
        }

        /// <summary>
        /// Converts back from boolean to enum collection member.
        /// </summary>
        /// <param name="value">The selected value of whether the specific member of the <see cref="Enum"/> is selected.</param>
        /// <param name="targetType">Not used.</param>
        /// <param name="parameter">The specific member of the <see cref="Enum"/> to check if it is selected.</param>
        /// <param name="culture">Not used.</param>
        /// <returns>A collection of <see cref="Enum"/> values.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is bool && parameter is Enum)
            {
                Enum enumValue = (Enum)parameter;
                if (storedValue == null)
                {
                    storedValue = new HashSet<Enum>();
                }
                if ((bool)value)
                {
                    // HashSet ignores a duplicate add, and removing an absent member is a no-op,
                    // so repeated toggles are harmless.
                    storedValue.Add(enumValue);
                }
                else
                {
                    storedValue.Remove(enumValue);
                }

                // The same set instance is returned each time, so the source sees one object
                // mutated in place rather than a new collection.
                return storedValue;
            }

            return Binding.DoNothing;
        }


        #endregion
    }
}
