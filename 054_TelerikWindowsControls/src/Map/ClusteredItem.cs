using System.Windows;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Encapsulates any subordinate objects defined in parent <see cref="ClusteredDataSource"/> instance, as well as any additionally declared 
    /// methods and properties specific to this kind of information container.
    /// </summary>
    public class ClusteredItem : ClusterDataItem
    {
        /// <summary>
        /// Identifies the <see cref="LocationProperty" /> dependency property.
        /// </summary>
        public static readonly DependencyProperty LocationProperty =
            DependencyPropertyExtensions.Register("Location", typeof(Location), typeof(ClusteredItem), new PropertyMetadata(Location.Empty));

        /// <summary>
        /// This is the location binding saved before a polygon expand overwrote it.
        /// </summary>
        private BindingExpression backupExpession;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusteredItem"/> class.
        /// </summary>
        /// <param name="originalData">The information item of the instance.</param>
        public ClusteredItem(object originalData)
            : base(originalData)
        {
            // The base constructor has already set Data, so this assignment changes nothing.
            this.Data = originalData;
        }

        /// <summary>
        /// Gets or sets the <see cref="Location"/>
        /// </summary>
        public Location Location
        {
            get { return (Location)this.GetValue(LocationProperty); }
            set { this.SetValue(LocationProperty, value); }
        }

        internal void BackupLocation()
        {
            this.backupExpession = BindingOperations.GetBindingExpression(this, LocationProperty);
        }

        internal void RestoreLocation()
        {
            // Assigning a value would replace the binding, so the stored value is cleared and the
            // binding is set again.
            if (this.backupExpession != null && this.backupExpession.ParentBinding != null)
            {
                this.ClearValue(LocationProperty);
                BindingOperations.SetBinding(this, LocationProperty, this.backupExpession.ParentBinding);
            }
            else
            {
                // This needs DataSource and its generator to be available. It throws if the source
                // has been collected.
                this.Location = this.DataSource.ClusterItemGenerator.GetLocationFromItem(this.Data);
            }
        }

        private static void LocationChangedHandler(DependencyObject source)
        {
            ClusteredItem clusteredItem = source as ClusteredItem;
            if (clusteredItem != null)
            {
                if (clusteredItem.DataSource != null)
                {
                    ClusteredItem newItem;
                    // A location change moves the item into whichever cluster now covers it.
                    clusteredItem.DataSource.RelocateItem(clusteredItem.Data, out newItem);
                }
            }
        }
    }
}
