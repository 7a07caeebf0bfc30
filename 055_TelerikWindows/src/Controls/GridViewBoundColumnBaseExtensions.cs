namespace Telerik.Windows.Controls
{
    /// <summary>
    /// The data member of a bound column.
    /// </summary>
    internal static class GridViewBoundColumnBaseExtensions
    {
        /// <summary>
        /// The path of the column's data member binding (empty when it has none).
        /// </summary>
        public static string GetDataMemberName(this GridViewBoundColumnBase column)
        {
            var binding = column != null ? column.DataMemberBinding : null;
            return binding != null && binding.Path != null ? binding.Path.Path ?? string.Empty : string.Empty;
        }

        /// <summary>
        /// The property path a column without a binding is bound to: its unique name.
        /// </summary>
        public static string GetPropertyPathByUniqueName(this GridViewBoundColumnBase column)
        {
            return column.UniqueName;
        }
    }
}
