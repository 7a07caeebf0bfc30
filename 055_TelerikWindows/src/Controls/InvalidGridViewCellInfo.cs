/*
 * Exposes one shared instance: the first Instance access creates it, and every later access
 * returns the same object. Code elsewhere in the assembly can still call the internal constructor.
 */
using System.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents an invalid cell in <see cref="RadGridView"/>.
    /// </summary>
    public class InvalidGridViewCellInfo : GridViewCellInfo
    {
        private static InvalidGridViewCellInfo instance;

        internal InvalidGridViewCellInfo()
        {
        }

        internal static InvalidGridViewCellInfo Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new InvalidGridViewCellInfo();
                }

                return instance;
            }
        }
    }
}
