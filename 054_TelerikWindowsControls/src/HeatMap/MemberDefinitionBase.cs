/*
 * Shared base for heat map definitions whose cells are read from items through a list of member
 * mappings, each mapping supplying a value path and a colorizer. A derived class supplies the
 * IHeatMapMemberSource. This class passes ItemsSource and HeaderPath on to that source and answers
 * GetColor from it. Its main job is keeping the source's list of value path and colorizer pairs
 * aligned index for index with MemberMappings. A newly assigned collection is copied in whole, and
 * later adds, removes, replacements, resets and per-item changes are mirrored at the same index.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.HeatMap
{
    /// <exclude/>
    [System.Windows.Markup.ContentProperty("MemberMappings")]
    public abstract class MemberDefinitionBase : HeatMapDefinition
    {
        /// <exclude/>
        public static readonly DependencyProperty HeaderPathProperty =
            DependencyProperty.Register("HeaderPath", typeof(string), typeof(MemberDefinitionBase),
            new PropertyMetadata(null, HeaderPathPropertyChanged));

        /// <exclude/>
        public static readonly DependencyProperty MemberMappingsProperty =
            DependencyProperty.Register("MemberMappings", typeof(MemberMappingsCollection), typeof(MemberDefinitionBase),
            new PropertyMetadata(null, MemberMappingsPropertyChanged));

        /// <exclude/>
        [Description("Gets or sets the name of the property which determines the header-string.")]
        public string HeaderPath
        {
            get { return (string)this.GetValue(HeaderPathProperty); }
            set { this.SetValue(HeaderPathProperty, value); }
        }

        /// <exclude/>
        [Description("Gets or sets the member mappings that are used to construct the rows (or columns) of the RadHeatMap.")]
        public MemberMappingsCollection MemberMappings
        {
            get { return (MemberMappingsCollection)this.GetValue(MemberMappingsProperty); }
            set { this.SetValue(MemberMappingsProperty, value); }
        }

        /// <summary>
        /// Provided by the derived class, which creates it only in its own constructor.
        /// </summary>
        internal abstract IHeatMapMemberSource MemberSource { get; }

        /// <exclude/>
        protected MemberDefinitionBase()
        {
            // Runs before a derived constructor creates its source, so MemberSource returns null
            // here. This works only because the new collection is empty, which keeps the copy loop
            // in OnMemberMappingsChanged from touching the source.
            this.MemberMappings = new MemberMappingsCollection();
        }

        internal override IHeatMapSource Source
        {
            get { return this.MemberSource; }
        }

        /// <summary>
        /// Colors are computed and cached by the member source.
        /// </summary>
        internal override int GetColor(int rowIndex, int columnIndex)
        {
            return this.MemberSource.GetColor(rowIndex, columnIndex);
        }

        /// <exclude/>
        protected override void OnItemsSourceChanged()
        {
            this.MemberSource.ItemsSource = this.ItemsSource;
        }

        private static void HeaderPathPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var def = (MemberDefinitionBase)sender;
            def.MemberSource.HeaderPath = def.HeaderPath;
        }

        private static void MemberMappingsPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue == e.NewValue)
            {
                return;
            }

            var def = (MemberDefinitionBase)sender;
            def.OnMemberMappingsChanged(e.OldValue as MemberMappingsCollection);
        }

        /// <summary>
        /// Old entries are removed by deleting index 0 once per old mapping; each removal shifts
        /// the rest down, so with 3 mappings the source's entries 0, 1 and 2 go in three calls.
        /// Unsubscribing then stops the old collection from editing the source.
        /// </summary>
        private void OnMemberMappingsChanged(MemberMappingsCollection oldMappings)
        {
            if (oldMappings != null)
            {
                for (int i = 0; i < oldMappings.Count; i++)
                {
                    this.MemberSource.RemoveValuePathAndColorizer(0);
                }

                oldMappings.CollectionChanged -= this.MemberMappings_CollectionChanged;
                oldMappings.Resetting -= MemberMappings_Resetting;
                oldMappings.ItemChanged -= MemberMappings_ItemChanged;
            }

            if (this.MemberMappings != null)
            {
                // Appended in collection order, so source entry i corresponds to
                // MemberMappings[i].
                foreach (var mapping in this.MemberMappings)
                {
                    this.MemberSource.AddValuePathAndColorizer(mapping.ValuePath, mapping.Colorizer);
                }

                this.MemberMappings.CollectionChanged += this.MemberMappings_CollectionChanged;
                this.MemberMappings.Resetting += MemberMappings_Resetting;
                this.MemberMappings.ItemChanged += MemberMappings_ItemChanged;
            }
        }

        /// <summary>
        /// Raised ahead of a reset with the mappings being discarded. Removing index 0 once per old
        /// mapping empties the source's list, so the Reset case can append the current mappings
        /// starting at index 0.
        /// </summary>
        private void MemberMappings_Resetting(object sender, ItemsResettingEventArgs<MemberMapping> e)
        {
            int count = e.OldMemberMappings.Count();
            for (int i = 0; i < count; i++)
            {
                this.MemberSource.RemoveValuePathAndColorizer(0);
            }
        }

        /// <summary>
        /// A mapping in the collection reported a change. Its position is looked up, and the source
        /// entry at that same position is replaced with its current value path and colorizer.
        /// </summary>
        private void MemberMappings_ItemChanged(object sender, Data.ItemChangedEventArgs e)
        {
            var changedItem = (MemberMapping)e.Item;

            int index = this.MemberMappings.IndexOf(changedItem);
            this.MemberSource.ReplaceValuePathAndColorizer(index, changedItem.ValuePath, changedItem.Colorizer);
        }

        /// <summary>
        /// Each handled action mirrors a single item at the index the collection reports,
        /// preserving the alignment between mappings and source entries.
        /// </summary>
        private void MemberMappings_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    var added = (MemberMapping)e.NewItems[0];
                    this.MemberSource.InsertValuePathAndColorizer(e.NewStartingIndex, added.ValuePath, added.Colorizer);
                    break;

                case NotifyCollectionChangedAction.Remove:
                    var removed = (MemberMapping)e.OldItems[0];
                    this.MemberSource.RemoveValuePathAndColorizer(e.OldStartingIndex);
                    break;

                case NotifyCollectionChangedAction.Replace:
                    var replaced = (MemberMapping)e.NewItems[0];
                    this.MemberSource.ReplaceValuePathAndColorizer(e.NewStartingIndex, replaced.ValuePath, replaced.Colorizer);
                    break;

                // Depends on MemberMappings_Resetting having emptied the source's list; leftover
                // entries would shift every appended index.
                case NotifyCollectionChangedAction.Reset:
                    foreach (var mapping in this.MemberMappings)
                    {
                        this.MemberSource.AddValuePathAndColorizer(mapping.ValuePath, mapping.Colorizer);
                    }

                    break;
            }
        }
    }
}
