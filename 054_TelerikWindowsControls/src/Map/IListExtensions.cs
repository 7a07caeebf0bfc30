using System.Collections;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Defines extension methods for <see cref="IList"/> and generic lists.
    /// </summary>
    public static class IListExtensions
    {
        /// <summary>
        /// Removes all items from the specified list.
        /// </summary>
        /// <param name="list">The list from which the items are to be removed.</param>
        public static void RemoveAll(this IList list)
        {
            // Items are removed from the end, one at a time, through RemoveAt. An empty list is
            // left unchanged.
            while (list.Count > 0)
            {
                list.RemoveAt(list.Count - 1);
            }
        }
    }
}
