/*
 * Shows one property of the grid's edited item as a content control whose DataContext is a
 * PropertyDefinition. OnApplyTemplate is the hub: it binds the field's selection, current and
 * expansion state to that definition, then builds an editor or takes one from the presenter's
 * cache, gives it a data context and attaches read-only bindings. The property's current value is
 * found by walking ParentProperty links, first through property descriptors and then by reflection
 * over binding paths. Expanding a field records its SourceProperty in the grid's ExpandedFields
 * and, when the grid auto-generates definitions, builds child definitions from the nested
 * properties of the current value.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.ComponentModel;
using Telerik.Windows.Data;
using System.ComponentModel.DataAnnotations;
using Telerik.Windows.Automation.Peers;
using System;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents a field in the RadPropertyGrid. 
    /// </summary>
    [TemplateVisualState(Name = "Selected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Unselected", GroupName = "SelectionStates")]
    [TemplateVisualState(Name = "Focused", GroupName = "FocusStates")]
    public class PropertyGridField : ContentControl, IThemable
    {
        #region Fields

        /// <summary>
        /// The field label.
        /// </summary>
        private TextBlock label;

        /// <summary>
        /// Dependency Property cache
        /// </summary>
        private DependencyProperty editorValueProperty;

        /// <summary>
        /// Defines the ParentPropertyGrid property
        /// </summary>
        private RadPropertyGrid parentPropertyGrid;
        /// <summary>
        /// Determines if the edit mode should be read-only.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(PropertyGridField), new PropertyMetadata());

        /// <summary>
        /// Determines if the field is currently selected.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register("IsSelected", typeof(bool), typeof(PropertyGridField), new PropertyMetadata(new PropertyChangedCallback(PropertyGridField.OnIsSelectedChanged)));

        /// <summary>
        /// Routed event registration for PropertyGridField's IsSelectedChanged event.
        /// </summary>
        public static readonly RoutedEvent IsSelectedChangedEvent = EventManager.RegisterRoutedEvent("IsSelectedChanged", RoutingStrategy.Bubble, typeof(EventHandler<PropertyGridFieldEventArgs>), typeof(PropertyGridField));
        
        /// <summary>
        /// Determines if the field is current.
        /// </summary>
        public static readonly DependencyProperty IsCurrentProperty = DependencyProperty.Register("IsCurrent", typeof(bool), typeof(PropertyGridField), new PropertyMetadata(OnIsCurrentChanged));

        /// <summary>
        /// Determines whether nested properties tree should be expanded or not
        /// </summary>
        public static readonly DependencyProperty IsExpandedProperty =
            DependencyProperty.Register("IsExpandedProperty", typeof(bool), typeof(PropertyGridField), new PropertyMetadata(false, new PropertyChangedCallback(PropertyGridField.OnIsExpandedChanged)));

        /// <summary>
        /// Defines property ShouldDisplayNestedItemsControlPropertyKey
        /// </summary>
        public static readonly DependencyPropertyKey ShouldDisplayNestedItemsControlPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "ShouldDisplayNestedItemsControl",
            typeof(bool),
            typeof(PropertyGridField),
            new PropertyMetadata());

        /// <summary>
        /// Defines property ShouldDisplayNestedItemsControl
        /// </summary>
        public static readonly DependencyProperty ShouldDisplayNestedItemsControlProperty = ShouldDisplayNestedItemsControlPropertyKey.DependencyProperty;

        /// <summary>
        /// Defines property ShouldDisplayNestedPropertiesPropertyKey
        /// </summary>
        public static readonly DependencyPropertyKey ShouldDisplayNestedPropertiesPropertyKey = DependencyPropertyExtensions.RegisterReadOnly(
            "ShouldDisplayNestedProperties",
            typeof(bool),
            typeof(PropertyGridField),
            new PropertyMetadata());

        /// <summary>
        /// Defines property ShouldDisplayNestedProperties
        /// </summary>
        public static readonly DependencyProperty ShouldDisplayNestedPropertiesProperty = ShouldDisplayNestedPropertiesPropertyKey.DependencyProperty;

        /// <summary>
        /// Holds the binding between the IsExpanded property of the field and the IsExpanded property of its PropertyDefinition.
        /// </summary>
        private Binding isExpandedBinding;

        /// <summary>
        /// Filled in OnCreateAutomationPeer with this field's automation id at the moment the peer
        /// is built; the internal setter is the only other writer.
        /// </summary>
        private string cachedAutomationId;

        /// <summary>
        /// Filled on the first read of NestedPropertyInfos while the grid auto-generates
        /// definitions. Once set it is not recomputed, so later changes to the property's value do
        /// not refresh this list.
        /// </summary>
        private IEnumerable<ItemPropertyInfo> nestedPropertyInfos;

        /// <summary>
        /// Points the default style key at this type, so the theme's style for PropertyGridField
        /// applies instead of ContentControl's.
        /// </summary>
        static PropertyGridField()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyGridField), new FrameworkPropertyMetadata(typeof(PropertyGridField)));
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyGridField"/> class.
        /// </summary>
        public PropertyGridField()
        {
            // OnUnloaded detaches this handler itself, so the cleanup in OnUnloaded runs only on
            // the first unload after construction.
            this.Unloaded += OnUnloaded;
            // Registered with handledEventsToo set to true, so a click that an inner editor has
            // already marked handled still makes this field's definition current.
            this.AddHandler(MouseLeftButtonDownEvent, new MouseButtonEventHandler(OnMouseLeftButtonDown), true);
        }

        /// <summary>
        /// Mouse clicks and touch taps both end in SetCurrentPropertyDefinition, so either input
        /// makes this field's definition current in the grid in the same way.
        /// </summary>
        protected internal virtual void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.SetCurrentPropertyDefinition();
        }

        protected internal virtual void OnTapDown()
        {
            this.SetCurrentPropertyDefinition();
        }

        /// <summary>
        /// Gets the field label.
        /// </summary>
        public TextBlock Label
        {
            get
            {
                if (this.label == null)
                {
                    // ChildrenOfType searches the applied visual tree, so this works only after
                    // the template is applied. First throws when no TextBlock named
                    // PART_FieldLabelN exists. A label that is found is cached for later reads.
                    this.label = this.ChildrenOfType<TextBlock>().First(f => f.Name == "PART_FieldLabelN");
                }
                return this.label;
            }
        }

        /// <summary>
        /// Marks this field as the grid's last tapped field and makes its definition the grid's
        /// CurrentPropertyDefinition. A DataContext that is not a PropertyDefinition puts null
        /// there.
        /// </summary>
        private void SetCurrentPropertyDefinition()
        {
            // The two checks together always leave PreviousTappedField equal to this field; an
            // assignment happens only when the value differs.
            if (this.ParentPropertyGrid.PreviousTappedField == null)
            {
                this.ParentPropertyGrid.PreviousTappedField = this;
            }
            if (this.ParentPropertyGrid.PreviousTappedField != this)
            {
                this.ParentPropertyGrid.PreviousTappedField = this;
            }

            var definition = this.DataContext as PropertyDefinition;
            if (this.ParentPropertyGrid != null)
            {
                this.ParentPropertyGrid.CurrentPropertyDefinition = definition;
            }
        }

        /// <summary>
        /// Resolved again on every read, with no caching. Null when DataContext is not a
        /// PropertyDefinition or when neither the descriptor chain nor the reflection path finds a
        /// value.
        /// </summary>
        internal object CurrentContextPropertyValue
        {
            get
            {
                return this.RetrieveCurrentContextPropertyValue(this.DataContext as PropertyDefinition);
            }
        }

        /// <summary>
        /// Retrieves the PropertyGridField parent of this instance.
        /// </summary>
        internal PropertyGridField ParentField
        {
            get
            {
                // Walks the visual tree on every access, unlike ParentPropertyGrid, which caches
                // its result.
                return this.ParentOfType<PropertyGridField>();
            }
        }

        /// <summary>
        /// This class only stores and returns this value; none of its shown methods assign it.
        /// </summary>
        internal DependencyProperty EditorValueProperty
        {
            get
            {
                return this.editorValueProperty;
            }

            set
            {
                this.editorValueProperty = value;
            }
        }

        /// <summary>
        /// Gets the parent RadPropertyGrid.
        /// </summary>
        public RadPropertyGrid ParentPropertyGrid
        {
            get
            {
                // The result is cached only once a grid ancestor is found. Before the field is in
                // the visual tree the lookup returns null, and the next access tries again.
                if (this.parentPropertyGrid == null)
                {
                    this.parentPropertyGrid = this.ParentOfType<RadPropertyGrid>();
                }
                return this.parentPropertyGrid;
            }
        }

        internal PropertyGridPresenter ParentPresenter
        {
            get
            {
                // Looked up on every access. OnApplyTemplate relies on it for the editor cache,
                // and AdjustLabelColumnWidth relies on it for the label width.
                return this.ParentOfType<PropertyGridPresenter>();
            }
        }

        /// <summary>
        /// After SetIsReadOnlyBindingOnEditor runs, this is bound to IsReadOnlyComposite of the
        /// definition in DataContext, so a direct set is replaced by that binding.
        /// </summary>
        internal bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(PropertyGridField.IsReadOnlyProperty);
            }
            set
            {
                this.SetValue(PropertyGridField.IsReadOnlyProperty, value);
            }
        }

        /// <summary>
        /// Recomputed on each read by counting ParentProperty links; see CalculateIndentation.
        /// </summary>
        public int IndentLevel
        {
            get
            {
                return this.CalculateIndentation();
            }
        }

        /// <summary>
        /// Set style from parent grid.
        /// </summary>
        void SetStyleFromParentGrid()
        {
            // The grid's FieldStyle is applied only when its TargetType is compatible with this
            // field. Otherwise the themed default style stays in place.
            if (this.ParentPropertyGrid != null && this.ParentPropertyGrid.FieldStyle != null && this.ParentPropertyGrid.FieldStyle.TargetType.IsCompatibleWith(typeof(PropertyGridField)))
            {
                this.Style = this.ParentPropertyGrid.FieldStyle;
            }
        }

        #endregion
             #region Overrides

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>.
        /// In simplest terms, this means the method is called just before a UI element displays in an application.
        /// For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // Content built below: a cached editor, a freshly prepared editor, or null.
            FrameworkElement newContent = null;
            PropertyDefinition contextPropertyDefinition = this.DataContext as PropertyDefinition;
            // Without a grid ancestor or a PropertyDefinition in DataContext, the method returns
            // before base.OnApplyTemplate runs. Nothing is bound and the grid's OnFieldLoaded is
            // not called.
            if (this.ParentPropertyGrid == null || contextPropertyDefinition == null)
            {
                return;
            }

            // The nested items control shows only when three things hold: the render mode is not
            // Flat, nested properties are Visible, and the field is expanded. OnIsExpandedChanged
            // recomputes the same expression.
            this.ShouldDisplayNestedItemsControl = (this.ParentPropertyGrid.RenderMode != RenderMode.Flat) && 
                        (this.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible) &&
                        this.IsExpanded;

            base.OnApplyTemplate();

            this.SetStyleFromParentGrid();

            // Both bindings use the current DataContext as their Source, so they must be created
            // while DataContext holds the definition.
            this.BindSelectionState();
            this.BindCurrentState();

            // With the Explicit trigger, the definition's IsExpanded is written only when
            // OnIsExpandedChanged calls UpdateSource at its end. By then ExpandedFields and the
            // child definitions are already updated. When the two-way binding is set, it first
            // pulls the definition's value, which may run OnIsExpandedChanged.
            this.isExpandedBinding = new Binding("IsExpanded")
            {
                Source = contextPropertyDefinition,
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit
            };

            BindingOperations.SetBinding(this, IsExpandedProperty, this.isExpandedBinding);

            // Copies the grid's IsReadOnly into the definition before any editor read-only binding
            // is created.
            this.SetIsReadOnlyInternal(contextPropertyDefinition);

            // An editor is created only when the grid has an Item and a PropertyGridPresenter
            // ancestor exists; otherwise the field shows no content.
            if (this.ParentPropertyGrid.Item != null && contextPropertyDefinition != null && this.ParentPresenter != null)
            {
                FrameworkElement editor = null;
                // Without a property set (None) a cached editor is reused for the same definition; a cached entry
                // is returned only when caching is enabled and the entry is non-null, otherwise
                // the content becomes null rather than being rebuilt.
                if (this.ParentPropertyGrid.PropertySetMode == PropertySetOperation.None && this.ParentPresenter.EditorsCache.ContainsKey(contextPropertyDefinition))
                {
                    editor = this.ParentPresenter.EditorsCache[contextPropertyDefinition];
                    if ((this.ParentPropertyGrid.EnableEditorCaching) && (editor != null))
                    {
                        newContent = editor;
                    }
                }
                else
                {
                    // A definition with no cache entry, or any property-set mode, gets a freshly
                    // built editor. The editor is cached, keyed by the definition, only in None
                    // mode with caching on. Later template applications for the same definition
                    // then take the first branch.
                    newContent = this.PrepareContent();
                    if (this.ParentPropertyGrid.PropertySetMode == PropertySetOperation.None && this.ParentPropertyGrid.EnableEditorCaching)
                    {
                        this.ParentPresenter.EditorsCache.Add(contextPropertyDefinition, newContent);
                    }
                }
                this.Content = newContent;
                if (this.Content != null)
                {
                    // The data context and read-only bindings are applied again on every template
                    // application, including for an editor taken from the cache.
                    this.SetEditorDataContext(newContent, contextPropertyDefinition);
                    this.SetIsReadOnlyBindingOnEditor(contextPropertyDefinition);
                }
                // Evaluates the nested-properties flags again now that the editor and its data
                // context are in place.
                this.SetHasNestedProperties(this.DataContext as PropertyDefinition);
            }
            else
            {
                this.Content = null;
            }
            // The grid is told the field loaded even when Content ended up null.
            this.ParentPropertyGrid.OnFieldLoaded(this);
            var element = this.GetTemplateChild("PART_NestedPropertiesButton");
            if (element != null)
            {
                // The nested-properties toggle button is marked not hit-testable for the Telerik
                // TouchManager.
                Telerik.Windows.Input.Touch.TouchManager.SetIsTouchHitTestVisible(element, false);
            }
        }

        /// <summary>
        /// Chooses the editor's DataContext in this order. In a property-set mode with a view
        /// model, the view model wins. Otherwise a definition with an EditorAttribute takes a value
        /// chosen by SetDataContextWhenEditorAttributeIsSet. Everything else takes the grid's Item.
        /// </summary>
        private void SetEditorDataContext(FrameworkElement content, PropertyDefinition contextPropertyDefinition)
        {
            if (this.ParentPropertyGrid.PropertySetMode != PropertySetOperation.None && this.ParentPropertyGrid.PropertySetViewModel != null)
            {
                content.DataContext = this.ParentPropertyGrid.PropertySetViewModel;
                return;
            }
            if (contextPropertyDefinition.EditorAttribute != null)
            {
                this.SetDataContextWhenEditorAttributeIsSet(content, contextPropertyDefinition);
            }
            else
            {
                content.DataContext = this.ParentPropertyGrid.Item;
            }
        }

        /// <summary>
        /// Without a TargetProperty, the editor receives the property's own current value. With
        /// one, it receives the object that owns the property: the parent property's value for a
        /// nested definition, or the grid's Item for a top-level one.
        /// </summary>
        private void SetDataContextWhenEditorAttributeIsSet(FrameworkElement content, PropertyDefinition contextPropertyDefinition)
        {
            if (contextPropertyDefinition.ParentProperty != null)
            {
                if (contextPropertyDefinition.EditorAttribute.TargetProperty == null)
                {
                    content.DataContext = this.CurrentContextPropertyValue;
                }
                else
                {
                    content.DataContext = RetrieveCurrentContextPropertyValue(contextPropertyDefinition.ParentProperty);
                }
            }
            else
            {
                if (contextPropertyDefinition.EditorAttribute.TargetProperty == null)
                {
                    content.DataContext = this.CurrentContextPropertyValue;
                }
                else
                {
                    content.DataContext = this.ParentPropertyGrid.Item;
                }
            }
        }

        /// <summary>
        /// Tries the descriptor chain first. Only when that gives null, the definition has a
        /// Binding, and no DynamicPropertyDescriptor sits up the chain, does it fall back to
        /// reflection. A property whose actual value is null reaches the reflection step too.
        /// </summary>
        private object RetrieveCurrentContextPropertyValue(PropertyDefinition propertyDefinition)
        {
            object value = null;
            if (propertyDefinition != null)
            {
                if (propertyDefinition.SourceProperty != null && propertyDefinition.SourceProperty.Descriptor is PropertyDescriptor)
                {
                    value = this.TryGetValueByDesriptor(propertyDefinition);
                }
                if (value == null && propertyDefinition.Binding is Binding && !HasDynamicAncestor(propertyDefinition))
                {
                    value = this.TryGetValueByReflection(propertyDefinition);
                }
            }
            return value;
        }

        /// <summary>
        /// Recurses up ParentProperty while each level has a SourceProperty, returning true at the
        /// first DynamicPropertyDescriptor. A level without a SourceProperty ends the walk with
        /// false.
        /// </summary>
        internal static bool HasDynamicAncestor(PropertyDefinition propertyDefinition)
        {
            if(propertyDefinition != null && propertyDefinition.SourceProperty != null)
            {
                if (propertyDefinition.SourceProperty.Descriptor is DynamicPropertyDescriptor)
                {
                    return true;
                }
                return HasDynamicAncestor(propertyDefinition.ParentProperty);
            }

            return false;
        }

        /// <summary>
        /// Finds the owner object recursively. A top-level definition reads from the grid's Item; a
        /// nested one reads the parent's descriptor value. If an ancestor lacks a
        /// PropertyDescriptor, the owner is null and so is the result.
        /// </summary>
        private object TryGetValueByDesriptor(PropertyDefinition propertyDefinition)
        {
            object value = null;
            // For nested definitions, the owner is the parent property's value, resolved by the
            // same method one level up.
            if (propertyDefinition.ParentProperty != null)
            {
                if (propertyDefinition.ParentProperty.SourceProperty != null && propertyDefinition.ParentProperty.SourceProperty.Descriptor is PropertyDescriptor)
                {
                    value = this.TryGetValueByDesriptor(propertyDefinition.ParentProperty);
                }
                else
                {
                    value = null;
                }
            }
            else if (this.ParentPropertyGrid != null)
            {
                value = this.ParentPropertyGrid.Item;
            }
            if (value != null)
            {
                try
                {
                    // The descriptor is used only when its ComponentType equals the owner's exact
                    // runtime type. For example, a descriptor for Person.Address with an Item
                    // whose runtime type derives from Person gives null here. A throwing getter
                    // also gives null.
                    if ((propertyDefinition.SourceProperty.Descriptor as PropertyDescriptor).ComponentType == value.GetType())
                    {
                        return (propertyDefinition.SourceProperty.Descriptor as PropertyDescriptor).GetValue(value);
                    }
                }
                catch
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Gathers the binding path strings from this definition up through its ancestors, reverses
        /// them to root-first order, and reads each one with Type.GetProperty. For example,
        /// definitions with paths City under Address become [Address, City] and resolve
        /// Item.Address.City. An ancestor without a Binding path gives null.
        /// </summary>
        private object TryGetValueByReflection(PropertyDefinition propertyDefiniton)
        {
            Binding bind = propertyDefiniton.Binding as Binding;
            if (bind.Path != null)
            {
                // Each path string is later used whole as one property name, so a segment
                // containing dots or an indexer makes GetProperty return null and the lookup ends
                // in the catch.
                List<string> paths = new List<string>();
                while (propertyDefiniton != null)
                {
                    if (propertyDefiniton.Binding is Binding && (propertyDefiniton.Binding as Binding).Path != null)
                    {
                        paths.Add((propertyDefiniton.Binding as Binding).Path.Path);
                        propertyDefiniton = propertyDefiniton.ParentProperty;
                    }
                    else
                    {
                        return null;
                    }
                }
                // Built leaf-first during the walk up, then reversed so the reads start at the
                // root object.
                paths.Reverse();

                // The root object is the first non-null of the binding's Source, RelativeSource
                // and ElementName, falling back to the grid's Item.
                object value = ((bind.Source ?? bind.RelativeSource) ?? bind.ElementName) ?? this.ParentPropertyGrid.Item;
                {
                    foreach (string path in paths)
                    {
                        try
                        {
                            // A missing property or a null intermediate value throws here and
                            // turns the whole result into null.
                            value = value.GetType().GetProperty(path).GetValue(value, null);
                        }
                        catch
                        {
                            return null;
                        }
                    }

                    return value;
                }
            }
            return null;
        }

        private void SetIsReadOnlyInternal(PropertyDefinition contextPropertyDefinition)
        {
            // The definition's internal read-only flag mirrors the grid's setting at the time of
            // template application; later changes to the grid are not copied here.
            contextPropertyDefinition.IsReadOnlyInternal = this.ParentPropertyGrid.IsReadOnly;
        }

        /// <summary>
        /// Sets the label column of both template grids to the presenter's LabelColumnWidth. Column
        /// 0 is used when the grid has two columns and column 1 when it has three. Any other column
        /// count is left unchanged.
        /// </summary>
        private void AdjustLabelColumnWidth()
        {
            Grid root = this.GetTemplateChild("PART_PropertyGridFieldGrid") as Grid;
            if (root != null)
            {
                if (root.ColumnDefinitions.Count == 2)
                {
                    root.ColumnDefinitions[0].Width = this.ParentPresenter.LabelColumnWidth;
                }
                else if (root.ColumnDefinitions.Count == 3)
                {
                    root.ColumnDefinitions[1].Width = this.ParentPresenter.LabelColumnWidth;
                }
            }

            // The grid named with the N suffix gets the same treatment as the main grid.
            Grid rootN = this.GetTemplateChild("PART_PropertyGridFieldGridN") as Grid;
            if (rootN != null)
            {
                if (rootN.ColumnDefinitions.Count == 2)
                {
                    rootN.ColumnDefinitions[0].Width = this.ParentPresenter.LabelColumnWidth;
                }
                else if (rootN.ColumnDefinitions.Count == 3)
                {
                    rootN.ColumnDefinitions[1].Width = this.ParentPresenter.LabelColumnWidth;
                }
            }
        }

        /// <summary>
        /// The field's own IsReadOnly is bound to IsReadOnlyComposite on its DataContext. How the
        /// editor's binding is made depends on the grid's ReadOnlyEditorState. Content that is not
        /// a Control, such as a plain FrameworkElement from a template, gets no read-only binding.
        /// </summary>
        private void SetIsReadOnlyBindingOnEditor(PropertyDefinition contextPropertyDefinition)
        {
            this.SetBinding(PropertyGridField.IsReadOnlyProperty, new Binding("IsReadOnlyComposite"));
            Control newControl = this.Content as Control;

            if (newControl != null)
            {
                // The Default state uses a fixed per-type mapping; every other state goes through
                // the type search in SetCustomStateReadOnlyBinding.
                if (this.ParentPropertyGrid.ReadOnlyEditorState == ReadOnlyEditorStates.Default)
                {
                    SetDefaultStateReadOnlyBinding(contextPropertyDefinition, newControl);
                }
                else
                {
                    SetCustomStateReadOnlyBinding(contextPropertyDefinition, newControl);
                }
            }
        }

        /// <summary>
        /// Binds the editor to a read-only source: the grid for collection editors, or the
        /// definition's IsReadOnlyComposite for any other editor. The target is the control's own
        /// IsReadOnlyProperty when one is found, or IsEnabled through an inverting converter.
        /// </summary>
        private void SetCustomStateReadOnlyBinding(PropertyDefinition contextPropertyDefinition, Control newControl)
        {
            Type controlType = newControl.GetType();
            DependencyProperty isReadOnlyProperty = null;

            // The search runs only in the ReadOnly state. In any other non-default state
            // isReadOnlyProperty stays null, and IsEnabled is bound instead.
            while ((this.ParentPropertyGrid.ReadOnlyEditorState == ReadOnlyEditorStates.ReadOnly) && 
                (controlType != null && controlType != typeof(FrameworkElement)))
            {
                // GetField without flags does not return static fields declared on base classes,
                // so the loop climbs BaseType by hand until FrameworkElement. For a TextBox,
                // TextBox itself has no match, and the next step finds
                // TextBoxBase.IsReadOnlyProperty.
                FieldInfo info = controlType.GetField("IsReadOnlyProperty");

                if (info != null)
                {
                    isReadOnlyProperty = info.GetValue(newControl) as DependencyProperty;
                }

                if (isReadOnlyProperty != null)
                {
                    break;
                }

                controlType = controlType.BaseType;
            }

            // Collection editors follow the grid-wide IsReadOnly; every other editor follows its
            // definition's composite flag.
            if (newControl is CollectionEditor || newControl is CollectionEditorPicker)
            {
                if (isReadOnlyProperty != null)
                {
                    newControl.SetBinding(isReadOnlyProperty, new Binding("IsReadOnly") { Source = this.ParentPropertyGrid });
                }
                else
                {
                    newControl.SetBinding(Control.IsEnabledProperty, new Binding("IsReadOnly") { Source = this.ParentPropertyGrid, Converter = new InvertedBooleanConverter() });
                }
            }
            else
            {
                // A control that exposes IsReadOnlyProperty stays enabled and is only made
                // read-only.
                if (isReadOnlyProperty != null)
                {
                    newControl.SetBinding(isReadOnlyProperty, new Binding("IsReadOnlyComposite") { Source = contextPropertyDefinition });
                }
                else
                {
                    newControl.SetBinding(Control.IsEnabledProperty, new Binding("IsReadOnlyComposite") { Source = contextPropertyDefinition, Converter = new InvertedBooleanConverter() });
                }
            }
        }

        /// <summary>
        /// In the Default state a TextBox gets TextBoxBase.IsReadOnly, and the collection editors
        /// follow the grid's IsReadOnly. Every other control is disabled whenever
        /// IsReadOnlyComposite is true.
        /// </summary>
        private void SetDefaultStateReadOnlyBinding(PropertyDefinition contextPropertyDefinition, Control newControl)
        {
            if (newControl is TextBox)
            {
                newControl.SetBinding(TextBoxBase.IsReadOnlyProperty, new Binding("IsReadOnlyComposite") { Source = contextPropertyDefinition });
            }
            else if (newControl is CollectionEditor)
            {
                (newControl as CollectionEditor).SetBinding(CollectionEditor.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = this.ParentPropertyGrid });
            }
            else if(newControl is CollectionEditorPicker)
            {
                (newControl as CollectionEditorPicker).SetBinding(CollectionEditorPicker.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = this.ParentPropertyGrid });
            }
            else
            {
                // The inverting converter turns IsReadOnlyComposite true into IsEnabled false.
                newControl.SetBinding(Control.IsEnabledProperty, new Binding("IsReadOnlyComposite") { Source = contextPropertyDefinition, Converter = new InvertedBooleanConverter() });
            }
        }

        /// <summary>
        /// Measures the indentation level used when presenting this field in the PropertyGrid tree view.
        /// </summary>
        internal int CalculateIndentation()
        {
            // Counts the ParentProperty links above the definition. For example, City under
            // Address, with Address at the top, gives 1, and a top-level definition gives 0. A
            // DataContext that is not a definition also gives 0.
            int indentationLevel = 0;
            PropertyDefinition definition = this.DataContext as PropertyDefinition;

            if (definition == null)
            {
                return indentationLevel;
            }

            // Each step up adds one level until a definition with no parent is reached.
            while (definition.ParentProperty != null)
            {
                definition = definition.ParentProperty;
                indentationLevel++;
            }

            return indentationLevel;
        }


        /// <summary>
        /// Works in a fixed order: resolve SourceProperty if needed, work out the nested flags,
        /// attach a type converter, then build the content. Null when DataContext is not a
        /// PropertyDefinition.
        /// </summary>
        internal FrameworkElement PrepareContent()
        {
            FrameworkElement content;
            PropertyDefinition definition = this.DataContext as PropertyDefinition;
            if (definition == null)
            {
                return null;
            }

            // Only a definition that has a Binding but no SourceProperty gets its SourceProperty
            // resolved from the binding path.
            if (definition.SourceProperty == null && definition.Binding is Binding)
            {
                this.EnsureSourceProperty(definition);
            }

            this.SetHasNestedProperties(definition);

            // Runs after SourceProperty resolution, because the converter is looked up only when
            // SourceProperty is set.
            SetTypeConverter(definition);

            // In Default edit mode the content is a real editor. In other modes it is a
            // PropertyGridFieldContentPresenter that wraps this field.
            if (this.ParentPropertyGrid.EditMode == PropertyGridEditMode.Default)
            {
                content = this.PrepareEditor(definition);
            }
            else
            {
                content = new PropertyGridFieldContentPresenter(this);
            }

            // The data context is assigned only when the new content does not already have one.
            if (this.ParentPropertyGrid != null && content != null && content.DataContext == null)
            {
                this.SetEditorDataContext(content, definition);
            }

            this.SetHasNestedProperties(this.DataContext as PropertyDefinition);

            return content;
        }

        /// <summary>
        /// Runs only when the definition has a SourceProperty and its Binding has no converter. The
        /// descriptor's TypeConverter is then wrapped and stored on that Binding object, so every
        /// later use of the Binding carries the converter.
        /// </summary>
        private static void SetTypeConverter(PropertyDefinition propertyDefinition)
        {
            if (propertyDefinition.SourceProperty != null)
            {
                Binding binding = propertyDefinition.Binding as Binding;
                if (binding != null && binding.Converter == null)
                {
                    var converter = propertyDefinition.GetPropertyDescriptorConverter();
                    if (converter != null)
                    {
                        binding.Converter = new TypeConverterWrapper(converter);
                    }
                }
            }
        }

        private void SetHasNestedProperties(PropertyDefinition propertyDefinition)
        {
            if (this.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible)
            {
                if (propertyDefinition.IsAutogenerated)
                {
                    // True when at least one nested property is browsable. A property without a
                    // BrowsableAttribute counts as browsable.
                    bool result = this.NestedPropertyInfos != null && this.NestedPropertyInfos.Where(pi => pi.GetAttribute<BrowsableAttribute>() != null ? pi.GetAttribute<BrowsableAttribute>().Browsable : true).Count() > 0;
                    // Children that already exist mark the definition as having nested properties
                    // even when no browsable infos are found.
                    if ((result && PropertyDefinition.ShouldExtractNestedProperties(propertyDefinition.SourceProperty)) || propertyDefinition.NestedProperties.Count > 0)
                    {
                        propertyDefinition.HasNestedProperties = true;
                        this.ShouldDisplayNestedProperties = this.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible;
                    }
                    else
                    {
                        propertyDefinition.HasNestedProperties = false;
                        this.ShouldDisplayNestedProperties = false;
                    }
                }
                else
                {
                    propertyDefinition.HasNestedProperties = propertyDefinition.NestedProperties.Count() > 0;
                    this.ShouldDisplayNestedProperties = this.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible && propertyDefinition.HasNestedProperties;
                }
            }
        }

        /// <summary>
        /// Picks an editor in this order: the definition's own EditorTemplate, then the grid's
        /// template selector, then the editor factory through CreateEditor. A template whose root
        /// is not a FrameworkElement gives null.
        /// </summary>
        internal FrameworkElement PrepareEditor(PropertyDefinition propertyDefinition)
        {
            FrameworkElement newEditor;
            // The definition's own template wins even when the grid has a selector.
            if (propertyDefinition.EditorTemplate != null)
            {
                newEditor = propertyDefinition.EditorTemplate.LoadContent() as FrameworkElement;
            }
            else if (this.ParentPropertyGrid.EditorTemplateSelector != null)
            {
                DataTemplate template = this.ParentPropertyGrid.EditorTemplateSelector.SelectTemplate(propertyDefinition, this);
                if (template != null)
                {
                    newEditor = template.LoadContent() as FrameworkElement;
                }
                else
                {
                    newEditor = this.CreateEditor(propertyDefinition);
                }
            }
            else
            {
                newEditor = this.CreateEditor(propertyDefinition);
            }

            if (newEditor != null)
            {
                // For example, a DisplayName of Name gives the automation id Name_FieldEditor.
                AutomationProperties.SetAutomationId(newEditor, string.Format("{0}_FieldEditor", propertyDefinition.DisplayName));
                StyleManager.SetThemeFromParent(newEditor, this);
            }

            return newEditor;
        }

        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set { this.cachedAutomationId = value; }
        }

        /// <summary>
        /// Stores this field's automation id before the peer is created.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new PropertyGridFieldAutomationPeer(this);
        }

        /// <summary>
        /// Null when the grid does not auto-generate definitions and nothing was computed earlier.
        /// Otherwise GetNestedPropertyInfos returns a sequence that is never null, possibly empty.
        /// </summary>
        internal IEnumerable<ItemPropertyInfo> NestedPropertyInfos
        {
            get
            {
                // Computed once and then reused; see the field comment.
                if (this.nestedPropertyInfos == null && this.ParentPropertyGrid.AutoGeneratePropertyDefinitions)
                {
                    this.nestedPropertyInfos = PropertyGridField.GetNestedPropertyInfos(this);
                }

                return this.nestedPropertyInfos;
            }
        }

        /// <summary>
        /// Keeps the existing SourceProperty when nothing is found. DetermineSourceProperty may
        /// assign SourceProperty itself in property-set mode, and a non-null result here overwrites
        /// that.
        /// </summary>
        private void EnsureSourceProperty(PropertyDefinition propertyDefinition)
        {
            ItemPropertyInfo sourcePropertyInfo = this.DetermineSourceProperty(propertyDefinition);
            if (sourcePropertyInfo != null)
            {
                propertyDefinition.SourceProperty = sourcePropertyInfo;
            }
        }

        /// <summary>
        /// In property-set mode, the first entry in the grid's ItemProperties whose name appears
        /// anywhere inside the binding path becomes SourceProperty. It then resolves a PropertyInfo
        /// by walking the path from Item, or from the binding's Source, and wraps the last
        /// PropertyInfo found.
        /// </summary>
        private ItemPropertyInfo DetermineSourceProperty(PropertyDefinition propertyDefinition)
        {
            if (this.ParentPropertyGrid != null && this.ParentPropertyGrid.PropertySetViewModel != null && this.ParentPropertyGrid.PropertySetMode != PropertySetOperation.None)
            {
                {
                    Binding bnd = propertyDefinition.Binding as Binding;
                    // The match is a substring test. A path of FirstName matches an entry named
                    // Name if that entry comes earlier in ItemProperties.
                    if (bnd != null && bnd.Path != null)
                    propertyDefinition.SourceProperty = this.ParentPropertyGrid.ItemProperties.FirstOrDefault(pi => bnd.Path.Path.IndexOf(pi.Name) != -1);
                }
            }
            // PrepareContent calls this only when the definition's Binding is a Binding, so bind
            // is not null below.
            PropertyInfo sourceDescriptor = null;
            Binding bind = propertyDefinition.Binding as Binding;
            if ((bind).Path != null)
            {
                string path = null;
                if (this.ParentPropertyGrid.AutoGenerateBindingPaths)
                {
                    path = propertyDefinition.AutoGeneratedPath;
                }
                else
                {
                    path = bind.Path.Path;
                }
                // Without an explicit Source, the path is resolved against the grid's Item.
                if (bind != null && (bind).Source == null)
                {
                    sourceDescriptor = this.FindDescriptor(this.ParentPropertyGrid.Item, path);
                }
                else
                {
                    sourceDescriptor = this.FindDescriptor(bind.Source, path);
                }

                // The ItemPropertyInfo takes its name and type from the last segment's
                // PropertyInfo.
                if (sourceDescriptor != null)
                {
                    return new ItemPropertyInfo(sourceDescriptor.Name, sourceDescriptor.PropertyType, sourceDescriptor);
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Resolves a property path one dot segment at a time. It finds the public property on the
        /// source's runtime type and recurses on that property's current value with the rest of the
        /// path. For example, Address.City on a person object reads Address, then returns the City
        /// PropertyInfo of the Address value.
        /// </summary>
        internal PropertyInfo FindDescriptor(object source, string path)
        {
            // A null source stops the walk with null, including a null intermediate value during
            // recursion.
            if (source == null)
            {
                return null;
            }

            // get first part of the binding path
            string firstPathField = path.Split('.').FirstOrDefault();

            // if the collection is in  array index is represented between brackets
            if (firstPathField.Contains("["))
            {
                // An indexed segment such as Items[0].Name returns the PropertyInfo of Items and
                // ignores the index and the rest of the path.
                string modifiedPath = firstPathField.Split('[').FirstOrDefault();
                PropertyInfo newSource = source.GetType().GetProperty(modifiedPath);
                return newSource;
            }

            // get the property descriptor from the source by the current path
            PropertyInfo propertyInfo = null;

            propertyInfo = source.GetType().GetProperty(firstPathField);

            // if path contains only one field break the recursion and return the propertyDescriptor
            if (firstPathField != null && propertyInfo != null)
            {
                // A segment equal to the whole remaining path is the last one. Otherwise the
                // segment and its dot are removed, and the walk continues on the property's
                // current value.
                if (firstPathField == path)
                {
                    return propertyInfo;
                }

                // call get descriptor with the remaining path and new source
                return this.FindDescriptor(propertyInfo.GetValue(source, null), path.Remove(0, firstPathField.Count() + 1));
            }

            return null;
        }

        /// <summary>
        /// The factory receives the definition, the grid, this field's theme and an optional field
        /// type. Null for a null definition.
        /// </summary>
        internal FrameworkElement CreateEditor(PropertyDefinition propertyDefinition)
        {
            if (propertyDefinition == null)
            {
                return null;
            }
            Type fieldType = null;
            // Applies only in property-set mode with an enumerable Item. There the editor type
            // comes from the view model's PropertyInfos entry whose PropertyName equals the
            // SourceProperty name. Otherwise fieldType stays null.
            if (this.ParentPropertyGrid != null && this.ParentPropertyGrid.Item is IEnumerable && this.ParentPropertyGrid.PropertySetMode != PropertySetOperation.None && propertyDefinition.SourceProperty != null)
            {
                // The private field is read here. ParentPropertyGrid in the condition above has
                // just filled it.
                PropertySetPropertyInfo item = this.parentPropertyGrid.PropertySetViewModel.PropertyInfos.Where(pi => pi.PropertyName == propertyDefinition.SourceProperty.Name).FirstOrDefault();
                if (item != null)
                {
                    fieldType = item.PropertyType;
                }
            }

            FrameworkElement element = PropertyGridEditorFactory.CreateEditor(propertyDefinition, this.ParentPropertyGrid, StyleManager.GetTheme(this), fieldType);

            // Every factory-built editor is marked not hit-testable for the Telerik TouchManager.
            Telerik.Windows.Input.Touch.TouchManager.SetIsTouchHitTestVisible(element, false);

            return element;
        }

        /// <summary>
        /// Two-way binding to the definition's IsSelected, so selecting either one updates the
        /// other and runs OnIsSelectedChanged.
        /// </summary>
        private void BindSelectionState()
        {
            Binding selectionBinding = new Binding("IsSelected") { ConverterParameter = this.DataContext, Source = this.DataContext, Mode = BindingMode.TwoWay };
            this.SetBinding(PropertyGridField.IsSelectedProperty, selectionBinding);
        }

        private void BindCurrentState()
        {
            // Two-way binding to the definition's IsCurrent; the field's private setter is not its
            // only source of changes.
            Binding currentBinding = new Binding("IsCurrent") { ConverterParameter = this.DataContext, Source = this.DataContext, Mode = BindingMode.TwoWay };
            this.SetBinding(PropertyGridField.IsCurrentProperty, currentBinding);
        }

        /// <summary>
        /// Raises the Initialized event and applies the default style key.
        /// </summary>
        /// <param name="e">The event arguments.</param>
        protected override void OnInitialized(EventArgs e)
        {
            // Sets the StyleManager default style key once initialization is done; ResetTheme
            // applies the same key again.
            base.OnInitialized(e);
            StyleManager.SetDefaultStyleKey(this, typeof(PropertyGridField));
        }

        /// <summary>
        /// Resets the theme.
        /// </summary>
        public void ResetTheme()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(PropertyGridField));
        }

        /// <summary>
        /// Called when the field is unloaded.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // The FlagEnumEditor's SizeChanged subscription is removed, so its Child_SizeChanged
            // no longer runs after this field unloads.
            this.Unloaded -= OnUnloaded;
            object content = this.Content;
            if (content != null)
            {
                FlagEnumEditor flagEditor = content as FlagEnumEditor;
                if (flagEditor != null)
                {
                    flagEditor.SizeChanged -= flagEditor.Child_SizeChanged;
                }
            }
        }

        #endregion
        #region IsSelected

        /// <summary>
        /// Occurs when the IsSelected property changes its value.
        /// </summary>
        public event EventHandler<PropertyGridFieldEventArgs> IsSelectedChanged
        {
            add
            {
                // The CLR event wraps a bubbling routed event, so handlers on ancestor elements
                // receive it too.
                this.AddHandler(PropertyGridField.IsSelectedChangedEvent, value);
            }
            remove
            {
                this.RemoveHandler(PropertyGridField.IsSelectedChangedEvent, value);
            }
        }

        /// <summary>
        /// Gets or sets a value determining if the field is selected. It is two-way bound to the IsSelected property of its PropertyDefinition.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return (bool)this.GetValue(PropertyGridField.IsSelectedProperty);
            }
            set
            {
                this.SetValue(PropertyGridField.IsSelectedProperty, value);
            }
        }

        /// <summary>
        /// Called when the IsSelected property is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        protected static void OnIsSelectedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            // Visual states change without transitions. Selection raises the routed event and
            // makes this field the grid's SelectedField. Deselection raises the event but leaves
            // SelectedField as it is.
            PropertyGridField field = sender as PropertyGridField;

            if ((bool)args.NewValue)
            {
                VisualStateManager.GoToState(field, "Selected", false);
                field.OnIsSelectedChanged(true);
                // The parent grid must be reachable here; the callback uses it without a null
                // check.
                field.ParentPropertyGrid.SelectedField = field;
            }
            else
            {
                VisualStateManager.GoToState(field, "Unselected", false);
                field.OnIsSelectedChanged(false);
            }
        }

        /// <summary>
        /// Fires the IsSelectedChanged event.
        /// </summary>
        /// <param name="isSelected">The selected/unselected state of the field.</param>
        protected virtual void OnIsSelectedChanged(bool isSelected)
        {
            if (this.DataContext is PropertyDefinition)
            {
                // The args carry the same one-element added list for both selection and
                // deselection. Handlers can read Field.IsSelected to tell the two apart.
                PropertyGridField[] addedElementsInternal = new PropertyGridField[1] { this };
                PropertyGridField[] removedElementsInternal = new PropertyGridField[0];

                this.RaiseEvent(new PropertyGridFieldEventArgs(addedElementsInternal, removedElementsInternal) { Field = this, PropertyDefinition = this.DataContext as PropertyDefinition, RoutedEvent = IsSelectedChangedEvent, Source = this });
            }
        }

        #endregion

        #region IsCurrent

        /// <summary>
        /// Gets or sets a value determining if the PropertyDefinition associated with this field is current. It is two-way bound to the IsCurrent property of its PropertyDefinition.
        /// </summary>
        public bool IsCurrent
        {
            get
            {
                return (bool)this.GetValue(PropertyGridField.IsCurrentProperty);
            }
            private set
            {
                this.SetValue(PropertyGridField.IsCurrentProperty, value);
            }
        }

        /// <summary>
        /// Called when the IsCurrent property is changed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="args">The event arguments.</param>
        protected static void OnIsCurrentChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            PropertyGridField field = sender as PropertyGridField;
            // IsCurrent drives the Focused state in FocusStates, and clearing it requests the
            // Unfocused state.
            if ((bool)args.NewValue)
            {
                VisualStateManager.GoToState(field, "Focused", false);
            }
            else
            {
                VisualStateManager.GoToState(field, "Unfocused", false);
            }
        }

        #endregion

        /// <summary>
        /// Determines whether nested properties tree should be expanded or not
        /// </summary>
        public bool IsExpanded
        {
            get { return (bool)this.GetValue(PropertyGridField.IsExpandedProperty); }
            set { this.SetValue(PropertyGridField.IsExpandedProperty, value); }
        }

        /// <summary>
        /// Runs for every expansion change, including the first value the two-way binding pulls. In
        /// order, it recomputes the nested control flag, updates ExpandedFields, refreshes the
        /// toggle button, generates child definitions if needed, and finally writes IsExpanded back
        /// to the definition.
        /// </summary>
        protected static void OnIsExpandedChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var field = sender as PropertyGridField;

            // Without a grid or a definition the change is ignored and not written back.
            if (field.ParentPropertyGrid == null || !(field.DataContext is PropertyDefinition))
            {
                return;
            }

            field.ShouldDisplayNestedItemsControl = (field.ParentPropertyGrid.RenderMode != RenderMode.Flat) &&
                        (field.ParentPropertyGrid.NestedPropertiesVisibility == Visibility.Visible) &&
                        field.IsExpanded;

            // ExpandedFields is keyed by SourceProperty, and the Contains check keeps a property
            // from being added twice.
            bool adding = !field.ParentPropertyGrid.ExpandedFields.Contains((field.DataContext as PropertyDefinition).SourceProperty);

            if (field.IsExpanded)
            {
                if (adding)
                {
                    field.ParentPropertyGrid.ExpandedFields.Add((field.DataContext as PropertyDefinition).SourceProperty);
                }
            }
            else
            {
                // Collapsing removes the entry, and removing one that is absent changes nothing.
                field.ParentPropertyGrid.ExpandedFields.Remove((field.DataContext as PropertyDefinition).SourceProperty);
            }

            // Pulls IsChecked from its binding so the toggle button matches the new state when
            // expansion changed without a click.
            var button = field.ChildrenOfType<RadToggleButton>().FirstOrDefault(b => b.Name == "PART_NestedPropertiesButton");
            if (button != null)
            {
                var be = BindingOperations.GetBindingExpression(button, ToggleButton.IsCheckedProperty);
                if (be != null)
                {
                    be.UpdateTarget();
                }
            }

            if ((field.DataContext as PropertyDefinition).NestedProperties.Where(p => p.IsAutogenerated).Count() == 0 && field.ParentPropertyGrid != null && field.ParentPropertyGrid.AutoGeneratePropertyDefinitions)
            {
                field.LoadChildPropertyDefinitions();
            }

            // Pushes the new IsExpanded to the definition through the Explicit binding set in
            // OnApplyTemplate.
            field.GetBindingExpression(PropertyGridField.IsExpandedProperty).UpdateSource();
        }

        public bool ShouldDisplayNestedItemsControl
        {
            get { return (bool)this.GetValue(PropertyGridField.ShouldDisplayNestedItemsControlProperty); }
            private set { this.SetValue(PropertyGridField.ShouldDisplayNestedItemsControlPropertyKey, value); }
        }

        public bool ShouldDisplayNestedProperties
        {
            get { return (bool)this.GetValue(PropertyGridField.ShouldDisplayNestedPropertiesProperty); }
            private set { this.SetValue(PropertyGridField.ShouldDisplayNestedPropertiesPropertyKey, value); }
        }

        internal void LoadChildPropertyDefinitions()
        {
            PropertyDefinition contextPropertyDefinition = this.DataContext as PropertyDefinition;
            contextPropertyDefinition.NestedProperties.SuspendNotifications();

            foreach (ItemPropertyInfo info in this.NestedPropertyInfos)
            {
                if (PropertyGridField.IsPropertyBrowsable(info))
                {
                    if (PropertyGridField.ShouldGenerateProperty(info))
                    {
                        // The child's ParentProperty lets CalculateIndentation and the value
                        // lookups walk back up to this definition.
                        PropertyDefinition child = new PropertyDefinition(info);
                        child.ParentProperty = contextPropertyDefinition;
                        child.IsAutogenerated = true;

                        AutoGeneratingPropertyDefinitionEventArgs args = new AutoGeneratingPropertyDefinitionEventArgs();
                        args.PropertyDefinition = child;
                        // The grid's handler may change the child or cancel it; a cancelled child
                        // is not added.
                        this.ParentPropertyGrid.OnAutoGeneratingPropertyDefinition(args);
                        if (!args.Cancel)
                        {
                            contextPropertyDefinition.NestedProperties.Add(child);
                        }
                    }
                }
            }

            contextPropertyDefinition.NestedProperties.ResumeNotifications();
        }

        /// <summary>
        /// A BrowsableAttribute on the ItemPropertyInfo decides first. Next comes the attribute on
        /// the PropertyInfo, inherited ones included, then a Browsable(false) entry in a
        /// MemberDescriptor's attributes. With none of these, the property counts as browsable.
        /// </summary>
        internal static bool IsPropertyBrowsable(ItemPropertyInfo itemPropertyInfo)
        {
            PropertyInfo propertyInfo = null;
            if (itemPropertyInfo != null)
            {
                BrowsableAttribute attribute = itemPropertyInfo.GetAttribute<BrowsableAttribute>();
                if (attribute != null)
                    return attribute.Browsable;
            }
            // For example, a property marked [Browsable(false)] through reflection gives false
            // here, and one with no attribute gives true.
            if (itemPropertyInfo.Descriptor is PropertyInfo)
            {
                propertyInfo = itemPropertyInfo.Descriptor as PropertyInfo;
                return propertyInfo != null ? (propertyInfo.GetCustomAttribute<BrowsableAttribute>(true) == null || (propertyInfo.GetCustomAttribute<BrowsableAttribute>(true) != null && propertyInfo.GetCustomAttribute<BrowsableAttribute>(true).Browsable)) : true;
            }
            else if(itemPropertyInfo.Descriptor is MemberDescriptor &&
                (itemPropertyInfo.Descriptor as MemberDescriptor).Attributes != null)
            {
                // Contains compares attributes by value, so any Browsable(false) entry matches the
                // new instance.
                if ((itemPropertyInfo.Descriptor as MemberDescriptor).Attributes.Contains(new BrowsableAttribute(false)))
                {
                    return false;
                }
                
                return true;
            }
            else
            {
                return true;
            }
        }

        internal static bool ShouldGenerateProperty(ItemPropertyInfo propertyInfo)
        {
            // Only a DisplayAttribute with AutoGenerateField set can exclude a property. For
            // example, [Display(AutoGenerateField = false)] returns false, while [Display(Name =
            // "X")] returns true.
            DisplayAttribute attribute = propertyInfo.GetAttribute<DisplayAttribute>();
            if (attribute != null)
            {
                if (!attribute.GetAutoGenerateField().HasValue)
                {
                    return true;
                }

                return attribute.AutoGenerateField;
            }

            return true;
        }
        
        private static bool ShouldExtractNestedPropertyInfos(Type type)
        {
            // Values of these types are not split into nested properties: primitives, nullable
            // types, string, DateTime and Color. For example, an int is not split, while an
            // instance of a user class is.
            return !type.IsPrimitive &&
                   !type.IsNullableType() &&
                   type != typeof(string) &&
                   type != typeof(DateTime) &&
                   type != typeof(System.Windows.Media.Color);
        }

        internal static IEnumerable<ItemPropertyInfo> GetNestedPropertyInfos(PropertyGridField field)
        {
            // The owner is the field's current property value, resolved through the descriptor or
            // reflection paths.
            object source = field.CurrentContextPropertyValue;
            if (source != null && PropertyGridField.ShouldExtractNestedPropertyInfos(source.GetType()))
            {
                IEnumerable<ItemPropertyInfo> propertyInfos = RadPropertyGrid.RetrieveItemPropertiesFromPropertyDescriptors(source, null);

                // Sorted by Order() first and by Name second. For example, properties B and A with
                // the same order come out as A, B.
                return propertyInfos.OrderBy(p => p.Order()).ThenBy(p => p.Name);
            }

            // An empty list, not null, when the value is null or of an excluded type, so callers
            // can iterate it directly.
            return new List<ItemPropertyInfo>();
        }
    }
}
