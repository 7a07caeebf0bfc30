using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Telerik.Windows.Automation.Peers;
using Telerik.Windows.Controls;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents the DataField that displays a combo box editor in its content.
    /// </summary>
    public class DataFormComboBoxField : DataFormDataField
    {
        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxField.ItemsSourceProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = System.Windows.DependencyProperty.Register("ItemsSource", typeof(System.Collections.IEnumerable), typeof(DataFormComboBoxField), new System.Windows.PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxField.SelectedIndexProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty =
            DependencyProperty.Register("SelectedIndex", typeof(int), typeof(DataFormComboBoxField),
            new PropertyMetadata(0, OnSelectedIndexPropertyChanged));

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxField.SelectedValuePathProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(DataFormComboBoxField), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxField.DisplayMemberPathProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(DataFormComboBoxField), new PropertyMetadata(null));

        /// <summary>
        /// Identifies the <see cref="DataFormComboBoxField.IsComboboxEditableProperty"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IsComboboxEditableProperty =
            DependencyProperty.Register("IsComboboxEditable", typeof(bool), typeof(DataFormComboBoxField), null);

        /// <summary>
        /// Automation id taken when the peer is created, kept for the combo box field's peer.
        /// </summary>
        private string cachedAutomationId;
        private bool isComboBoxTracked;

        /// <summary>
        /// Initializes a new instance of the <see cref="DataFormComboBoxField"/> class.
        /// </summary>
        public DataFormComboBoxField()
        {
            this.Loaded += this.OnComboBoxFieldLoaded;
        }

        private static void OnSelectedIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast is never checked for null, so this handler assumes d is always a
            // DataFormDataField.
            DataFormDataField field = d as DataFormDataField;

            // Content is pushed only when it differs. This stops the loop of
            // ComboBoxSelectionChanged setting SelectedIndex, which would set the combo box index
            // again.
            if (field.Content is RadComboBox && (field.Content as RadComboBox).SelectedIndex != (int)e.NewValue)
            {
                (field.Content as RadComboBox).SelectedIndex = (int)e.NewValue;
            }
        }

        /// <summary>
        /// Gets the property, which is related to the editor in the content.
        /// It defines what kind of property is going to be added to the generic data templates of the data field.
        /// This property is set when we need to specify the editor type.
        /// </summary>
        /// <returns></returns>
        protected internal override System.Windows.DependencyProperty GetControlBindingProperty()
        {
            // The data member binds to SelectedValue, so SelectedValuePath decides what is written
            // back to the bound item.
            return RadComboBox.SelectedValueProperty;
        }

        /// <summary>
        /// Gets or sets a collection that is used to generate the content of the control.
        /// <see cref="DataFormComboBoxField.ItemsSourceProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// The enumerable used to generate the content of the control.
        /// </value>
        public System.Collections.IEnumerable ItemsSource
        {
            get { return (System.Collections.IEnumerable)this.GetValue(DataFormComboBoxField.ItemsSourceProperty); }
            set { this.SetValue(DataFormComboBoxField.ItemsSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets the index of the selected item from the drop-down list.
        /// <see cref="DataFormComboBoxField.SelectedIndexProperty"/>
        /// </summary>
        /// <value>
        /// The index of the selected item.
        /// </value>
        public int SelectedIndex
        {
            get { return (int)this.GetValue(DataFormComboBoxField.SelectedIndexProperty); }
            set { this.SetValue(DataFormComboBoxField.SelectedIndexProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property path for the field containing the SelectedValue.
        /// <see cref="DataFormComboBoxField.SelectedValuePathProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// The path of the property.
        /// </value>
        public string SelectedValuePath
        {
            get { return (string)this.GetValue(DataFormComboBoxField.SelectedValuePathProperty); }
            set { this.SetValue(DataFormComboBoxField.SelectedValuePathProperty, value); }
        }

        /// <summary>
        /// Gets or sets the property path for the field containing the displayed value.
        /// <see cref="DataFormComboBoxField.DisplayMemberPathProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// The property path of the field.
        /// </value>
        public string DisplayMemberPath
        {
            get { return (string)this.GetValue(DataFormComboBoxField.DisplayMemberPathProperty); }
            set { this.SetValue(DataFormComboBoxField.DisplayMemberPathProperty, value); }
        }

        /// <summary>
        /// Gets or sets a boolean value indicating if the RadComboBox is editable. When it is editable the user can enter value that is not one of the combo box items.
        /// <see cref="DataFormComboBoxField.IsComboboxEditableProperty"/> dependency property.
        /// </summary>
        /// <value>
        /// Gets/sets a value indicating if the editable textbox is visible.
        /// </value>
        public bool IsComboboxEditable
        {
            get { return (bool)this.GetValue(DataFormComboBoxField.IsComboboxEditableProperty); }
            set { this.SetValue(DataFormComboBoxField.IsComboboxEditableProperty, value); }
        }

        /// <summary>
        /// Creates the content of the container - RadComboBox.
        /// </summary>
        /// <returns></returns>
        protected override Control GetControl()
        {
            // Returns RadComboBox.SelectedValueProperty unless a subclass overrides it.
            DependencyProperty p = this.GetControlBindingProperty();
            RadComboBox content = new RadComboBox();

            if (this.DataMemberBinding != null)
            {
                content.SetBinding(p, this.DataMemberBinding);
            }

            // ItemsSource is bound to this field, so replacing the field's collection also
            // replaces the editor's items.
            content.SetBinding(RadComboBox.ItemsSourceProperty, new Binding("ItemsSource") { Source = this });

            // These three values are copied once when the editor is built. Changing them on the
            // field afterwards does not reach an existing combo box.
            content.DisplayMemberPath = this.DisplayMemberPath;
            content.SelectedValuePath = this.SelectedValuePath;
            content.IsEditable = this.IsComboboxEditable;
            // Keeps SelectedIndex in step with the user's selection. OnUnloaded removes this
            // handler and OnComboBoxFieldLoaded attaches it again.
            content.SelectionChanged += new SelectionChangedEventHandler(this.ComboBoxSelectionChanged);
            this.isComboBoxTracked = true;
            content.SetBinding(RadComboBox.IsEnabledProperty, new Binding("IsReadOnly") { Source = this, Converter = new InvertedBooleanConverter() });
            // This reads the combo box's ItemsSource right after the binding is set. The handler
            // is attached only to the collection found at that moment, not to one assigned later.
            if (content.ItemsSource is INotifyCollectionChanged)
            {
                (content.ItemsSource as INotifyCollectionChanged).CollectionChanged += this.ContentDataFormItemsSourceCollectionChanged;
            }

            return content;
        }

        /// <summary>
        /// After the items change, the SelectedValue binding is applied again so the bound value is
        /// matched against the new items.
        /// </summary>
        private void ContentDataFormItemsSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (this.DataMemberBinding != null && this.Content is RadComboBox)
            {
                (this.Content as RadComboBox).SetBinding(RadComboBox.SelectedValueProperty, this.DataMemberBinding);
            }
        }

        private void OnComboBoxFieldLoaded(object sender, RoutedEventArgs e)
        {
            // Re-attaches the handlers that OnUnloaded removes, so a field that is unloaded and
            // loaded again, such as one in a tab, keeps following the selection and the items.
            RadComboBox combo = this.Content as RadComboBox;
            if (combo != null && this.isComboBoxTracked)
            {
                combo.SelectionChanged -= this.ComboBoxSelectionChanged;
                combo.SelectionChanged += this.ComboBoxSelectionChanged;
                INotifyCollectionChanged notify = combo.ItemsSource as INotifyCollectionChanged;
                if (notify != null)
                {
                    notify.CollectionChanged -= this.ContentDataFormItemsSourceCollectionChanged;
                    notify.CollectionChanged += this.ContentDataFormItemsSourceCollectionChanged;
                }
            }
        }

        private void ComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The sender is always the RadComboBox built in GetControl. Setting SelectedIndex here
            // goes through OnSelectedIndexPropertyChanged, whose equality check stops any
            // feedback.
            this.SelectedIndex = (sender as RadComboBox).SelectedIndex;
        }

        internal string CachedAutomationId
        {
            get
            {
                return this.cachedAutomationId;
            }

            set
            {
                this.cachedAutomationId = value;
            }
        }

        /// <summary>
        /// Called when [create automation peer].
        /// </summary>
        /// <returns></returns>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // The id is captured before the combo box field peer is created.
            this.CachedAutomationId = System.Windows.Automation.AutomationProperties.GetAutomationId(this);

            return new DataFormComboBoxFieldAutomationPeer(this);
        }

        /// <summary>
        /// Unhooks handlers.
        /// </summary>
        protected override void OnUnloaded(object sender, RoutedEventArgs e)
        {
            // Let the base class do its unload work first, then detach the handlers this class
            // added.
            base.OnUnloaded(sender, e);

            RadComboBox combo = this.Content as RadComboBox;
            // Content may not be a RadComboBox, for example when it was never created or was
            // replaced. There is nothing to unhook then.
            if (combo == null)
            {
                return;
            }

            // A new delegate with the same target and method still matches for removal, so this
            // removes the handler added in GetControl.
            combo.SelectionChanged -= new SelectionChangedEventHandler(this.ComboBoxSelectionChanged);
            // If ItemsSource was changed after GetControl ran, this reads the new collection, not
            // the one the handler was attached to.
            INotifyCollectionChanged notify = combo.ItemsSource as INotifyCollectionChanged;
            if (notify != null)
            {
                notify.CollectionChanged -= this.ContentDataFormItemsSourceCollectionChanged;
            }
        }
    }
}
