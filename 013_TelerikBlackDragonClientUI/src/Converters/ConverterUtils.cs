using System.Windows;

namespace Telerik.BlackDragon.Client.UI.Converters
{
    /// <summary>
    /// Static helper class for commonly used converter functions.
    /// </summary>
    public static class ConverterUtils
    {
        /// <summary>
        /// Converts the provided <paramref name="condition"/>/<paramref name="parameter"/> combination to <see cref="Visibility.Visible"/> or <see cref="Visibility.Collapsed"/>.
        /// </summary>
        /// <param name="condition">The condition to use. If this condition is true, the resulting property value will be the same as <paramref name="parameter"/> otherwise the opposite <see cref="Visibility"/> will apply.</param>
        /// <param name="parameter">Expects the <see cref="Visibility"/> dependency object which corresponds to <paramref name="condition"/> being true.</param>
        /// <returns>The resulting <see cref="Visibility"/> value.</returns>
        /// <example>Assigning a UIElement.Visibility = ConverterUtils.GetVisibility(x == 1, Visibility.Visible); will result in visibility corresponding x holding value 1.</example>
        public static Visibility GetVisibility(bool condition, object parameter)
        {
            // Any parameter other than Visibility.Visible, including null or a non-Visibility
            // object, counts as asking for Collapsed on a true condition.
            bool isTrueCondition = parameter is Visibility && (Visibility)parameter == Visibility.Visible;
            // Example: condition true with Visible gives Visible; condition true with Collapsed
            // gives Collapsed; condition false flips each result.
            return condition != isTrueCondition ? Visibility.Collapsed : Visibility.Visible;
        }
    }
}
