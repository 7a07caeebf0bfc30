using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a logical property definition. Used to create the relevant <see cref="PropertyGridField"/>.
    /// </summary>
    public class PropertyDefinition : DependencyObject, INotifyPropertyChanged
    {
        /// <summary>
        /// Identifies the <see cref="IsExpanded"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty = DependencyProperty.Register("IsExpanded", typeof(bool), typeof(PropertyDefinition),
            new PropertyMetadata(new PropertyChangedCallback(PropertyDefinition.OnIsExpandedPropertyChanged)));

        /// <summary>
        /// Identifies the <see cref="OrderIndex"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrderIndexProperty = DependencyProperty.Register("OrderIndex", typeof(int), typeof(PropertyDefinition),
            new PropertyMetadata(0, PropertyDefinition.OnOrderIndexChanged));

        /// <summary>
        /// Identifies the <see cref="GroupName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register("GroupName",
            typeof(string), typeof(PropertyDefinition), new PropertyMetadata(OnGroupNamePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="EditorTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EditorTemplateProperty = DependencyProperty.Register("EditorTemplate",
            typeof(DataTemplate), typeof(PropertyDefinition), new PropertyMetadata(null, PropertyDefinition.OnEditorTemplateChanged));

        /// <summary>
        /// Identifies the <see cref="Visibility"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty VisibilityProperty =
            DependencyProperty.Register("Visibility", typeof(Visibility), typeof(PropertyDefinition),
            new PropertyMetadata(Visibility.Visible, PropertyDefinition.OnVisibilityPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="DisplayName"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayNameProperty = DependencyProperty.Register(
            "DisplayName", typeof(string), typeof(PropertyDefinition), new PropertyMetadata(OnDisplayNameChanged));

        /// <summary>
        /// Identifies the <see cref="Description"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description", typeof(string), typeof(PropertyDefinition), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsSelected"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected",
            typeof(bool), typeof(PropertyDefinition), new PropertyMetadata(false, PropertyDefinition.OnIsSelectedPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsCurrent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent",
            typeof(bool), typeof(PropertyDefinition), new PropertyMetadata(false, PropertyDefinition.OnIsCurrentPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly",
            typeof(bool), typeof(PropertyDefinition), new PropertyMetadata(OnIsReadOnlyPropertyChanged));

        /// <summary>
        /// Resolved lazily by the EditorAttribute getter; a null result is not cached, so a
        /// definition without the attribute looks it up again on each read.
        /// </summary>
        private EditorAttribute editorAttribute;
        /// <summary>
        /// Null for definitions built with the parameterless constructor; edit, cancel, commit and
        /// converter lookup then do nothing or return null.
        /// </summary>
        private ItemPropertyInfo sourceProperty;
        private PropertyDefinition parentProperty;
        private string path;
        private string autoGeneratePath;
        private BindingBase binding;
        private bool hasNestedProperties;
        /// <summary>
        /// Created on first read of NestedProperties, so even filtering or DfsSetIsReadOnlyInternal
        /// on a leaf allocates an empty collection.
        /// </summary>
        private PropertyDefinitionCollection nestedProperties;
        /// <summary>
        /// Backing delegate for PropertyChanged, updated through compare-and-swap in the event
        /// accessors.
        /// </summary>
        private PropertyChangedEventHandler PropertyChangedPrivate;
        private string searchString;
        private bool generatedPathFlag = false;

        private bool isReadOnlyInternal = false;

        /// <summary>
        /// Snapshots the current value of the edited member on EditContext into OldValue so
        /// CancelEdit can restore it. EditContext must be set first by the presenter's
        /// InitializeEditContext.
        /// </summary>
        internal void BeginEdit()
        {
            if (this.SourceProperty == null || this.EditContext == null)
            {
                return;
            }

            // GetProperty returns null when EditContext's runtime type has no public member of
            // that name, and the getter may throw; any failure is swallowed and OldValue keeps its
            // previous value.
            try
            {
                this.OldValue = this.EditContext.GetType().GetProperty(this.SourceProperty.Name).GetValue(this.EditContext, null);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Reads the value now held by the edit context. Returns null when there is no source
        /// property, no EditContext, no such member, or the getter throws, so null does not
        /// distinguish failure from a null value.
        /// </summary>
        internal object CommitEdit(RadPropertyGrid parentPropertyGrid)
        {
            // EditContext is not checked here; a null context throws inside the try and yields
            // null.
            if (this.SourceProperty == null)
            {
                return null;
            }

            try
            {
                return this.EditContext.GetType().GetProperty(this.SourceProperty.Name).GetValue(this.EditContext, null);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Writes OldValue back to the edit context. If BeginEdit never captured a value, OldValue
        /// is null or a stale value from an earlier edit; failures are swallowed.
        /// </summary>
        internal void CancelEdit()
        {
            if (this.SourceProperty == null)
            {
                return;
            }

            try
            {
                this.EditContext.GetType().GetProperty(this.SourceProperty.Name).SetValue(this.EditContext, this.OldValue, null);
            }
            catch
            {
            }
        }

        internal object OldValue { get; set; }

        internal object EditContext { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyDefinition"/> class.
        /// </summary>
        public PropertyDefinition()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyDefinition"/> class.
        /// </summary>
        /// <param name="propertyInfo">The source <see cref="PropertyInfo"/>.</param>
        public PropertyDefinition(ItemPropertyInfo propertyInfo)
        {
            // The binding path is the plain member name, relative to whatever DataContext the
            // editor receives.
            this.SourceProperty = propertyInfo;
            this.Binding = new Binding(propertyInfo.Name)
            {
                Mode = BindingMode.TwoWay,
            };

            // Run after Binding is set; it assigns DisplayName, IsReadOnly, Description, GroupName
            // and OrderIndex, each raising PropertyChanged.
            this.SetDataAttributes(propertyInfo);
        }

        /// <summary>
        /// Associated <see cref="DisplayNameAttribute"/> with this <see cref="PropertyDefinition"/>
        /// </summary>
        internal void SetDataAttributes(ItemPropertyInfo propertyInfo)
        {
            this.DisplayName = propertyInfo.DisplayName();
            this.IsReadOnly = propertyInfo.IsReadOnly();
            this.Description = propertyInfo.Description();

            if (propertyInfo.GetAttribute<CategoryAttribute>() != null)
            {
                this.GroupName = propertyInfo.GetAttribute<CategoryAttribute>().Category;
            }

            // Applied after CategoryAttribute, so a DisplayAttribute overrides the category; a
            // null group name from it leaves a group the category set.
            var displayAttribute = propertyInfo.GetAttribute<DisplayAttribute>();
            if (displayAttribute != null && displayAttribute.GetGroupName() != null)
            {
                this.GroupName = displayAttribute.GetGroupName();
            }
           
            // A property without an order keeps index 0, the same as the registered default.
            var propertyOrder = propertyInfo.Order();
            this.OrderIndex = propertyOrder ?? 0;
        }

        /// <summary>
        /// Associated <see cref="DisplayNameAttribute"/> with this <see cref="PropertyDefinition"/>
        /// </summary>
        internal void SetDataAttributes(PropertySetPropertyInfo propertySetValue)
        {
            // Null or empty attribute lists leave every current value unchanged.
            if (propertySetValue.CustomAttributes != null &&
                propertySetValue.CustomAttributes.Count() > 0)
            {
                var displayAttribute = propertySetValue.CustomAttributes.FirstOrDefault(a => a.GetType() == typeof(DisplayAttribute)) as DisplayAttribute;
                if (displayAttribute != null)
                {
                    this.UtilizeDisplayAttribute(displayAttribute);
                }

                var descriptionAttribute = propertySetValue.CustomAttributes.FirstOrDefault(a => a.GetType() == typeof(DescriptionAttribute)) as DescriptionAttribute;
                if (descriptionAttribute != null)
                {
                    this.Description = descriptionAttribute.Description;
                }

                // Runs after the DisplayAttribute step, so a category wins over the display group
                // name here, the reverse of the ItemPropertyInfo overload.
                var categoryAttribute = propertySetValue.CustomAttributes.FirstOrDefault(a => a.GetType() == typeof(CategoryAttribute)) as CategoryAttribute;
                if (categoryAttribute != null)
                {
                    this.GroupName = categoryAttribute.Category;
                }

                var readOnlyAttribute = propertySetValue.CustomAttributes.FirstOrDefault(a => a.GetType() == typeof(ReadOnlyAttribute)) as ReadOnlyAttribute;
                if (readOnlyAttribute != null)
                {
                    this.IsReadOnly = readOnlyAttribute.IsReadOnly;
                }
                    
            }
        }

        /// <summary>
        /// Applies only the parts of the attribute that are present: the short name takes
        /// precedence over Name, and a null part leaves the current value alone.
        /// </summary>
        private void UtilizeDisplayAttribute(DisplayAttribute displayAttribute)
        {
            string shortName = displayAttribute.GetShortName();
            if (shortName != null)
            {
                this.DisplayName = shortName;
            }
            else
            {
                string name = displayAttribute.GetName();
                if (name != null)
                {
                    this.DisplayName = name;
                }
            }

            string description = displayAttribute.GetDescription();
            if (description != null)
            {
                this.Description = description;
            }

            string groupName = displayAttribute.GetGroupName();
            if (groupName != null)
            {
                this.GroupName = groupName;
            }

            int? order = displayAttribute.GetOrder();
            if (order != null && order.HasValue)
            {
                this.OrderIndex = order.Value;
            }
        }

        internal EditorAttribute EditorAttribute
        {
            get
            {
                if (this.editorAttribute == null)
                {
                    this.editorAttribute = this.GetEditorAttribute();
                }

                return this.editorAttribute;
            }
        }

        private EditorAttribute GetEditorAttribute()
        {
            if (this.SourceProperty != null)
            {
                return this.SourceProperty.GetAttribute<EditorAttribute>();
            }

            return null;
        }

        /// <summary>
        /// Calculates the indent level of the property according to its parent properties count.
        /// </summary>
        internal int CalculateindentLevel()
        {
            PropertyDefinition tempProperty = this;
            // The loop body runs at least once, so the result is never below 1.
            int indentLevel = 0;
            do
            {
                tempProperty = tempProperty.ParentProperty;
                indentLevel++;
            }
            while (tempProperty != null);
            return indentLevel;
        }

        /// <summary>
        /// Handles the nested properties collection changed.
        /// </summary>
        private void OnNestedPropertiesCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first of NewItems is processed, and Remove or Reset never sets
                // HasNestedProperties back to false.
                PropertyDefinition nestedProperty = e.NewItems[0] as PropertyDefinition;
                nestedProperty.SearchString = this.NestedProperties.SearchString;
                nestedProperty.ParentProperty = this;
                this.HasNestedProperties = true;
            }
        }

        /// <summary>
        /// True when the property type may have sub-properties worth listing. Null info or unknown
        /// type counts as true; primitives, nullables, string, DateTime and Color count as false.
        /// </summary>
        internal static bool ShouldExtractNestedProperties(ItemPropertyInfo propertyInfo)
        {
            return propertyInfo == null ||
                propertyInfo.Type() == null ||
                (!propertyInfo.Type().IsPrimitive &&
                !propertyInfo.Type().IsNullableType() &&
                propertyInfo.Type() != typeof(string) &&
                propertyInfo.Type() != typeof(DateTime) &&
                propertyInfo.Type() != typeof(System.Windows.Media.Color));
        }

        #region Properties
        /// <summary>
        /// Gets or sets a value indicating whether nested properties should be expanded.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return (bool)this.GetValue(PropertyDefinition.IsExpandedProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.IsExpandedProperty, value);
            }
        }
        /// <summary>
        /// Property changed callback for the <see cref="IsExpandedProperty"/>.
        /// </summary>
        protected static void OnIsExpandedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PropertyDefinition).OnPropertyChanged("IsExpanded");
        }

        /// <summary>
        /// Gets the source <see cref="PropertyInfo"/>.
        /// </summary>
        public ItemPropertyInfo SourceProperty
        {
            get
            {
                return this.sourceProperty;
            }

            internal set
            {
                this.sourceProperty = value;
            }
        }

        /// <summary>
        /// Gets or sets the order index of the property within its parent's hierarchy.
        /// </summary>
        public int OrderIndex
        {
            get
            {
                return (int)this.GetValue(PropertyDefinition.OrderIndexProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.OrderIndexProperty, value);
            }
        }

        /// <summary>
        /// Handles the OrderIndexChanged event of the PropertyDefinition control.
        /// </summary>
        protected static void OnOrderIndexChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PropertyDefinition).OnPropertyChanged("OrderIndex");
        }

        /// <summary>
        /// Gets or sets the group name this property belongs to.
        /// This value will be resolved from the <see cref="CategoryAttribute"/> if present. 
        /// </summary>
        public string GroupName
        {
            get
            {
                return (string)this.GetValue(PropertyDefinition.GroupNameProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.GroupNameProperty, value);
            }
        }

        /// <summary>
        /// Handles the GroupNamePropertyChanged event of the PropertyDefinition control.
        /// </summary>
        protected static void OnGroupNamePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PropertyDefinition).OnPropertyChanged("GroupName");
        }

        /// <summary>
        /// Gets or sets the editor template used when editing the property.
        /// </summary>
        public DataTemplate EditorTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(PropertyDefinition.EditorTemplateProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.EditorTemplateProperty, value);
            }
        }

        /// <summary>
        /// Handles the EditorTemplateChanged event of the PropertyDefinition control.
        /// </summary>
        protected static void OnEditorTemplateChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PropertyDefinition).OnPropertyChanged("EditorTemplate");
        }

        /// <summary>
        /// Gets or sets the visibility of the row in UI.
        /// </summary>
        public Visibility Visibility
        {
            get
            {
                return (Visibility)this.GetValue(PropertyDefinition.VisibilityProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.VisibilityProperty, value);
            }
        }

        /// <summary>
        /// Handles the VisibilityPropertyChanged event of the PropertyDefinition control.
        /// </summary>
        protected static void OnVisibilityPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PropertyDefinition).OnPropertyChanged("Visibility");
        }

        /// <summary>
        /// Gets or sets a string that will be used for display representation of the control.
        /// This value will be resolved from the <see cref="DisplayNameAttribute"/> or <see cref="DisplayAttribute"/> if present. 
        /// </summary>
        public string DisplayName
        {
            get
            {
                return (string)this.GetValue(PropertyDefinition.DisplayNameProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.DisplayNameProperty, value);
            }
        }

        private static void OnDisplayNameChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            ((PropertyDefinition)sender).OnPropertyChanged("DisplayName");
        }

        /// <summary>
        /// Gets a string that will be used as a description.
        /// This value will be resolved from the <see cref="DescriptionAttribute"/> or <see cref="DisplayAttribute"/> if present. 
        /// </summary>
        public string Description
        {
            get
            {
                return (string)this.GetValue(PropertyDefinition.DescriptionProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Handles the DescriptionChanged event of the PropertyDefinition control.
        /// </summary>
        protected static void OnDescriptionChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            (sender as PropertyDefinition).OnPropertyChanged("Description");
        }

        /// <summary>
        /// Gets or sets whether a property should be marked as selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(PropertyDefinition.IsSelectedProperty);
            }

            set
            {
                this.SetValue(PropertyDefinition.IsSelectedProperty, value);
            }
        }

        private static void OnIsSelectedPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is PropertyDefinition)
            {
                (sender as PropertyDefinition).OnPropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets whether a property should be marked as current.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return (bool)this.GetValue(PropertyDefinition.IsCurrentProperty);
            }

            internal set
            {
                this.SetValue(PropertyDefinition.IsCurrentProperty, value);
            }
        }

        private static void OnIsCurrentPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            if (sender is PropertyDefinition)
            {
                (sender as PropertyDefinition).OnPropertyChanged("IsCurrent");
            }
        }


        /// <summary>
        /// Gets the <see cref="PropertyDefinition"/> instance that is the parent. If there is no such value, the property definition is at the top level.
        /// </summary>
        public PropertyDefinition ParentProperty
        {
            get
            {
                return this.parentProperty;
            }

            set
            {
                this.parentProperty = value;
            }
        }

        /// <summary>
        /// Gets or sets the Path, used in composite scenario.
        /// </summary>
        internal string Path
        {
            get
            {
                return this.path;
            }
            set
            {
                if (this.path != value)
                {
                    this.path = value;
                    // Changing the path replaces the binding with a default-mode Binding, dropping
                    // the TwoWay mode set by the constructor.
                    this.Binding = new Binding(this.path);
                }
            }
        }

        /// <summary>
        /// Gets autogenerated Path, used in composite scenario.
        /// </summary>
        public string AutoGeneratedPath
        {
            get
            {
                if (this.autoGeneratePath == null)
                {
                    this.autoGeneratePath = this.GetAutoGeneratedBindingPath();
                }

                return this.autoGeneratePath;
            }
        }

        /// <summary>
        /// Builds a dotted path from the root down, e.g. parent path "Address" and own path "City"
        /// give "Address.City". A non-Binding binding or one without a path gives an empty string,
        /// which also becomes the prefix for children.
        /// </summary>
        internal string GetAutoGeneratedBindingPath()
        {
            if (!(this.Binding is Binding) || (this.Binding as Binding).Path == null)
            {
                return string.Empty;
            }

            if (this.ParentProperty == null)
            {
                return (this.Binding as Binding).Path.Path;
            }
            else
            {
                string path = (this.Binding as Binding).Path.Path;
                return string.Format("{0}.{1}", this.ParentProperty.AutoGeneratedPath, path);
            }
        }

        internal bool IsAutogenerated { get; set; }

        /// <summary>
        /// Gets the binding path.
        /// </summary>
        public BindingBase Binding
        {
            get
            {
                return this.binding;
            }
            set
            {
                this.binding = value;
            }
        }

        internal bool HasEventHandler()
        {
            return this.PropertyChangedPrivate != null;
        }

        /// <summary>
        /// Gets a value indicating whether this instance has nested properties.
        /// </summary>
        public bool HasNestedProperties
        {
            get
            {
                return this.hasNestedProperties;
            }

            internal set
            {
                if (this.hasNestedProperties != value)
                {
                    this.hasNestedProperties = value;
                    this.OnPropertyChanged("HasNestedProperties");
                }
            }
        }

        /// <summary>
        /// Gets the nested properties logically related to this definition.
        /// </summary>
        public PropertyDefinitionCollection NestedProperties
        {
            get
            {
                if (this.nestedProperties == null)
                {
                    this.nestedProperties = new PropertyDefinitionCollection() { PropertyDefinitionOwner = this };
                    this.nestedProperties.CollectionChanged += new NotifyCollectionChangedEventHandler(this.OnNestedPropertiesCollectionChanged);
                }

                return this.nestedProperties;
            }
        }
        #endregion

        #region INotifyPropertyChanged

        /// <summary>
        /// Occurs when the a property changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            // Lock-free add: combine with the observed delegate and publish only if no other
            // thread replaced it meanwhile, otherwise retry with the fresh value.
            add
            {
                PropertyChangedEventHandler propertyChangedHandler = this.PropertyChangedPrivate;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = propertyChangedHandler;
                    PropertyChangedEventHandler newHandlerAdded = (PropertyChangedEventHandler)Delegate.Combine(newHandler, value);
                    propertyChangedHandler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedPrivate, newHandlerAdded, newHandler);
                }
                while (propertyChangedHandler != newHandler);
            }
            // Same compare-and-swap retry as add, using Delegate.Remove.
            remove
            {
                PropertyChangedEventHandler propertyChangedHandler = this.PropertyChangedPrivate;
                PropertyChangedEventHandler newHandler;
                do
                {
                    newHandler = propertyChangedHandler;
                    PropertyChangedEventHandler newHandlerRemoved = (PropertyChangedEventHandler)Delegate.Remove(newHandler, value);
                    propertyChangedHandler = System.Threading.Interlocked.CompareExchange(ref this.PropertyChangedPrivate, newHandlerRemoved, newHandler);
                }
                while (propertyChangedHandler != newHandler);
            }
        }

        /// <summary>
        /// Invoke PropertyChanged event
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            // The field is read twice, so a handler removed concurrently between the check and the
            // call can still make it null.
            if (this.PropertyChangedPrivate != null)
            {
                this.PropertyChangedPrivate(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region Filtering
        /// <summary>
        /// if there is nested properties, and any of it does pass the filter, should return true.
        /// if there not nested properties, and matches the filter, return true.
        /// We have to notify the parents that they are filtered.
        /// True means that the string was found
        /// False means that it's not found
        /// </summary>
        internal bool DfsFilter(string stringToBeSearched)
        {
            if (string.IsNullOrEmpty(stringToBeSearched))
            {
                return true;
            }

            if (this.NestedProperties.Count == 0)
            {
                //this is a leaf, return whether the name passes the filter
                return !string.IsNullOrEmpty(this.DisplayName) && this.DisplayName.IndexOf(stringToBeSearched, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            else
            {
                //one of it's children passes the filter
                if (!string.IsNullOrEmpty(this.DisplayName))
                {
                    // Select is lazy and Any stops at the first match, so later children are not
                    // evaluated once one passes.
                    return this.NestedProperties.Select(pd => pd.DfsFilter(stringToBeSearched)).Any(p => p) ||
                        this.DisplayName.IndexOf(stringToBeSearched, StringComparison.OrdinalIgnoreCase) >= 0;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Is this property definition filtered.
        /// </summary>
        public bool IsFiltered
        {
            get
            {
                return this.DfsFilter(this.SearchString);
            }
        }

        /// <summary>
        /// Filter criteria.
        /// </summary>
        internal string SearchString
        {
            get
            {
                return this.searchString;
            }

            // Pushes the filter text down to the nested collection, which hands it to definitions
            // added later.
            set
            {
                this.searchString = value;
                this.NestedProperties.SearchString = value;
            }
        }
        #endregion

        internal bool GeneratedPathFlag
        {
            get
            {
                return this.generatedPathFlag;
            }
            set
            {
                this.generatedPathFlag = value;
            }
        }

        /// <summary>
        /// Finds the converter for the source property: first a TypeConverterAttribute on the
        /// property, else one on its type (inherited included). Returns null when neither names a
        /// converter type.
        /// </summary>
        internal TypeConverter GetPropertyDescriptorConverter()
        {
            TypeConverter returnValue = null;

            TypeConverterAttribute typeConverterAttribute = null;
            if (this.SourceProperty != null)
            {
                var typeConverterAttributes = this.SourceProperty.GetAttributes<TypeConverterAttribute>();
                if (typeConverterAttributes.Count() > 0)
                {
                    typeConverterAttribute = typeConverterAttributes.First();
                }
            }

            if (typeConverterAttribute == null && this.SourceProperty != null && this.SourceProperty.Type() != null)
            {
                typeConverterAttribute = this.SourceProperty.Type().GetCustomAttribute<TypeConverterAttribute>(true);
            }

            if (typeConverterAttribute != null && !string.IsNullOrEmpty(typeConverterAttribute.ConverterTypeName) && this.SourceProperty != null)
            {
                // A converter named by the attribute is used only to decide; the descriptor's own
                // converter is returned when a PropertyDescriptor exists.
                var sourcePropertyDescriptor = this.SourceProperty.Descriptor as PropertyDescriptor;
                if (sourcePropertyDescriptor != null)
                {
                    // we could have a dynamic property, so we take the converter from the ItemPropertyInfo's Descriptor
                    returnValue = sourcePropertyDescriptor.Converter;
                }
                else
                {
                    // we don't have a PropertyDescriptor, so we try to create the converter using the ConverterTypeName
                    Type converterType = Type.GetType(typeConverterAttribute.ConverterTypeName);

                    if (converterType != null)
                    {
                        // Needs a public parameterless constructor; the result is null if the type
                        // is not a TypeConverter.
                        returnValue = Activator.CreateInstance(converterType) as TypeConverter;
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is read-only.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(PropertyDefinition.IsReadOnlyProperty);
            }
            set
            {
                this.SetValue(PropertyDefinition.IsReadOnlyProperty, value);
            }
        }

        protected static void OnIsReadOnlyPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            PropertyDefinition definition = sender as PropertyDefinition;
            definition.OnIsReadOnlyCompositePropertyChanged();
        }

        /// <summary>
        /// Read-only state imposed from outside the property's own metadata, e.g. pushed from a
        /// parent through DfsSetIsReadOnlyInternal.
        /// </summary>
        internal bool IsReadOnlyInternal
        {
            get
            {
                return this.isReadOnlyInternal;
            }

            set
            {
                if (this.isReadOnlyInternal != value)
                {
                    this.isReadOnlyInternal = value;
                    this.OnPropertyChanged("IsReadOnlyInternal");
                    this.OnIsReadOnlyCompositePropertyChanged();
                }
            }
        }

        private void OnIsReadOnlyCompositePropertyChanged()
        {
            this.OnPropertyChanged("IsReadOnlyComposite");
        }

        /// <summary>
        /// True when either the declared or the imposed read-only flag is set; both setters raise
        /// change for this name.
        /// </summary>
        public bool IsReadOnlyComposite
        {
            get
            {
                return IsReadOnly || IsReadOnlyInternal;
            }
        }

        /// <summary>
        /// Applies the flag to this definition and every descendant; ToList copies the children so
        /// the recursion does not enumerate the live collection.
        /// </summary>
        internal void DfsSetIsReadOnlyInternal(bool isReadOnly)
        {
            this.IsReadOnlyInternal = isReadOnly;
            this.NestedProperties.ToList().ForEach(pd => pd.DfsSetIsReadOnlyInternal(isReadOnly));
        }
    }
}
