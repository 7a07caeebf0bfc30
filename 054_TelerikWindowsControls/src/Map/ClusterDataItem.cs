using System;
using System.Windows;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Provides a base class for objects that contain both wrapped information and ClusteredDataSource with all the additional declarations that are required.
    /// </summary>
    public class ClusterDataItem : DependencyObject
    {
        private object data;
        /// <summary>
        /// The data source is held weakly, so an item does not keep its source alive.
        /// </summary>
        private WeakReference dataSource;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusterDataItem"/> class.
        /// </summary>
        /// <param name="originalData">The information item of the instance.</param>
        public ClusterDataItem(object originalData)
        {
            this.Data = originalData;
        }

        /// <summary>
        /// Gets the information item of this instance.
        /// </summary>
        public object Data
        {
            get
            {
                return this.data;
            }

            protected set
            {
                this.data = value;
            }
        }

        /// <summary>
        /// Gets the clusteredDataSource wrapper component reference of this instance.
        /// </summary>
        public ClusteredDataSource DataSource
        {
            get
            {
                // Returns null once the source has been collected or was never set.
                if (this.dataSource != null && this.dataSource.IsAlive)
                {
                    return this.dataSource.Target as ClusteredDataSource;
                }

                return null;
            }
            internal set
            {
                this.dataSource = value != null ? new WeakReference(value) : null;
            }
        }
    }
}
