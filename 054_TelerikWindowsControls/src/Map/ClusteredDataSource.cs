/*
 * Turns an ItemsSource of data objects into one flat observable list that an InformationLayer
 * shows. Each data object is wrapped in a ClusteredItem and grouped under a ClusterItem chosen
 * through the ClusterItemGenerator. The items list holds collapsed clusters and the shown members
 * of expanded ones, while clusters holds every cluster built since the last reset. A Reset from a
 * new ItemsSource, a new generator, Refresh or a zoom change clears both lists and regroups
 * everything; Add and Remove notifications move only the affected items. Expanding and collapsing
 * run in two steps: public calls set ClusterState, and its change callback calls back with
 * setProperty false to move items.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Telerik.Windows.Controls.Map
{
    /// <summary>
    /// Represents a data holder which specifies the source of the items 
    /// <see cref="InformationLayer"/> should use to generate its children.
    /// </summary>  
    public class ClusteredDataSource : Freezable
    {
        /// <summary>
        /// Identifies the <see cref="ClusterItemGenerator"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusterItemGeneratorProperty =
            DependencyProperty.Register("ClusterItemGenerator", typeof(IClusterItemGenerator), typeof(ClusteredDataSource), new PropertyMetadata(OnClusterItemGeneratorChanged));

        /// <summary>
        /// Identifies the <see cref="ClusterItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ClusterItemTemplateProperty =
           DependencyProperty.Register("ClusterItemTemplate", typeof(DataTemplate), typeof(ClusteredDataSource), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="GenerateClustersOnZoom"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GenerateClustersOnZoomProperty =
            DependencyProperty.Register("GenerateClustersOnZoom", typeof(bool), typeof(ClusteredDataSource), new PropertyMetadata(true));

        /// <summary>
        /// Identifies the <see cref="ItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(ClusteredDataSource), new PropertyMetadata(null, OnItemsSourceChanged));

        /// <summary>
        /// Identifies the <see cref="ItemTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(ClusteredDataSource), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="ItemTemplateSelector"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateSelectorProperty =
            DependencyProperty.Register("ItemTemplateSelector", typeof(DataTemplateSelector), typeof(ClusteredDataSource), new PropertyMetadata(null));

        /// <summary>
        /// Held weakly so this source does not keep the layer alive; Layer returns null once the
        /// layer is collected or detached.
        /// </summary>
        private WeakReference layer;
        /// <summary>
        /// Given to the layer as its ItemsSource; it mixes ClusterItem objects for collapsed
        /// clusters with ClusteredItem objects for shown members.
        /// </summary>
        private ObservableCollection<object> items = new ObservableCollection<object>();
        /// <summary>
        /// Searched in insertion order, so when several clusters match an item, the first one wins
        /// in ArrangeItem, Collapse(object), RelocateItem and DeleteItem.
        /// </summary>
        private List<ClusterItem> clusters = new List<ClusterItem>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ClusteredDataSource"/> class.
        /// </summary>
        public ClusteredDataSource()
        {
            // Setting the generator fires OnClusterItemGeneratorChanged, which runs a reset;
            // ItemsSource is still null here, so that reset only clears the empty lists.
            this.ClusterItemGenerator = new ClusterItemGenerator();
        }

        /// <summary>
        /// Gets or sets the <see cref="IClusterItemGenerator" />
        /// </summary>
        public IClusterItemGenerator ClusterItemGenerator
        {
            get { return (IClusterItemGenerator)this.GetValue(ClusterItemGeneratorProperty); }
            set { this.SetValue(ClusterItemGeneratorProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate" /> that will be used for generating <see cref="ClusterItem"/>s.
        /// </summary>
        public DataTemplate ClusterItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ClusterItemTemplateProperty); }
            set { this.SetValue(ClusterItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to generate the clusters when map zoom level is changed.
        /// </summary>
        public bool GenerateClustersOnZoom
        {
            get { return (bool)this.GetValue(GenerateClustersOnZoomProperty); }
            set { this.SetValue(GenerateClustersOnZoomProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="IEnumerable"/> of data items that can be used to generate children.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplate" /> that will be used for generating 
        /// information items.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
            set { this.SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets or sets the <see cref="DataTemplateSelector" /> that will be used for generating 
        /// information items.
        /// </summary>
        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)this.GetValue(ItemTemplateSelectorProperty); }
            set { this.SetValue(ItemTemplateSelectorProperty, value); }
        }

        internal InformationLayer Layer
        {
            get
            {
                if (this.layer != null && this.layer.IsAlive)
                {
                    return this.layer.Target as InformationLayer;
                }

                return null;
            }

            private set
            {
                this.layer = value != null ? new WeakReference(value) : null;
            }
        }

        /// <summary>
        /// Collapses the specified cluster.
        /// </summary>
        /// <param name="cluster">The cluster to collapse.</param>
        public void Collapse(ClusterItem cluster)
        {
            // A null cluster is ignored; otherwise the change goes through ClusterState, whose
            // callback moves the items.
            if (cluster != null)
            {
                this.Collapse(cluster, true);
            }
        }

        /// <summary>
        /// Restores the location of the specified item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void ArrangeItem(object item)
        {
            // Only the first cluster containing the item is used; an item in no cluster is left
            // untouched.
            var cluster = this.clusters.Where(cl => cl.Contains(item)).FirstOrDefault();
            if (cluster != null)
            {
                var clusteredItem = cluster.GetClusteredItem(item);
                if (clusteredItem != null)
                {
                    // A location binding is re-applied by clearing and setting it again, which
                    // replaces a Location written during a polygon expansion; without a binding
                    // the generator supplies the location again.
                    var bindingExpression = BindingOperations.GetBindingExpression(clusteredItem, ClusteredItem.LocationProperty);
                    if (bindingExpression != null && bindingExpression.ParentBinding != null)
                    {
                        clusteredItem.ClearValue(ClusteredItem.LocationProperty);
                        BindingOperations.SetBinding(clusteredItem, ClusteredItem.LocationProperty, bindingExpression.ParentBinding);
                    }
                    else
                    {
                        clusteredItem.Location = this.ClusterItemGenerator.GetLocationFromItem(item);
                    }
                }
            }
        }

        /// <summary>
        /// Collapse the cluster that ownes this item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Collapse(object item)
        {
            // When no cluster holds the item, cluster is null and the call does nothing.
            ClusterItem cluster = this.clusters.Where(cl => cl.Contains(item)).FirstOrDefault();
            this.Collapse(cluster);
        }

        /// <summary>
        /// Expands the specified cluster.
        /// </summary>
        /// <param name="cluster">The cluster to expand.</param>
        public void Expand(ClusterItem cluster)
        {
            this.Expand(cluster, true, false);
        }

        /// <summary>
        /// Expands the cluster items to the smallest poligon.
        /// </summary>
        /// <param name="cluster">The cluster.</param>
        public void ExpandToPolygon(ClusterItem cluster)
        {
            this.Expand(cluster, true, true);
        }

        /// <summary>
        /// Expands the cluster items to the smallest poligon.
        /// </summary>
        /// <param name="cluster">The cluster.</param>
        [Obsolete("Please, use ExpandToPolygon method instead.")]
        public void ExpanToPolygon(ClusterItem cluster)
        {
            this.ExpandToPolygon(cluster);
        }

        /// <summary>
        /// Completly regenerate the clusters.
        /// </summary>
        public void Refresh()
        {
            // Takes the same path as a new ItemsSource: both lists are cleared and every item is
            // regrouped.
            this.OnItemsChanged(this.ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Relocate an item in the clusters and stops the bindings if any.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="clusteredItem">The clustered item by reference.</param>
        /// <returns>The cluster that received the item, or null.</returns>
        public ClusterItem RelocateItem(object item, out ClusteredItem clusteredItem)
        {
            var newCluster = default(ClusterItem);
            clusteredItem = null;
            // Without an attached layer and map there is no zoom level, so nothing is grouped and
            // null is returned; AddItemsInList then gives the item a cluster of its own.
            if (this.Layer != null && this.Layer.MapControl != null)
            {
                // The item leaves its current cluster first so its wrapper can be reused; that
                // cluster may be dropped if it becomes empty and DeleteWhenEmpty is set.
                clusteredItem = this.DeleteItem(item);
                // Picks the first cluster whose region covers the item at the current zoom; for
                // example, with clusters A then B both covering it, the item joins A.
                newCluster = this.clusters.Where(cl => this.ClusterItemGenerator.IsItemInClusterRegion(cl, item, this.Layer.MapControl.ZoomLevel)).FirstOrDefault();
                if (newCluster != null)
                {
                    if (clusteredItem == null)
                    {
                        // A new wrapper is made only when the item was not in any cluster before.
                        clusteredItem = this.CreateItem(item);
                    }

                    // Add widens the cluster bounds when AutoCalculateBounds is set; the wrapper
                    // is not put into the shown list here.
                    newCluster.Add(clusteredItem);
                }
            }

            return newCluster;
        }

        internal void AttachHandlersToMapEvents(RadMap mapControl)
        {
            if (mapControl != null)
            {
                // Zoom changes reach MapControl_ZoomChanged, which may rebuild all clusters.
                mapControl.ZoomChanged += this.MapControl_ZoomChanged;
            }
        }

        internal void AttachToLayer(InformationLayer informationLayer)
        {
            // The layer picks templates through a selector built on this source and displays the
            // flat items list.
            informationLayer.ItemTemplateSelector = new ClusterItemTemplateSelector(this);
            informationLayer.ItemsSource = this.items;

            if (informationLayer.MapControl != null)
            {
                this.AttachHandlersToMapEvents(informationLayer.MapControl);
            }

            // Stored last; until a layer is set, RelocateItem groups nothing.
            this.Layer = informationLayer;
        }

        /// <summary>
        /// With setProperty true only ClusterState changes, and a cluster already collapsed is left
        /// alone, so nothing moves twice; the state callback re-enters with false to do the work.
        /// </summary>
        internal void Collapse(ClusterItem cluster, bool setProperty)
        {
            if (cluster != null)
            {
                if (setProperty)
                {
                    if (cluster.ClusterState != ClusterState.Collapsed)
                    {
                        cluster.ClusterState = ClusterState.Collapsed;
                    }
                }
                else
                {
                    foreach (var item in cluster.Items)
                    {
                        // Each member leaves the shown list and gets back its bound or generated
                        // location, undoing any polygon placement.
                        this.items.Remove(item);
                        item.RestoreLocation();
                    }

                    // The cluster marker returns only if HideExpanded removed it on expand; the
                    // Contains check stops a duplicate entry.
                    if (cluster.HideExpanded && !this.items.Contains(cluster))
                    {
                        this.items.Add(cluster);
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same two-step scheme as Collapse; expandToPolygon selects ExpandedToPolygon
        /// instead of Expanded.
        /// </summary>
        internal void Expand(ClusterItem cluster, bool setProperty, bool expandToPolygon)
        {
            if (cluster != null)
            {
                if (setProperty)
                {
                    if (expandToPolygon)
                    {
                        if (cluster.ClusterState != ClusterState.ExpandedToPolygon)
                        {
                            cluster.ClusterState = ClusterState.ExpandedToPolygon;
                        }
                    }
                    else
                    {
                        if (cluster.ClusterState != ClusterState.Expanded)
                        {
                            cluster.ClusterState = ClusterState.Expanded;
                        }
                    }
                }
                else
                {
                    foreach (var item in cluster.Items)
                    {
                        // Members are removed first so that the loop below adds each one back
                        // exactly once.
                        this.items.Remove(item);
                    }

                    var expandSize = Size.Empty;
                    if (expandToPolygon)
                    {
                        // Converts an ExpandRadius by ExpandRadius size into a geographic size
                        // around the cluster center through the map, so this needs a layer with a
                        // map control.
                        expandSize = this.Layer.MapControl.GetGeoSize(cluster.Center, new Size(cluster.ExpandRadius, cluster.ExpandRadius));
                    }

                    int index = 0;
                    foreach (var item in cluster.Items)
                    {
                        if (expandToPolygon)
                        {
                            // Saves the location binding so that RestoreLocation can re-apply it
                            // on collapse.
                            item.BackupLocation();
                            // Spaces members evenly around the center; for example, 4 items get
                            // angles 0, π/2, π and 3π/2, placing them north, east, south and west
                            // of it.
                            var angle = (2 * Math.PI * index) / cluster.Count;
                            item.Location = new Location(cluster.Center.Latitude + expandSize.Height * Math.Cos(angle), cluster.Center.Longitude + expandSize.Width * Math.Sin(angle));
                        }
                        else
                        {
                            // A plain expansion shows members at their own locations.
                            item.RestoreLocation();
                        }
                        this.items.Add(item);
                        index++;
                    }
                    if (cluster.HideExpanded)
                    {
                        // With HideExpanded set, the cluster marker leaves the list while its
                        // members are shown.
                        this.items.Remove(cluster);
                    }
                }
            }
        }

        internal void DetachHandlersFromMapEvents(RadMap mapControl)
        {
            if (mapControl != null)
            {
                mapControl.ZoomChanged -= this.MapControl_ZoomChanged;
            }
        }

        /// <summary>
        /// Undoes AttachToLayer: the layer loses its selector and source, and zoom handling stops.
        /// </summary>
        internal void DetachFromLayer(InformationLayer informationLayer)
        {
            informationLayer.ItemTemplateSelector = null;
            informationLayer.ItemsSource = null;

            if (informationLayer.MapControl != null)
            {
                this.DetachHandlersFromMapEvents(informationLayer.MapControl);
            }

            this.Layer = null;
        }

        /// <summary>
        /// When implemented in a derived class, creates a new instance of the <see cref="T:System.Windows.Freezable" /> derived class.
        /// </summary>
        /// <returns>The new instance.</returns>
        protected override Freezable CreateInstanceCore()
        {
            // Freezable cloning requires a fresh instance of this type.
            return new ClusteredDataSource();
        }

        private static void OnClusterItemGeneratorChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            ClusteredDataSource clusteredDataSource = source as ClusteredDataSource;
            if (clusteredDataSource != null)
            {
                // A new generator can change how items group, so every cluster is rebuilt.
                clusteredDataSource.OnItemsChanged(clusteredDataSource.ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private static void OnItemsSourceChanged(DependencyObject source, DependencyPropertyChangedEventArgs eventArgs)
        {
            ClusteredDataSource clusteredDataSource = source as ClusteredDataSource;
            if (clusteredDataSource != null)
            {
                // Unhooks the old collection so its changes stop reaching this source, then hooks
                // the new one; a plain IEnumerable gets only the reset below.
                var oldItemsSource = eventArgs.OldValue as INotifyCollectionChanged;
                if (oldItemsSource != null)
                {
                    oldItemsSource.CollectionChanged -= clusteredDataSource.OnItemsChanged;
                }

                var newItemsSource = eventArgs.NewValue as INotifyCollectionChanged;
                if (newItemsSource != null)
                {
                    newItemsSource.CollectionChanged += clusteredDataSource.OnItemsChanged;
                }

                clusteredDataSource.OnItemsChanged(clusteredDataSource.ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        /// <summary>
        /// Each item first tries an existing cluster through RelocateItem, and a new cluster is
        /// created from its location only if none takes it, so the order of items decides which
        /// item seeds each cluster. Items are skipped while the generator is null.
        /// </summary>
        private void AddItemsInList(IEnumerable list)
        {
            foreach (var item in list)
            {
                if (this.ClusterItemGenerator != null)
                {
                    var clusteredItem = default(ClusteredItem);
                    var cluster = this.RelocateItem(item, out clusteredItem);
                    if (cluster == null)
                    {
                        var location = this.ClusterItemGenerator.GetLocationFromItem(item);
                        cluster = this.ClusterItemGenerator.CreateCluster(location, item);
                        // Set before Add, because Add reads DataSource.ClusterItemGenerator when
                        // AutoCalculateBounds is on.
                        cluster.DataSource = this;
                        this.clusters.Add(cluster);

                        if (clusteredItem == null)
                        {
                            clusteredItem = this.CreateItem(item);
                        }

                        cluster.Add(clusteredItem);

                        // A cluster created as Expanded shows its item directly; any other state
                        // shows the cluster marker.
                        if (cluster.ClusterState == ClusterState.Expanded)
                        {
                            if (!this.items.Contains(clusteredItem))
                            {
                                this.items.Add(clusteredItem);
                            }
                        }
                        else
                        {
                            this.items.Add(cluster);
                        }
                    }
                }
            } 

            // Runs after all items are placed, expanding each cluster that ends with exactly one
            // member when AutoExpandWhenSingle is set.
            foreach (var cluster in this.clusters)
            {
                if (cluster.AutoExpandWhenSingle && cluster.Count == 1)
                {
                    this.Expand(cluster);
                }
            }
        }        

        private ClusteredItem CreateItem(object item)
        {
            var clusteredItem = new ClusteredItem(item);
            clusteredItem.DataSource = this;

            // A binding from the generator keeps Location tied to the data; without one, the
            // location is read once.
            var locationBinding = this.ClusterItemGenerator.GetBindingForLocation(item);
            if (locationBinding != null)
            {
                BindingOperations.SetBinding(clusteredItem, ClusteredItem.LocationProperty, locationBinding);
            }
            else
            {
                clusteredItem.Location = this.ClusterItemGenerator.GetLocationFromItem(item);
            }

            return clusteredItem;
        }

        /// <summary>
        /// Returns the removed wrapper, or null if no cluster held the item. An emptied cluster
        /// with DeleteWhenEmpty is dropped, and its marker leaves the shown list only when the
        /// cluster is collapsed.
        /// </summary>
        private ClusteredItem DeleteItem(object item)
        {
            var clusteredItem = default(ClusteredItem);
            var itemCluster = this.clusters.Where(cluster => cluster.Contains(item)).FirstOrDefault();
            if (itemCluster != null)
            {
                clusteredItem = itemCluster.GetClusteredItem(item);

                itemCluster.Remove(item);

                if (itemCluster.Count == 0 && itemCluster.DeleteWhenEmpty)
                {
                    this.clusters.Remove(itemCluster);
                    if (itemCluster.ClusterState == ClusterState.Collapsed)
                    {
                        this.items.Remove(itemCluster);
                    }
                }
            }

            return clusteredItem;
        }

        private void MapControl_ZoomChanged(object sender, EventArgs e)
        {
            // Every zoom change regroups all items from scratch while GenerateClustersOnZoom is
            // true.
            if (this.GenerateClustersOnZoom)
            {
                this.OnItemsChanged(this.ItemsSource, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            }
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            // A Reset rebuilds from ItemsSource rather than from the sender; other actions process
            // removed items before added ones, so Replace and Move become a removal followed by an
            // addition.
            if (args.Action == NotifyCollectionChangedAction.Reset)
            {
                this.ResetInternalItems();
                if (this.ItemsSource != null)
                {
                    this.AddItemsInList(this.ItemsSource);
                }
            }
            else
            {
                if (args.OldItems != null)
                {
                    this.RemoveItemsInList(args.OldItems);
                }

                if (args.NewItems != null)
                {
                    this.AddItemsInList(args.NewItems);
                }
            }
        }

        private void RemoveItemsInList(IEnumerable list)
        {
            foreach (var item in list)
            {
                var clusteredItem = this.DeleteItem(item);
                if (clusteredItem != null)
                {
                    // The wrapper also leaves the shown list, where it sits if its cluster was
                    // expanded.
                    this.items.Remove(clusteredItem);
                }
            }
        }        

        /// <summary>
        /// Clears only the lists; zoom handlers and the layer stay attached.
        /// </summary>
        private void ResetInternalItems()
        {
            this.clusters.Clear();
            this.items.Clear();
        }        
    }
}
