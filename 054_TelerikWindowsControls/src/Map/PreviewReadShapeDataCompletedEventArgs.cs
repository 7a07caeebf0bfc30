/*
 * Adds the list of items that were read to the completion arguments; only code in the same
 * assembly can set it.
 */
namespace Telerik.Windows.Controls.Map
{
    using System.Collections.Generic;

    public class PreviewReadShapeDataCompletedEventArgs : ReadShapeDataCompletedEventArgs
    {
        public List<ExtendedDataProvider> Items
        {
            get;
            internal set;
        }
    }
}
