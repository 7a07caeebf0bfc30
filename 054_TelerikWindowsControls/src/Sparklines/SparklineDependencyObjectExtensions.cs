/*
 * Returns the first element of type T in the sequence GetParents yields; a null element yields
 * default(T).
 */
namespace Telerik.Windows.Controls.Sparklines
{
    using System.Linq;
    using System.Windows;

    internal static class SparklineDependencyObjectExtensions
    {
        public static T GetParentOfType<T>(this DependencyObject element)
        {
            if (element == null)
            {
                return default(T);
            }

            return element.GetParents().OfType<T>().FirstOrDefault();
        }
    }
}
