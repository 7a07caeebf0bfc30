namespace Telerik.BlackDragon.Client.UI
{
    /// <summary>
    ///     Provide SortedObservableCollection to manipulate the collection and expose a means for binding.
    /// </summary>
    public class TreeItemCollection<T> : SortedObservableCollection<T>
        where T : TreeItem<T>
    {
        /// <summary>
        /// Fixed for the lifetime of the collection; it does not change as items are added or
        /// removed.
        /// </summary>
        private readonly T parentItem;

        /// <summary>
        /// Gets the parent of the items in the collection.
        /// </summary>
        public T ParentItem
        {
            get
            {
                return this.parentItem;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TreeItemCollection{T}" /> class.
        /// </summary>
        /// <param name="parentItem">The parent of the items in the collection.</param>
        public TreeItemCollection(T parentItem)
        {
            this.parentItem = parentItem;
        }
    }
}
