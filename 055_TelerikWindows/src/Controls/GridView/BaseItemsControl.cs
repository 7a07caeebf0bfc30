using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Telerik.Windows.Controls.GridView.Helpers;
using Telerik.Windows.Data;
#if !WINDOWS_PHONE && !SILVERLIGHT
#endif

namespace Telerik.Windows.Controls.GridView
{
    /// <summary>
    /// The base class for all grid view items controls.
    /// </summary>
    public abstract class BaseItemsControl : DataControl, IGeneratorHost, IGroupsProvider
    {
        private static readonly DependencyPropertyKey AlternationIndexPropertyKey = DependencyPropertyExtensions.RegisterAttachedReadOnly("AlternationIndex", typeof(int), typeof(BaseItemsControl), new PropertyMetadata(0));
        private static readonly DependencyPropertyKey IsGroupingPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("IsGrouping", typeof(bool), typeof(BaseItemsControl), new PropertyMetadata(BooleanBoxes.FalseBox));

        /// <summary>
        /// Identifies the IsGrouping dependency property.
        /// </summary>
        public static readonly DependencyProperty IsGroupingProperty = IsGroupingPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the ItemTemplate dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
            "ItemTemplate", typeof(DataTemplate), typeof(BaseItemsControl), new PropertyMetadata(null, OnItemTemplateChanged));

        /// <summary>
        /// Identifies the ItemContainerStyle dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemContainerStyleProperty = DependencyProperty.Register(
            "ItemContainerStyle", typeof(Style), typeof(BaseItemsControl), new PropertyMetadata(null, OnItemContainerStyleChanged));

        /// <summary>
        /// Identifies the AlternationIndex dependency property.
        /// </summary>
        public static readonly DependencyProperty AlternationIndexProperty = AlternationIndexPropertyKey.DependencyProperty;

        internal static readonly DependencyPropertyKey HasItemsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly("HasItems", typeof(bool), typeof(BaseItemsControl), new PropertyMetadata(BooleanBoxes.FalseBox));

        /// <summary>
        /// Identifies the HasItems dependency property.
        /// </summary>
        public static readonly DependencyProperty HasItemsProperty = HasItemsPropertyKey.DependencyProperty;

        /// <summary>
        /// Identifies the AlternationCount dependency property.
        /// </summary>
        public static readonly DependencyProperty AlternationCountProperty = DependencyProperty.Register(
            "AlternationCount", typeof(int), typeof(BaseItemsControl), new PropertyMetadata(0, OnAlternationCountChanged));

        /// <summary>
        /// Identifies the GroupRenderMode dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupRenderModeProperty = DependencyProperty.Register(
            "GroupRenderMode", typeof(GroupRenderMode), typeof(BaseItemsControl), new PropertyMetadata(GroupRenderMode.Nested, OnGroupRenderModeChanged));

        private IContainerGeneratorInternal itemContainerGenerator;

        /// <summary>
        /// Initializes a new instance of the <see cref="BaseItemsControl"/> class.
        /// </summary>
        protected BaseItemsControl()
        {
        }

        /// <summary>
        /// Gets or sets a value indicating the group render mode.
        /// </summary>
        /// <value>The group render mode.</value>
        public GroupRenderMode GroupRenderMode
        {
            get { return (GroupRenderMode)this.GetValue(GroupRenderModeProperty); }
            set { this.SetValue(GroupRenderModeProperty, value); }
        }

        private static void OnGroupRenderModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var sender = (BaseItemsControl)d;
            sender.OnGroupRenderModeChanged();
        }

        /// <summary>
        /// Called when the GroupRenderMode property changes.
        /// </summary>
        protected virtual void OnGroupRenderModeChanged()
        {
            this.RecreateItemContainerGenerator();
        }

        /// <summary>
        /// Gets the item container generator.
        /// </summary>
        /// <value>The item container generator.</value>
        public IContainerGenerator ItemContainerGenerator
        {
            [DebuggerStepThrough]
            get
            {
                return this.ItemContainerGeneratorInternal;
            }
        }

        internal IContainerGeneratorInternal ItemContainerGeneratorInternal
        {
            [DebuggerStepThrough]
            get
            {
                if (this.itemContainerGenerator == null)
                {
                    this.itemContainerGenerator = this.CreateItemContainerGenerator();
                }

                return this.itemContainerGenerator;
            }
        }

        internal void SetItemContainerGenerator(GridViewItemContainerGenerator containerGenerator)
        {
            if (this.itemContainerGenerator != null || !(this is GridViewGroupRow))
            {
                throw new InvalidOperationException("Can call SetItemContainerGenerator on GridViewGroupRows only.");
            }
            this.itemContainerGenerator = containerGenerator;
        }

        private IContainerGeneratorInternal CreateItemContainerGenerator()
        {
            switch (this.GroupRenderMode)
            {
                case GroupRenderMode.Nested:
                    return new GridViewItemContainerGenerator(this);
                case GroupRenderMode.Flat:
                    return new FlatContainerGenerator(this);
                default:
                    throw new InvalidOperationException();
            }
        }

        internal virtual void RecreateItemContainerGenerator()
        {
            if (this.itemContainerGenerator != null)
            {
                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.DestroyContainers();
                    this.VirtualizingPanel.UnsubscribeFromGeneratorEvents();
                    this.VirtualizingPanel.InvalidateLayoutStrategy();
                }

                this.itemContainerGenerator.Release();
                this.itemContainerGenerator.Dispose();

                this.itemContainerGenerator = null;
                this.itemContainerGenerator = this.CreateItemContainerGenerator();

                if (this.VirtualizingPanel != null)
                {
                    this.VirtualizingPanel.SubscribeToGeneratorEvents();
                    this.VirtualizingPanel.InvalidateMeasure();
                }
            }
        }

        /// <summary>
        /// Gets or sets the style applied to the item containers.
        /// </summary>
        /// <returns>The style applied to the item. The default is null.</returns>
        [Category("Content")]
        public Style ItemContainerStyle
        {
            get { return (Style)this.GetValue(ItemContainerStyleProperty); }
            set { this.SetValue(ItemContainerStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the number of alternating item containers.
        /// </summary>
        /// <value>The alternation count.</value>
        public int AlternationCount
        {
            get { return (int)this.GetValue(AlternationCountProperty); }
            set { this.SetValue(AlternationCountProperty, value); }
        }

        /// <summary>
        /// Gets or sets a custom data template that is used to display the items.
        /// </summary>
        /// <value>The data template.</value>
        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
            set { this.SetValue(ItemTemplateProperty, value); }
        }

        /// <summary>
        /// Gets a value indicating whether the items are being grouped or not.
        /// </summary>
        /// <value><c>true</c> if this instance is grouping; otherwise, <c>false</c>.</value>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsGrouping
        {
            get
            {
                return (bool)this.GetValue(IsGroupingProperty);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the control has items 
        /// independently from the binding mode.
        /// </summary>
        /// <value><c>true</c> if the items control has items; otherwise, <c>false</c>.</value>
        [Bindable(false)]
        public bool HasItems
        {
            get
            {
                return (bool)this.GetValue(HasItemsProperty);
            }
        }

        internal Panel ItemsHost { get; set; }

        internal GridViewVirtualizingPanel VirtualizingPanel
        {
            [DebuggerStepThrough]
            get { return this.ItemsHost as GridViewVirtualizingPanel; }
        }

        internal bool IsVirtualizing
        {
            get { return GridViewVirtualizingPanel.GetIsVirtualizing(this); }
        }

        internal virtual Type GetDefaultContainerType()
        {
            return typeof(GridViewRow);
        }

        Type IGeneratorHost.DefaultContainerType
        {
            get { return this.GetDefaultContainerType(); }
        }

        Telerik.Windows.Data.DataItemCollection IGeneratorHost.View
        {
            get { return this.Items; }
        }

        void IGeneratorHost.ClearContainerForItem(DependencyObject container, object item)
        {
            if (item is IGroup)
            {
                this.ClearContainerForGroupOverride(container, item);
            }
            else
            {
                this.ClearContainerForItemOverride(container, item);
            }
        }

        DependencyObject IGeneratorHost.GetContainerForItem(object item)
        {
            return this.GetContainerForItemOverride(item);
        }

        bool IGeneratorHost.IsHostForItemContainer(DependencyObject container)
        {
            return this == ItemsControlFromItemContainer(container);
        }

        void IGeneratorHost.PrepareItemContainer(DependencyObject container, object item)
        {
            if (this.ItemsHost == null)
            {
                this.ItemsHost = VisualTreeHelper.GetParent(container) as Panel;
            }

            if (item is IGroup)
            {
                this.PrepareContainerForGroupItemOverride(container, item);
            }
            else
            {
                this.PrepareContainerForItemOverride(container, item);
            }
        }

        void IGeneratorHost.SetIsGrouping(bool isGrouping)
        {
            this.SetValue(IsGroupingPropertyKey, BooleanBoxes.Box(isGrouping));
        }

        int IGeneratorHost.AlternationCount
        {
            get
            {
                return this.AlternationCount;
            }
        }

        IEnumerable<IGroup> IGroupsProvider.Groups
        {
            get { return this.Groups; }
        }

        internal IEnumerable<IGroup> Groups
        {
            get
            {
                if (this.Items.Groups != null && this.Items.IsGrouped)
                {
                    return this.Items.Groups.Cast<IGroup>();
                }

                return Enumerable.Empty<IGroup>();
            }
        }

        /// <summary>
        /// Returns the <see cref="BaseItemsControl"/> that is displaying the specified item container. Returns null if
        /// the specified item container is not associated with a items control.
        /// </summary>
        /// <param name="container">The item container.</param>
        /// <returns>The <see cref="BaseItemsControl"/> that is displaying the specified item container.</returns>
        public static BaseItemsControl ItemsControlFromItemContainer(DependencyObject container)
        {
            UIElement e = container as UIElement;
            if (e != null)
            {
                DependencyObject parent = null;
                FrameworkElement frameworkElement = container as FrameworkElement;
                if (frameworkElement != null)
                {
                    parent = frameworkElement.Parent;
                }

                if (parent == null || !(parent is BaseItemsControl))
                {
                    return GetItemsOwner(VisualTreeHelper.GetParent(e));
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the value of the AlternationIndex property on an item in an <see cref="BaseItemsControl"/>.
        /// </summary>
        /// <param name="element">Element for which to retrieve the AlternationIndex value.</param>
        /// <returns>The AlternationIndex value applied to the specified element.</returns>
        public static int GetAlternationIndex(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            return (int)element.GetValue(AlternationIndexProperty);
        }


        public static BaseItemsControl GetItemsOwner(DependencyObject element)
        {
            var panel = element as GridViewBaseVirtualizingPanel;
            if (panel == null)
                return null;

            if (panel.ItemsControl != null)
                return panel.ItemsControl;

            return element.ParentOfType<BaseItemsControl>();
        }


        public void BringIndexIntoView(int index)
        {
            if (this.VirtualizingPanel != null && index > -1 && index < this.Items.Count)
            {
                this.VirtualizingPanel.BringIndexIntoView(index);
            }
        }


        internal BaseItemsControl ParentItemsControl
        {
            get { return ItemsControlFromItemContainer(this); }
        }

        internal static void SetAlternationIndex(DependencyObject d, int value)
        {
            d.SetValue(AlternationIndexPropertyKey, value);
        }

        internal static void ClearAlternationIndex(DependencyObject d)
        {
            d.ClearValue(AlternationIndexPropertyKey);
        }

        internal static IList GetEffectiveItems(BaseItemsControl itemsControl)
        {
            if (itemsControl == null)
            {
                return new List<object>();
            }
            if(itemsControl.Items.CollectionView != null && itemsControl.Items.CollectionView.IsGrouped )
            {
                return itemsControl.Items.CollectionView.Groups;
            }
            else
            {
                return itemsControl.Items;
            }
        }

        /// <summary>
        /// OnItemsSourceChanged method.
        /// </summary>
        /// <param name="oldValue">The old value.</param>
        /// <param name="newValue">The new value.</param>
        protected override void OnItemsSourceChanged(object oldValue, object newValue)
        {
            base.OnItemsSourceChanged(oldValue, newValue);
            this.ItemContainerGeneratorInternal.ChangeAlternationCount();
        }

        /// <summary>
        /// OnItemsChanged method.
        /// </summary>
        /// <param name="e">The NotifyCollectionChangedEventArgs instance containing the event data.</param>
        protected virtual void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// OnAlternationCountChanged method.
        /// </summary>
        /// <param name="oldAlternationCount">The old alternation count.</param>
        /// <param name="newAlternationCount">The new alternation count.</param>

        protected virtual void OnAlternationCountChanged(int oldAlternationCount, int newAlternationCount)
        {
            this.ItemContainerGeneratorInternal.ChangeAlternationCount();
        }

        /// <summary>
        /// PrepareContainerForItemOverride method.
        /// Prepares the <see cref="ContentPresenter"/> used to display the specified data item.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="item">The item.</param>
        /// <remarks>
        /// <see cref="BaseItemsControl"/> implementors must also call this method in their respective
        /// <see cref="PrepareContainerForItemOverride"/>. Failure to do so will cause DataTemplates
        /// used with this ItemsCollection to be ignored.
        /// </remarks>
        protected virtual void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            ContentPresenter presenter = element as ContentPresenter;
            if (presenter != null)
            {
                PrepareContentPresenter(presenter, item, this.ItemTemplate);
            }
        }


        /// <summary>
        /// Prepares the container for group item override.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="item">The item.</param>
        protected virtual void PrepareContainerForGroupItemOverride(DependencyObject element, object item)
        {
            ContentPresenter presenter = element as ContentPresenter;
            if (presenter != null)
            {
                PrepareContentPresenter(presenter, item, this.ItemTemplate);
            }
        }

        /// <summary>
        /// ClearContainerForItems method.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="item">The item.</param>
        protected virtual void ClearContainerForItemOverride(DependencyObject element, object item)
        {
        }

        /// <summary>
        /// ClearContainerForGroupOverride method.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="item">The item.</param>
        protected virtual void ClearContainerForGroupOverride(DependencyObject element, object item)
        {
        }

        /// <summary>
        /// GetContainerForItemOverride method.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The <see cref="DependencyObject"/> that will wrap the item.</returns>
        protected virtual DependencyObject GetContainerForItemOverride(object item)
        {
            return new ContentPresenter();
        }

        /// <summary>
        /// Gets called when ItemTemplate property is changed.
        /// </summary>
        /// <param name="oldItemTemplate">The old ItemTemplate.</param>
        /// <param name="newItemTemplate">The new ItemTemplate.</param>
        protected virtual void OnItemTemplateChanged(DataTemplate oldItemTemplate, DataTemplate newItemTemplate)
        {
            if (this.itemContainerGenerator != null)
            {
                this.itemContainerGenerator.Refresh();
            }
        }

        /// <summary>
        /// Gets called when ItemContainerStyle property is changed.
        /// </summary>
        /// <param name="oldItemContainerStyle">The old ItemContainerStyle.</param>
        /// <param name="newItemContainerStyle">The new ItemContainerStyle.</param>
        protected virtual void OnItemContainerStyleChanged(Style oldItemContainerStyle, Style newItemContainerStyle)
        {
            if (this.itemContainerGenerator != null)
            {
                this.itemContainerGenerator.Refresh();
            }
        }

        private static void PrepareContentPresenter(ContentPresenter presenter, object item, DataTemplate itemTemplate)
        {
            if (item != presenter)
            {
                if (presenter.Content as UIElement == null || presenter.Content == null)
                {
                    presenter.Content = item;
                }

                if (itemTemplate != null)
                {
                    presenter.SetValue(ContentPresenter.ContentTemplateProperty, itemTemplate);
                }
            }
        }

        /// <summary>
        /// Called when the Items property changes.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The NotifyCollectionChangedEventArgs instance containing the event data.</param>
        protected override void OnItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsCollectionChanged(sender, e);
            this.UpdateValue(HasItemsProperty, HasItemsPropertyKey, this.Items != null && !this.Items.IsEmpty);
            this.OnItemsChanged(e);
        }

        private static void OnAlternationCountChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BaseItemsControl instance = (BaseItemsControl)d;
            int oldValue = (int)e.OldValue;
            int newValue = (int)e.NewValue;
            instance.OnAlternationCountChanged(oldValue, newValue);
        }

        private static void OnItemTemplateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseItemsControl)d).OnItemTemplateChanged((DataTemplate)e.OldValue, (DataTemplate)e.NewValue);
        }

        private static void OnItemContainerStyleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((BaseItemsControl)d).OnItemContainerStyleChanged((Style)e.OldValue, (Style)e.NewValue);
        }
    }
}
