using System.Collections.Generic;

namespace Telerik.Windows.Controls.Timeline
{
    /// <summary>
    /// An interface defining the method that an item row generator should implement.
    /// </summary>
    public interface IItemRowIndexGenerator
    {
        /// <summary>
        /// Generates row indexes of the provided timeline items.
        /// </summary>
        /// <param name="dataItems">A <see cref="List{TimelineRowItem}"/> to generate the row indexes for.</param>
        void GenerateRowIndexes(List<TimelineRowItem> dataItems);
    }
}
