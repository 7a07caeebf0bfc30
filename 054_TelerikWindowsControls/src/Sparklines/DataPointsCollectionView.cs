namespace Telerik.Windows.Controls.Sparklines
{
    using System.Collections;
    using Telerik.Windows.Data;

    /// <summary>
    /// Represents a memory-efficient synchronized wrapper around a <see cref="T:IEnumerable"/> data source 
    /// that also contains information about the scalability of the data range
    /// </summary>
    /// <typeparam name="T">Type of underlying data point.</typeparam>
    public class DataPointsCollectionView<T> : ObservableProjectedView<T>, IDataPointsCollectionView<T>
        where T : SparkDataPoint, new()
    {
        private string xValuePath;
        private string yValuePath;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataPointsCollectionView{T}"/> class.
        /// </summary>
        /// <param name="sourceCollection">Synchronized collection.</param>
        public DataPointsCollectionView(IEnumerable sourceCollection)
            : base(sourceCollection)
        { }

        /// <summary>
        /// Gets or sets the path to the XValue property.
        /// </summary>
        /// <value>The X value path.</value>
        public string XValuePath
        {
            get
            {
                return xValuePath;
            }

            set
            {
                // Assigning the same path again is a no-op, which avoids walking every item.
                if (this.xValuePath != value)
                {
                    this.xValuePath = value;
                    this.UpdateXValuePaths();
                }
            }
        }

        /// <summary>
        /// Gets or sets the path to the YValue property.
        /// </summary>
        /// <value>The Y value path.</value>
        public string YValuePath
        {
            get
            {
                return this.yValuePath;
            }

            set
            {
                if (yValuePath != value)
                {
                    this.yValuePath = value;
                    this.UpdateYValuePaths();
                }
            }
        }

        /// <summary>
        /// Called when an item is added; applies the current value paths to it.
        /// </summary>
        /// <param name="addedItem">Added item.</param>
        protected override void OnItemAdded(T addedItem)
        {
            // New items take the current paths, so items added later read values the same way as
            // existing ones.
            addedItem.XValuePath = this.XValuePath;
            addedItem.YValuePath = this.YValuePath;
        }

        private void UpdateXValuePaths()
        {
            foreach (T item in this)
            {
                item.XValuePath = this.XValuePath;
            }
        }

        private void UpdateYValuePaths()
        {
            foreach (T item in this)
            {
                item.YValuePath = this.YValuePath;
            }
        }
    }
}
