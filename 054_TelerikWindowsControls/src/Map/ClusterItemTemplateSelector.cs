/*
 * Picks the display template for items of a clustered data source. A selector set on that source
 * decides for every non-null item. Otherwise a ClusterItem gets the source's cluster template and
 * a ClusteredItem gets its item template. A null item, a null source or any other item type yields
 * null.
 */
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Map
{
    internal class ClusterItemTemplateSelector : DataTemplateSelector
    {
        ClusteredDataSource dataSource;

        public ClusterItemTemplateSelector(ClusteredDataSource dataSource)
        {
            this.dataSource = dataSource;
        }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item != null && this.dataSource != null)
            {
                // The selector set on the source replaces the type checks below, so it receives
                // both cluster and clustered items.
                if (this.dataSource.ItemTemplateSelector != null)
                {
                    return this.dataSource.ItemTemplateSelector.SelectTemplate(item, container);
                }
                else
                {
                    ClusterItem cluster = item as ClusterItem;
                    ClusteredItem clusteredItem = item as ClusteredItem;

                    if (cluster != null)
                    {
                        return this.dataSource.ClusterItemTemplate;
                    }
                    else if (clusteredItem != null)
                    {
                        return this.dataSource.ItemTemplate;
                    }

                    return null;
                }
            }

            return null;
        }
    }
}
