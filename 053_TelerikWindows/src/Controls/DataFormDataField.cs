/*
 * Presents one RadDataForm field as a content control that holds a label and an editor placed by
 * template parts. When the template is applied, an Item, Mode or LabelPosition that is still unset
 * is bound to the DataContext or the parent form. The label is then placed and styled and, if no
 * content was given, GetControl builds a TextBox bound through DataMemberBinding and themed from
 * the application, the form or the field. Mode changes drive IsReadOnly unless IsReadOnly was set
 * from outside. When the form does not auto-commit, typed text is converted to the property's type
 * and reported to the form as an edited value.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls.Data.DataForm;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a custom DataField for the <see cref="RadDataForm"/>.
    /// </summary>
    public class DataFormDataField : ContentControl, IThemable
    {
        #region DependencyProperties

        /// <summary>
        /// Identifies the <see cref="Item"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemProperty = DependencyProperty.Register(
            "Item",
            typeof(object),
            typeof(DataFormDataField),
            new PropertyMetadata(null, OnItemPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Mode"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ModeProperty = DependencyProperty.Register(
            "Mode",
            typeof(RadDataFormMode),
            typeof(DataFormDataField),
            new PropertyMetadata(OnModePropertyChanged));

        /// <summary>
        /// Identifies the <see cref="Description"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DescriptionProperty = DependencyProperty.Register(
            "Description",
            typeof(string),
            typeof(DataFormDataField),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="Label"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
            "Label",
            typeof(object),
            typeof(DataFormDataField),
            new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="IsReadOnly"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly",
            typeof(bool),
            typeof(DataFormDataField),
            new PropertyMetadata(null));
       
        /// <summary>
        /// Identifies the <see cref="LabelPosition"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelPositionProperty = DependencyProperty.Register(
            "LabelPosition",
            typeof(LabelPosition),
            typeof(DataFormDataField),
            new PropertyMetadata(LabelPosition.Beside, OnLabelPositionPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="LabelTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty LabelTemplateProperty = DependencyProperty.Register(
            "LabelTemplate",
            typeof(DataTemplate),
            typeof(DataFormDataField),
            new PropertyMetadata());

        #endregion

        /// <summary>
        /// Filled when the automation peer is created, holding the field's AutomationId at that
        /// moment.
        /// </summary>
        private string cachedAutomationId;
        private RadDataForm parentForm;
        /// <summary>
        /// Becomes true when IsReadOnly is found true without SetIsReadOnly having set it. From
        /// then on, Mode changes no longer touch IsReadOnly.
        /// </summary>
        private bool isReadOnlyExplicitlySet;
        /// <summary>
        /// Marks that SetIsReadOnly itself set IsReadOnly to true, so AutoBindMode does not take
        /// that value for an outside setting.
        /// </summary>
        private bool isReadOnlyInternallySet;
        /// <summary>
        /// Set when GetControl attached the TextChanged handler, so Loaded knows to attach it again
        /// after an unload removed it.
        /// </summary>
        private bool isTextChangedTracked;

        /// <summary>
        /// Supplied by the generator or by markup and used by GetControl; its path also names the
        /// item property whose edits are reported to the form.
        /// </summary>
        private Binding dataMemberBinding;
        private Control control;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormDataField"/> class.
        /// </summary>
        public DataFormDataField()
        {
            this.Loaded += this.DataFormDataField_Loaded;
            this.Unloaded += this.OnUnloaded;
        }        

        #region Item

        /// <summary>
        /// Gets or sets a dependecy property that represents the current item.
        /// </summary>
        public object Item
        {
            get
            {
                return this.GetValue(DataFormDataField.ItemProperty);
            }

            set
            {
                this.SetValue(DataFormDataField.ItemProperty, value);
            }
        }

        /// <summary>
        /// Passes the new item to the editor's DataContext so the editor's binding follows the
        /// current item. Content that is not a FrameworkElement, or no content at all, is left
        /// alone.
        /// </summary>
        private static void OnItemPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            FrameworkElement content = ((DataFormDataField)sender).Content as FrameworkElement;

            if (content != null)
            {
                content.DataContext = args.NewValue;
            }
        }

        #endregion

        internal string CachedAutomationId
        {
            get { return this.cachedAutomationId; }
            set { this.cachedAutomationId = value; }
        }

        internal object PropertyDescriptor { get; set; }

        /// <summary>
        /// Creates AutomationPeer (<see cref="UIElement.OnCreateAutomationPeer"/>)
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            this.CachedAutomationId = AutomationProperties.GetAutomationId(this);
            return new DataFormDataFieldAutomationPeer(this);
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // The Item and Mode bindings are set up before PrepareControl so the editor gets the
            // current item as its DataContext and the right read-only state. The label is placed
            // before its style is applied.
            base.OnApplyTemplate();
            this.AutoBindCurrrentItem();
            this.AutoBindMode();
            this.AutoBindLabelPosition();
            this.PlaceLabel();
            this.SetLabelStyle();
            this.PrepareControl();
        }

        /// <summary>
        /// The form's LabelStyle is applied only when its TargetType fits the actual label element,
        /// since WPF rejects a style whose TargetType does not match the element.
        /// </summary>
        private void SetLabelStyle()
        {
            FrameworkElement label = this.GetTemplateChild("PART_Label") as FrameworkElement;

            if (label != null && this.ParentForm != null && this.ParentForm.LabelStyle != null && this.ParentForm.LabelStyle.TargetType != null && this.ParentForm.LabelStyle.TargetType.IsCompatibleWith(label.GetType()))
            {
                label.Style = this.ParentForm.LabelStyle;
            }
        }

        /// <summary>
        /// Runs on every Loaded, so the form's DataFieldStyle replaces any Style set on the field
        /// itself.
        /// </summary>
        private void SetStyleFromParentForm()
        {
            if (this.ParentForm != null && this.ParentForm.DataFieldStyle != null)
            {
                this.Style = this.ParentForm.DataFieldStyle;
            }
        }

        /// <summary>
        /// Above puts the label in row 1, column 0 and stretches the first column. Any other position
        /// puts it in row 0, column 1 and sizes that column to its content.
        /// </summary>
        private void PlaceLabel()
        {
            DependencyObject label = this.GetTemplateChild("PART_Label");
            Grid grid = this.GetTemplateChild("PART_DataFormDataFieldGrid") as Grid;

            if (label != null)
            {
                if (this.LabelPosition == LabelPosition.Above)
                {
                    label.SetValue(Grid.RowProperty, 1);
                    label.SetValue(Grid.ColumnProperty, 0);
                }
                else
                {
                    label.SetValue(Grid.RowProperty, 0);
                    label.SetValue(Grid.ColumnProperty, 1);
                }
            }

            if (grid != null && grid.ColumnDefinitions.Count > 0)
            {
                if (this.LabelPosition == LabelPosition.Above)
                {
                    grid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Star);
                }
                else
                {
                    grid.ColumnDefinitions[0].Width = new GridLength(1, GridUnitType.Auto);
                }
            }
        }

        /// <summary>
        /// The field binds to the form's LabelPosition only while its own value is still the
        /// default Beside. An explicit Above is kept, but an explicit Beside cannot be told apart
        /// from the default and is replaced by the binding.
        /// </summary>
        private void AutoBindLabelPosition()
        {
            if (!this.PropertyIsAlreadySet(LabelPositionProperty))
            {
                this.SetBinding(LabelPositionProperty, new Binding("LabelPosition") { Source = this.ParentForm });
            }
        }

        /// <summary>
        /// A property counts as set when GetValue returns anything other than the default object
        /// stored in its metadata.
        /// </summary>
        private bool PropertyIsAlreadySet(DependencyProperty dependencyProperty)
        {
            if (this.GetValue(dependencyProperty) == dependencyProperty.DefaultMetadata.DefaultValue)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An empty-path binding makes Item follow the field's DataContext. It is added only when
        /// Item is null and no local binding is already in place, so an item given in markup is
        /// kept.
        /// </summary>
        private void AutoBindCurrrentItem()
        {
            object currentValue = this.ReadLocalValue(ItemProperty);

            if (this.Item == null && !(currentValue is BindingExpression))
            {
                this.SetBinding(ItemProperty, new Binding());
            }
        }

        /// <summary>
        /// The first read searches the ancestors for a RadDataForm and caches it. While none is
        /// found, each read searches again and returns null, and the setter can override the cached
        /// form.
        /// </summary>
        internal RadDataForm ParentForm
        {
            get
            {
                if (this.parentForm == null)
                {
                    this.parentForm = this.ParentOfType<RadDataForm>();
                }

                return this.parentForm;
            }

            set
            {
                this.parentForm = value;
            }
        }

        /// <summary>
        /// Records an IsReadOnly of true that SetIsReadOnly did not produce as an outside setting,
        /// before the Mode binding can fire and recompute it. Mode is then bound to the form's Mode
        /// unless it was set on the field.
        /// </summary>
        private void AutoBindMode()
        {
            if (this.IsReadOnly && !this.isReadOnlyInternallySet)
            {
                this.isReadOnlyExplicitlySet = true;
            }

            if (!this.PropertyIsAlreadySet(DataFormDataField.ModeProperty))
            {
                this.SetBinding(ModeProperty, new Binding("Mode") { Source = this.ParentForm });
            }
        }

        /// <summary>
        /// Gets or sets a dependency property that represents the Mode property.
        /// </summary>
        public RadDataFormMode Mode
        {
            get
            {
                return (RadDataFormMode)this.GetValue(DataFormDataField.ModeProperty);
            }

            set
            {
                this.SetValue(DataFormDataField.ModeProperty, value);
            }
        }

        /// <summary>
        /// Each Mode change recomputes IsReadOnly through SetIsReadOnly.
        /// </summary>
        private static void OnModePropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataFormDataField field = sender as DataFormDataField;

            if (field != null)
            {
                field.SetIsReadOnly();
            }
        }

        /// <summary>
        /// Gets or sets a dependency property that represents the description for the related property.
        /// </summary>
        public string Description
        {
            get
            {
                return GetValue(DescriptionProperty) as string;
            }

            set
            {
                SetValue(DescriptionProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a dependecy property that represents the related property name.
        /// </summary>
        public object Label
        {
            get
            {
                return this.GetValue(LabelProperty);
            }

            set
            {
                this.SetValue(LabelProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets a dependency property that represents the IsReadonly value for the related field.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return (bool)this.GetValue(DataFormDataField.IsReadOnlyProperty);
            }

            set
            {
                this.SetValue(DataFormDataField.IsReadOnlyProperty, value);
            }
        }
        
        /// <summary>
        /// Removes the TextChanged handler from a TextBox editor. This handler also unsubscribes
        /// itself, so it runs on the first unload only, while Loaded keeps reattaching the text
        /// handler.
        /// </summary>
        protected virtual void OnUnloaded(object sender, RoutedEventArgs e)
        {
            this.Unloaded -= this.OnUnloaded;
            TextBox content = this.Content as TextBox;

            if (content != null)
            {
                content.TextChanged -= this.OnTextBoxTextChanged;
            }
        }
        
        /// <summary>
        /// The handler is removed before it is added so repeated Loaded events never attach it
        /// twice.
        /// </summary>
        private void DataFormDataField_Loaded(object sender, RoutedEventArgs e)
        {
            this.SetStyleFromParentForm();
            TextBox content = this.Content as TextBox;

            if (content != null && this.isTextChangedTracked)
            {
                content.TextChanged -= this.OnTextBoxTextChanged;
                content.TextChanged += this.OnTextBoxTextChanged;
            }
        }

        static DataFormDataField()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(DataFormDataField), new FrameworkPropertyMetadata(typeof(DataFormDataField)));
        }

        /// <summary>
        /// Initializes the control and sets its default style key.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Also registers the default style key with StyleManager, as ResetTheme does again
            // later.
            StyleManager.SetDefaultStyleKey(this, typeof(DataFormDataField));
        }

        /// <summary>
        /// Builds an editor only when no content was supplied, so content given in markup is kept,
        /// and the editor is built once while content stays set. The editor gets the item as its
        /// DataContext and is themed before it becomes content.
        /// </summary>
        protected void PrepareControl()
        {
            if (this.Content != null)
            {
                return;
            }

            Control control = this.GetControl();
            this.control = control;

            this.control.DataContext = this.Item;          
            this.SetThemeToInnerControl();
            this.Content = this.control;
        }

        private void SetThemeToInnerControl()
        { 
            if (StyleManager.ApplicationTheme != null)
            {
                StyleManager.SetTheme(this.control, StyleManager.ApplicationTheme);

                return;
            }

            if (this.ParentForm != null && StyleManager.GetTheme(this.ParentForm) != null)
            {
                StyleManager.SetThemeFromParent(this.control, this.ParentForm);
            }
           
            if (this.ParentForm != null && this.ParentForm.AutoGeneratedFieldsPresenter != null && StyleManager.GetTheme(this.ParentForm.AutoGeneratedFieldsPresenter) != null)
            {
                StyleManager.SetThemeFromParent(this.control, this.ParentForm.AutoGeneratedFieldsPresenter);

                return;
            }

            StyleManager.SetThemeFromParent(this.control, this);
        }

        /// <summary>
        /// A plain property with no change notification, so it must be set before the template is
        /// applied to affect the editor.
        /// </summary>
        public Binding DataMemberBinding
        {
            get
            {
                return this.dataMemberBinding;
            }

            set
            {
                this.dataMemberBinding = value;
            }
        }

        /// <summary>
        /// Builds a TextBox whose bound property comes from GetControlBindingProperty, with its
        /// IsReadOnly bound to this field's IsReadOnly.
        /// </summary>
        protected virtual Control GetControl()
        {
            DependencyProperty controlBindingProperty = this.GetControlBindingProperty();
            var textBox = new TextBox();

            if (this.DataMemberBinding != null)
            {
                var dataMemberBinding = this.DataMemberBinding;

                // The culture is filled in before SetBinding because WPF does not allow a Binding
                // to change once it is in use. This fills it on the shared DataMemberBinding
                // object, not on a copy.
                if (dataMemberBinding.ConverterCulture == null)
                {
                    dataMemberBinding.ConverterCulture = GetEffectiveCulture(this.DataMemberBinding, this.ParentForm);
                }

                textBox.SetBinding(controlBindingProperty, dataMemberBinding);

                if (this.ParentForm != null && this.ParentForm.CurrentItem != null)
                {
                    // GetProperty takes the whole path as one property name, so a dotted path
                    // finds nothing and no text tracking is attached. Tracking is attached only
                    // when the property type passes IsIEquatable.
                    PropertyInfo currentMemberInfo = this.ParentForm.CurrentItem.GetType().GetProperty(this.DataMemberBinding.Path.Path);

                    if (currentMemberInfo != null && currentMemberInfo.PropertyType.IsIEquatable())
                    {
                        textBox.TextChanged += this.OnTextBoxTextChanged;
                        this.isTextChangedTracked = true;
                    }
                }
            }

            textBox.SetBinding(TextBox.IsReadOnlyProperty, new Binding("IsReadOnly") { Source = this });
            return textBox;
        }

        /// <summary>
        /// The binding's own culture comes first, then the parent form's culture, then the thread's
        /// current culture when there is no form.
        /// </summary>
        private static CultureInfo GetEffectiveCulture(Binding sourceBinding, RadDataForm parentDataForm)
        {
            if (sourceBinding.ConverterCulture == null)
            {
                if (parentDataForm == null)
                {
                    return CultureInfo.CurrentCulture;
                }

                return parentDataForm.GetCultureInfo();
            }

            return sourceBinding.ConverterCulture;
        }

        /// <summary>
        /// Returns early when the form auto-commits and the item has no change notifications.
        /// Otherwise edits are reported only when the form does not auto-commit.
        /// </summary>
        internal void OnTextBoxTextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(this.ParentForm.CurrentItem is INotifyPropertyChanged) && this.ParentForm.AutoCommit)
            {
                return;
            }

            TextBox textBox = sender as TextBox;

            if (this.ParentForm != null && this.DataMemberBinding != null && this.DataMemberBinding != null && !this.ParentForm.AutoCommit)
            {
                this.UpdateTextBoxChanges(textBox);
            }
        }

        /// <summary>
        /// Acts only when the field's DataContext is its Item, and finds the target property by the
        /// binding path. A text that fails to convert yields null and is not reported: "12" for an
        /// int property reports 12, while "abc" reports nothing.
        /// </summary>
        internal void UpdateTextBoxChanges(TextBox textBox)
        {
            if (this.DataMemberBinding != null &&
                this.DataMemberBinding.Path != null &&
                this.Item != null &&
                this.DataContext == this.Item)
            {
                PropertyInfo propertyInfo = this.Item.GetType().GetProperty(this.DataMemberBinding.Path.Path);

                if (propertyInfo != null)
                {
                    object convertedValue = ConvertText(textBox.Text, propertyInfo.PropertyType, this.DataMemberBinding);

                    if (convertedValue != null)
                    {
                        RadDataForm.UpdateEditedProperties(this.DataMemberBinding.Path.Path, this.ParentForm, convertedValue);
                    }
                }
            }
        }

        /// <summary>
        /// Without a converter the text goes through Convert.ChangeType with no format provider, so
        /// the current culture applies; with one, ConvertBack gets the binding's parameter and
        /// culture. Any exception becomes null, which callers read as not convertible.
        /// </summary>
        internal static object ConvertText(string text, Type type, Binding binding)
        {
            try
            {
                if (binding.Converter == null)
                {
                    return Convert.ChangeType(text, type, null);
                }
                else
                {
                    return binding.Converter.ConvertBack(text, type, binding.ConverterParameter, binding.ConverterCulture);
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Derived fields override this so that GetControl binds a different property of the
        /// TextBox.
        /// </summary>
        protected internal virtual DependencyProperty GetControlBindingProperty()
        {
            return TextBox.TextProperty;
        }   

        /// <summary>
        /// Set by the generator from the property and from the event args; a null value sorts
        /// first.
        /// </summary>
        internal int? DisplayOrder { get; set; }

        public LabelPosition LabelPosition
        {
            get
            {
                return (LabelPosition)this.GetValue(LabelPositionProperty);
            }

            set
            {
                this.SetValue(LabelPositionProperty, value);
            }
        }

        /// <summary>
        /// A new label position is applied at once instead of waiting for the next template pass.
        /// </summary>
        private static void OnLabelPositionPropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            DataFormDataField field = sender as DataFormDataField;

            if (field != null)
            {
                field.PlaceLabel();
            }
        }

        /// <summary>
        /// ReadOnly mode sets IsReadOnly to true and marks it as set internally, and every other
        /// mode sets it to false. Nothing changes once IsReadOnly was set from outside.
        /// </summary>
        private void SetIsReadOnly()
        {
            if (this.isReadOnlyExplicitlySet)
            {
                return;
            }

            bool readOnly = false;

            if (this.Mode == RadDataFormMode.ReadOnly)
            {
                readOnly = true;
                this.isReadOnlyInternallySet = true;
            }

            this.IsReadOnly = readOnly;
        }

        /// <summary>
        /// Resets the control theme to the default.
        /// </summary>
        public void ResetTheme()
        {
			StyleManager.SetDefaultStyleKey(this, typeof(DataFormDataField));
        }

        public DataTemplate LabelTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(LabelTemplateProperty);
            }

            set
            {
                this.SetValue(LabelTemplateProperty, value);
            }
        }
    }
}
