namespace Telerik.Windows.Controls.Data.DataFilter
{
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Telerik.Windows.Data;

    /// <summary>
    /// Extensions to IEnumerable{ItemPropertyInfo} used for filtering and sorting.
    /// </summary>
    public static class ItemPropertiesExtensions
    {
        /// <summary>
        /// Transforms {IEnumerable&lt;ItemPropertyInfo&gt;} to {IEnumerable&lt;ItemPropertyDefinition&gt;}.
        /// </summary>
        /// <param name="source">The IEnumerable{ItemPropertyInfo}.</param>
        /// <returns>The <see cref="IEnumerable{ItemPropertyDefinition}" />.</returns>
        public static IEnumerable<ItemPropertyDefinition> ToItemPropertyDefinitions(this IEnumerable<ItemPropertyInfo> source)
        {
            // Deferred: nothing is read from source until enumeration, and each enumeration
            // creates new definition objects.
            foreach (ItemPropertyInfo ipi in source)
            {
                yield return new ItemPropertyDefinition(ipi);
            }
        }

        internal static bool ShouldGenerateFilter(this ItemPropertyInfo ipi)
        {
            // An explicit filter setting wins; only when it is absent does the field
            // auto-generation setting decide.
            bool? shouldAutoGenerateFilter = ipi.ShouldAutoGenerateFilter();
            if (shouldAutoGenerateFilter.HasValue)
            {
                return shouldAutoGenerateFilter.Value;
            }
            else
            {
                return ipi.ShouldAutoGenerateField();
            }
        }

        /// <summary>
        /// Orders IEnumerable{ItemPropertyInfo} by display order attribute.
        /// </summary>
        /// <param name="source">The IEnumerable{ItemPropertyInfo}.</param>
        /// <returns>The <see cref="IList{ItemPropertyDefinition}" />.</returns>
        public static IList<ItemPropertyDefinition> ToOrderedAutoGenerateFilterItemPropertyDefinitions(this IEnumerable<ItemPropertyInfo> source)
        {
            // Filtering runs before ordering, and ToList materialises once so the returned
            // definitions keep a stable identity.
            return source
                .Where(ipi => ipi.ShouldGenerateFilter())
                .OrderBy(ipi => ipi, ItemPropertyInfoOrderComparer.Instance)
                .ToItemPropertyDefinitions().ToList();
        }
    }
}
