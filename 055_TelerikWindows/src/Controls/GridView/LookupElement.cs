/*
 * Wraps a RadComboBox found in the control template and keeps it in step with this element's
 * ItemsSource and SelectedValue dependency properties. Until OnApplyTemplate locates the part,
 * ComboBox is null and both change callbacks do nothing. OnApplyTemplate binds the combo box one
 * way to SelectedValue. Whether that binding targets SelectedItem or SelectedValue depends on
 * whether SelectedValuePath is set. After that, value changes are also pushed directly, and an
 * ItemsSource change rebinds the combo box's SelectedValue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace Telerik.Windows.Controls.GridView
{
    public class LookupElement : Control
    {
        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register("ItemTemplate", typeof(DataTemplate), typeof(LookupElement), new PropertyMetadata(null));
        
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof(IEnumerable), typeof(LookupElement), new PropertyMetadata(ItemsSourceChanged));

        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(LookupElement), new PropertyMetadata(null));

        public static readonly DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register("DisplayMemberPath", typeof(string), typeof(LookupElement), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedValuePathProperty = DependencyProperty.Register("SelectedValuePath", typeof(string), typeof(LookupElement), new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedValueProperty = DependencyProperty.Register("SelectedValue", typeof(object), typeof(LookupElement), new PropertyMetadata(SelectedValueChanged));

        /// <summary>
        /// Set only in OnApplyTemplate. It is null before the template is applied, or when the
        /// template has no PART_RadComboBox of this type.
        /// </summary>
        public RadComboBox ComboBox { get; private set; }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)this.GetValue(ItemTemplateProperty); }
            set { this.SetValue(ItemTemplateProperty, value); }
        }

        public IEnumerable ItemsSource
        {
            get { return (IEnumerable)this.GetValue(ItemsSourceProperty); }
            set { this.SetValue(ItemsSourceProperty, value); }
        }

        public string Text
        {
            get { return (string)this.GetValue(TextProperty); }
            set { this.SetValue(TextProperty, value); }
        }

        public string DisplayMemberPath
        {
            get { return (string)this.GetValue(DisplayMemberPathProperty); }
            set { this.SetValue(DisplayMemberPathProperty, value); }
        }

        public string SelectedValuePath
        {
            get { return (string)this.GetValue(SelectedValuePathProperty); }
            set { this.SetValue(SelectedValuePathProperty, value); }
        }

        public object SelectedValue
        {
            get { return this.GetValue(SelectedValueProperty); }
            set { this.SetValue(SelectedValueProperty, value); }
        }

        private static void SelectedValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            LookupElement self = (LookupElement)sender;
            RadComboBox comboBox = self.ComboBox;
            // The value is pushed as the combo box's SelectedValue whether or not
            // SelectedValuePath is set.
            if (comboBox != null)
            {
                comboBox.SelectedValue = args.NewValue;
            }
        }

        private static void ItemsSourceChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {

            LookupElement self = (LookupElement)sender;
            RadComboBox comboBox = self.ComboBox;

            // Does nothing until OnApplyTemplate has located the combo box.
            if (comboBox != null)
            {
                comboBox.ItemsSource = args.NewValue as IEnumerable;
                // Clearing SelectedItem also removes any binding OnApplyTemplate placed on it. The
                // combo box's SelectedValue is then bound to this element's SelectedValue with the
                // default binding mode, whatever SelectedValuePath holds.
                comboBox.ClearValue(Selector.SelectedItemProperty);
                comboBox.SetBinding(Selector.SelectedValueProperty, new Binding("SelectedValue") { Source = self });
            }
        }

        static LookupElement()
        {
            // Points default style lookup at this type, so the LookupElement style is used rather
            // than the Control one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LookupElement), new FrameworkPropertyMetadata(typeof(LookupElement)));
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);            
            // Also registers the default style key with StyleManager, after base initialization
            // has run.
            StyleManager.SetDefaultStyleKey(this, typeof(LookupElement));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // The as cast leaves ComboBox null when the part is missing or of another type, and
            // the rest of this method is then skipped.
            this.ComboBox = this.GetTemplateChild("PART_RadComboBox") as RadComboBox;

            if (this.ComboBox != null)
            {
                // With an empty SelectedValuePath, the value is treated as the item itself and
                // drives SelectedItem; otherwise it drives SelectedValue. Both bindings are one
                // way, so they do not write the combo box's selection back to this element.
                if (string.IsNullOrEmpty(SelectedValuePath))
                {
                    this.ComboBox.SetBinding(Selector.SelectedItemProperty, new Binding("SelectedValue") { Source = this, Mode = BindingMode.OneWay });
                }
                else
                {
                    this.ComboBox.SetBinding(Selector.SelectedValueProperty, new Binding("SelectedValue") { Source = this, Mode = BindingMode.OneWay });
                }


                this.ComboBox.SelectedItemUpdated();
            }
        }

    }
}
