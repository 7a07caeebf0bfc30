using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.UI
{
    public static class TreeItemExtensions
    {
        /// <summary>
        /// Creates <see href="IEnumerable"/> containing the <paramref name="item"/> and its all children.
        /// </summary>
        /// <typeparam name="T">Generic type of the <paramref name="item"/></typeparam>
        /// <param name="item">Root <see href="T:TreeItem&lt;T&gt;"/></param>
        /// <returns> <see href="IEnumerable"/> containing the <see href="T:TreeItem&lt;T&gt;"/> and its all children.</returns>
        public static IEnumerable<T> FlattenTree<T>(this T item) where T : TreeItem<T>
        {
            // Pre-order depth-first: for root A with children B (child C) and D, this yields A, B,
            // C, D. Nothing runs until enumerated.
            yield return item;
            foreach (var child in item.Children)
            {
                // The recursion nests iterators, so each item passes through one iterator per
                // level above it. Children must not be null.
                foreach (var grandchild in child.FlattenTree())
                {
                    yield return grandchild;
                }
            }
        }
    }
}
