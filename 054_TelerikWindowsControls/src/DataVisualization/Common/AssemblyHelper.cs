using System.Reflection;

namespace Telerik.Windows.Controls.DataVisualization.Common
{
    /// <summary>
    /// Provides static access to frequently used assembly related information.
    /// </summary>
    internal static class AssemblyHelper
    {
        /// <summary>
        /// Computed once on first read and then cached; concurrent first reads only compute the
        /// same name twice.
        /// </summary>
        private static string simpleName;

        /// <summary>
        /// Gets the simple name of this assembly.
        /// </summary>
        internal static string SimpleName
        {
            get
            {
                if (simpleName == null)
                {
                    simpleName = new AssemblyName(typeof(AssemblyHelper).Assembly.FullName).Name;
                }
                return simpleName;
            }
        }
    }
}
