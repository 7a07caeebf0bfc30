using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.TreeMap
{
    /// <summary>
    /// Defines the base class for the various tile definitions. 
    /// </summary>
    public abstract class DefinitionBase : InheritanceContextPropagator, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="DefinitionBase.ItemStyle"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemStyleProperty = DependencyProperty.Register(
            ItemStylePropertyName,
            typeof(Style),
            typeof(DefinitionBase),
            new PropertyMetadata(OnItemStyleChanged));

        /// <summary>
        /// Identifies the <see cref="DefinitionBase.LayoutStrategy"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LayoutStrategyProperty = DependencyProperty.Register(
            LayoutStrategyPropertyName,
            typeof(LayoutStrategyBase),
            typeof(DefinitionBase),
            new PropertyMetadata(OnLayoutStrategyChanged));

        /// <summary>
        /// Read-only so the Mappings collection is set once in the constructor and its
        /// CollectionChanged handler stays attached.
        /// </summary>
        private static readonly DependencyPropertyKey MappingsPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "Mappings",
            typeof(ObjectMappingCollection),
            typeof(DefinitionBase),
            new PropertyMetadata());

        /// <summary>
        /// Identifies the <see cref="DefinitionBase.Mappings"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty MappingsProperty = MappingsPropertyKey.DependencyProperty;

        /// <summary>
        /// These names are the ones raised in PropertyChanged, so they must match the property
        /// names.
        /// </summary>
        internal const string ItemStylePropertyName = "ItemStyle";
        internal const string LayoutStrategyPropertyName = "LayoutStrategy";

        /// <summary>
        /// Initializes a new instance of the <see cref="DefinitionBase" /> class.
        /// </summary>
        internal DefinitionBase()
        {
            // The collection is hooked before it is stored, so every later change calls
            // ConfigureMappings.
            ObjectMappingCollection mappingsCollection = new ObjectMappingCollection();
            mappingsCollection.CollectionChanged += this.OnMappingsCollectionChanged;
            this.SetValue(MappingsPropertyKey, mappingsCollection);
        }

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        [Description("Occurs when a property value changes.")]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the item style.
        /// </summary>
        [Description("Gets or sets the item style.")]
        public Style ItemStyle
        {
            get { return (Style)this.GetValue(ItemStyleProperty); }
            set { this.SetValue(ItemStyleProperty, value); }
        }

        /// <summary>
        /// Gets or sets the value mappings.
        /// </summary>
        [Description("Gets or sets the value mappings.")]
        public ObjectMappingCollection Mappings
        {
            get { return (ObjectMappingCollection)this.GetValue(MappingsProperty); }
        }

        /// <summary>
        /// Gets the layout strategy.
        /// </summary>
        [Description("Gets the layout strategy.")]
        public LayoutStrategyBase LayoutStrategy
        {
            get { return (LayoutStrategyBase)this.GetValue(LayoutStrategyProperty); }
            set { this.SetValue(LayoutStrategyProperty, value); }
        }

        internal StyleMapping StyleMapping { get; set; }

        /// <summary>
        /// When overridden in derived class, allows inheritors to setup the mappings or to update the settings
        /// of the existing mappings in case of changes.
        /// </summary>
        protected virtual void ConfigureMappings()
        {
        }

        /// <summary>
        /// When overridden in derived class, allows inheritors to setup the style mapping.
        /// </summary>
        protected virtual void ConfigureStyleMapping()
        {
        }

        /// <summary>
        /// When overridden in derived class, allows inheritors to setup the layout strategy.
        /// </summary>
        protected virtual void ConfigureLayoutStrategy()
        {
        }

        /// <summary>
        /// Raises the <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, e);
            }
        }

        /// <summary>
        /// Occurs when the collection of mappings is modified.
        /// </summary>
        protected virtual void OnMappingsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any add, remove or reset of the mappings re-runs the derived setup.
            this.ConfigureMappings();
        }

        /// <summary>
        /// The cast assumes the sender is a DefinitionBase, since only this type registers the
        /// callback.
        /// </summary>
        private static void OnItemStyleChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            Style newItemStyle = e.NewValue as Style;
            var definitionBase = sender as DefinitionBase;

            // The style mapping is created lazily on the first style change and then reused, so
            // derived setup sees the same instance.
            if (definitionBase.StyleMapping == null)
            {
                definitionBase.StyleMapping = new StyleMapping();
            }

            // The style is stored before ConfigureStyleMapping runs, and listeners are notified
            // only after setup is done.
            definitionBase.StyleMapping.ItemStyle = newItemStyle;
            definitionBase.ConfigureStyleMapping();
            definitionBase.OnPropertyChanged(new PropertyChangedEventArgs(ItemStylePropertyName));
        }

        private static void OnLayoutStrategyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var definitionBase = sender as DefinitionBase;
            // Derived setup runs before listeners are told of the change.
            definitionBase.ConfigureLayoutStrategy();
            definitionBase.OnPropertyChanged(new PropertyChangedEventArgs(LayoutStrategyPropertyName));
        }
    }
}
