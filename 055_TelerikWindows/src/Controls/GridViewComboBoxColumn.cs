/*
 * Defines a bound grid column whose view cells show a LookupElement and whose edit cells host a
 * RadComboBox. Both are filled from the column's ItemsSource, or from ItemsSourceBinding when that
 * is set, and both display DisplayMemberPath while selecting by SelectedValueMemberPath. The data
 * member is bound to each element's selected value, so the stored value is whatever
 * SelectedValueMemberPath picks from the chosen item. Export, grouping and clipboard pasting
 * translate between stored and displayed values through LookupValueConverter, which is created
 * lazily per column. A cell template replaces the view element, and an editor returned by the base
 * class replaces the combo box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a data column which generates ComboBoxes to display and edit the cells content.
    /// </summary>
    public class GridViewComboBoxColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// IsComboBoxEditableProperty property
        /// </summary>
        public static readonly DependencyProperty IsComboBoxEditableProperty =
            DependencyProperty.Register(
            "IsComboBoxEditable",
            typeof(bool),
            typeof(GridViewComboBoxColumn),
            null);

        /// <summary>
        /// SelectedValueMemberPathProperty property.
        /// </summary>
        public static readonly DependencyProperty SelectedValueMemberPathProperty =
            DependencyProperty.Register(
            "SelectedValueMemberPath",
            typeof(string),
            typeof(GridViewComboBoxColumn),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// ItemsSourceProperty property.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register(
            "ItemsSource",
            typeof(IEnumerable),
            typeof(GridViewComboBoxColumn),
            null);

        /// <summary>
        /// DisplayMemberPathProperty property.
        /// </summary>
        public static readonly DependencyProperty DisplayMemberPathProperty =
            DependencyProperty.Register(
            "DisplayMemberPath",
            typeof(string),
            typeof(GridViewComboBoxColumn),
            new PropertyMetadata(string.Empty));

        /// <summary>
        /// ItemTemplateProperty property
        /// </summary>
        public static readonly DependencyProperty ItemTemplateProperty =
            DependencyProperty.Register(
            "ItemTemplate",
            typeof(DataTemplate),
            typeof(GridViewComboBoxColumn),
            new PropertyMetadata(null));

        /// <summary>
        /// This is a plain field, not a dependency property. When it is non-null it takes
        /// precedence over ItemsSource in both elements, and it makes PrepareValue and
        /// SortDistinctValues skip lookup-based handling.
        /// </summary>
        private Binding itemsSourceBinding;
        /// <summary>
        /// Backing store for the lazily created LookupValueConverter; null means the default
        /// converter is built on the next read.
        /// </summary>
        private IValueConverter lookupValueConverter;

        /// <summary>
        /// Copies the properties.
        /// </summary>
        /// <param name="source">The source.</param>
        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);

            // For a source of another column type, only the base properties are copied.
            GridViewComboBoxColumn comboBoxColumn = source as GridViewComboBoxColumn;

            if (comboBoxColumn != null)
            {
                this.SelectedValueMemberPath = comboBoxColumn.SelectedValueMemberPath;
                this.ItemsSource = comboBoxColumn.ItemsSource;
                // The same Binding object is assigned, not cloned, so both columns apply one
                // Binding instance to their elements.
                this.ItemsSourceBinding = comboBoxColumn.ItemsSourceBinding;
                this.DisplayMemberPath = comboBoxColumn.DisplayMemberPath;
                // Reading the source's getter creates its default converter if it had none, so
                // this column receives a converter constructed for the source column.
                this.LookupValueConverter = comboBoxColumn.LookupValueConverter;
                this.IsComboBoxEditable = comboBoxColumn.IsComboBoxEditable;
                this.ItemTemplate = comboBoxColumn.ItemTemplate;
            }
        }

        /// <summary>
        /// Gets or sets the ItemsSourceBinding of the ComboBox.
        /// </summary>
        public Binding ItemsSourceBinding
        {
            get
            {
                return this.itemsSourceBinding;
            }
            set
            {
                // The setter only stores the field and raises no change notification. The value is
                // read each time cell and edit elements are prepared.
                if (this.itemsSourceBinding != value)
                {
                    this.itemsSourceBinding = value;
                }
            }
        }

        /// <summary>
        /// Creates the cell element.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>
        /// </returns>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // CellTemplate wins over CellTemplateSelector. When either yields a template, no
            // LookupElement is used.
            DataTemplate dataTemplate = this.GetTemplate(dataItem, cell);
            if (dataTemplate != null)
            {
                FrameworkElement content;
                this.GenerateElementFromCellTemplate(cell, dataTemplate, out content);
                return content.RemoveErrorTemplate();
            }

            // A LookupElement already hosted by the cell is reused when cells are recycled.
            // PrepareLookupElement then clears its selected value and rebinds it for the new row.
            LookupElement cellElement = GetExistingOrCreateNewLookupElement(cell);

            this.PrepareLookupElement(cellElement, cell);

            TouchManager.SetIsTouchHitTestVisible(cellElement, false);

            return cellElement.RemoveErrorTemplate();
        }

        /// <summary>
        /// Is the ComboBox for edit the ComboBoxColumn will generate editable.
        /// </summary>
        public bool IsComboBoxEditable
        {
            get
            {
                return (bool)this.GetValue(IsComboBoxEditableProperty);
            }
            set
            {
                this.SetValue(IsComboBoxEditableProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the path used to get the SelectedValue of the column.
        /// </summary>
        public string SelectedValueMemberPath
        {
            get
            {
                return (string)this.GetValue(SelectedValueMemberPathProperty);
            }
            set
            {
                this.SetValue(SelectedValueMemberPathProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemTemplate of the ComboBox.
        /// </summary>
        public DataTemplate ItemTemplate
        {
            get
            {
                return (DataTemplate)this.GetValue(ItemTemplateProperty);
            }
            set
            {
                this.SetValue(ItemTemplateProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the ItemsSource of the ComboBox.
        /// </summary>
        public IEnumerable ItemsSource
        {
            get
            {
                return (IEnumerable)this.GetValue(ItemsSourceProperty);
            }
            set
            {
                this.SetValue(ItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the DisplayMemberPath of the ComboBox.
        /// </summary>
        public string DisplayMemberPath
        {
            get
            {
                return (string)this.GetValue(DisplayMemberPathProperty);
            }
            set
            {
                this.SetValue(DisplayMemberPathProperty, value);
            }
        }

        /// <summary>
        /// Creates the cell edit element.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>
        /// </returns>
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            var editElement = base.CreateCellEditElement(cell, dataItem); // check if an in place editing template has been set 
            // Without a DataMemberBinding that has a Path there is no value to bind, so the method
            // returns null unless the base supplied an editor.
            if (editElement == null && this.DataMemberBinding != null && this.DataMemberBinding.Path != null)
            {
                var binding = this.DataMemberBinding.CloneBindingForEdit(this.GetEffectiveValidationMode());
                var comboBox = new RadComboBox();
                // The virtualizing panel is set as a local value before the style is applied,
                // because a local value outranks a style setter. SetEditorStyle clears it when the
                // editor style brings its own ItemsPanel.
                comboBox.ItemsPanel = CreateVirtualizingItemsPanelTemplate();
                this.SetEditorStyle(cell, comboBox);

                if (this.ItemsSourceBinding == null)
                {
                    // Without ItemsSourceBinding, the current collection is assigned once, so a
                    // later change of the column's ItemsSource does not reach an open editor. The
                    // view element binds to the property instead.
                    comboBox.ItemsSource = this.ItemsSource;
                }
                else
                {
                    comboBox.SetBinding(ItemsControl.ItemsSourceProperty, this.ItemsSourceBinding);
                }

                // ItemTemplate can be non-null here only if the editor style set it.
                // DisplayMemberPath is then left unset, because WPF forbids setting both.
                if (comboBox.ItemTemplate == null)
                {
                    comboBox.DisplayMemberPath = this.DisplayMemberPath;
                }

                comboBox.SelectedValuePath = this.SelectedValueMemberPath;
                comboBox.IsEditable = this.IsComboBoxEditable;
                comboBox.SelectAllTextEvent = SelectAllTextEvents.Focused | SelectAllTextEvents.Clicked | SelectAllTextEvents.Loaded;

                // This keeps the combo box from moving the current item of a collection view
                // shared through ItemsSource. Moving it would otherwise affect other cells and
                // controls bound to the same view.
                comboBox.IsSynchronizedWithCurrentItem = false;

                this.BindingTarget = Selector.SelectedValueProperty;
                // Binding the cloned data-member binding to SelectedValue writes the chosen item's
                // SelectedValueMemberPath value back to the row. BindingTarget records which
                // property carries it.
                comboBox.SetBinding(this.BindingTarget, binding);

                if (this.ItemTemplate != null)
                {
                    // DisplayMemberPath is cleared first because an ItemsControl throws when both
                    // DisplayMemberPath and ItemTemplate are set.
                    comboBox.DisplayMemberPath = null;
                    comboBox.ItemTemplate = this.ItemTemplate;
                    this.UpdateTextSearchProperties(comboBox);
                }

                editElement = comboBox;

                TouchManager.SetIsTouchHitTestVisible(comboBox, false);
            }

            return editElement;
        }

        private void UpdateTextSearchProperties(RadComboBox comboBox)
        {
            // Copies the TextSearch.TextPath attached to the column, so keyboard text search in a
            // templated combo box uses that path instead of the cleared DisplayMemberPath.
            string value = TextSearch.GetTextPath(this);
            TextSearch.SetTextPath(comboBox, value);
        }

        private void SetEditorStyle(GridViewCell cell, RadComboBox comboBox)
        {
            if (this.EditorStyle != null)
            {
                // Only setters declared directly in EditorStyle are inspected. When one of them
                // sets ItemsPanel, the local virtualizing panel is cleared so the style's panel
                // can apply.
                if (this.EditorStyle.Setters.OfType<Setter>().Where(s => s.Property == ItemsControl.ItemsPanelProperty).Count() > 0)
                {
                    comboBox.ClearValue(ItemsControl.ItemsPanelProperty);
                }

                comboBox.Style = this.EditorStyle;
            }
            else
            {
                // Without an editor style, the combo box takes the theme of the owning grid.
                StyleManager.SetThemeFromParent(comboBox, cell.ParentDataControl);
            }
        }

        private static ItemsPanelTemplate CreateVirtualizingItemsPanelTemplate()
        {
            // The template is parsed from XAML text for each editor created, giving an
            // ItemsPanelTemplate whose root is a VirtualizingStackPanel.
            StringBuilder xaml = new StringBuilder();
            xaml.Append("<ItemsPanelTemplate ");
            xaml.Append("xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation' ");
            xaml.Append("xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'> ");
            xaml.Append("<VirtualizingStackPanel /> ");
            xaml.Append("</ItemsPanelTemplate>");

            return (ItemsPanelTemplate)XamlReader.Parse(xaml.ToString());
        }

        /// <summary>
        /// Gets or sets the converter used to transform the value from the data source to SelectedValue and back.
        /// </summary>
        public IValueConverter LookupValueConverter
        {
            get
            {
                // Assigning null resets to the default, because the next read creates a
                // LookupValueConverter for this column.
                if (this.lookupValueConverter == null)
                {
                    this.lookupValueConverter = new LookupValueConverter(this);
                }

                return this.lookupValueConverter;
            }
            set
            {
                this.lookupValueConverter = value;
            }
        }

        /// <summary>
        /// Gets the cell content.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>
        /// </returns>
        protected internal override object GetCellContent(object item)
        {
            // An export header cell gets the column header. Any other item gets its bound value
            // mapped through the lookup converter, with the item as the converter parameter.
            if (item is ExportElement && (ExportElement)item == ExportElement.HeaderCell)
            {
                return this.Header;
            }
            else
            {
                object value = base.GetCellContent(item);
                return this.LookupValueConverter.Convert(value, typeof(object), item, null);
            }
        }


        internal override object PrepareValue(object value)
        {
            if (this.ItemsSourceBinding != null)
            {
                // The bound items source may not be populated yet, so the value is used without conversion.
                return value;
            }
            else
            {
                // Here the converter parameter is null, unlike GetCellContent, which passes the
                // row item.
                return this.LookupValueConverter.Convert(value, typeof(object), null, null);
            }
        }

        internal override object GetGroupHeader(IGroup group)
        {
            // A group is labelled by the display value of its first leaf. A group with no leaves
            // makes ElementAt throw ArgumentOutOfRangeException.
            return this.GetCellContent(group.Leaves().ElementAt(0));
        }

        /// <summary>
        /// Occurs when the grid should set the value of the cell context item when pasting
        /// </summary>
        /// <param name="item">The context item to set the value to</param>
        /// <param name="value">The value to set</param>
        public override void OnPastingCellClipboardContent(object item, object value)
        {
            // ConvertBack turns the pasted display value into the stored value before it is
            // written to the item, which is the reverse of GetCellContent.
            object lookupValueConverterValue = this.LookupValueConverter.ConvertBack(value, typeof(object), item, null);

            this.SetPropertyValue(item, lookupValueConverterValue);
        }

        private static void CleanUpLookElement(LookupElement cellElement)
        {
            // Clearing removes the selected-value binding left from an earlier row.
            // PrepareLookupElement sets it again only after the items source and paths are in
            // place.
            cellElement.ClearValue(LookupElement.SelectedValueProperty);
        }

        private static LookupElement GetExistingOrCreateNewLookupElement(GridViewCell cell)
        {
            LookupElement lookupElement = cell.Content as LookupElement;
            if (lookupElement == null)
            {
                lookupElement = new LookupElement();
            }

            return lookupElement;
        }

        private DataTemplate GetTemplate(object dataItem, GridViewCell cell)
        {
            DataTemplate template = this.CellTemplate;
            if (template == null && this.CellTemplateSelector != null)
            {
                template = this.CellTemplateSelector.SelectTemplate(dataItem, cell);
            }

            return template;
        }

        /// <summary>
        /// Prepares the cell for edit.
        /// </summary>
        /// <param name="editingElement">The editing element.</param>
        /// <param name="editingEventArgs">The editing event args.</param>
        /// <returns>
        /// </returns>
        protected internal override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            TextCompositionEventArgs textArgs = editingEventArgs as TextCompositionEventArgs;
            if (textArgs != null)
            {
                RadComboBox comboBox = editingElement as RadComboBox;
                if (comboBox != null)
                {
                    // With the flags set in CreateCellEditElement, XOR turns Focused and Clicked
                    // off and keeps Loaded, so focus and click no longer select all text around
                    // the typed character. Empty input text passes the default char.
                    comboBox.SelectAllTextEvent ^= SelectAllTextEvents.Focused | SelectAllTextEvents.Clicked;
                    comboBox.AddTextInputString(textArgs.Text.FirstOrDefault());
                }
            }

            return base.PrepareCellForEdit(editingElement, editingEventArgs);
        }

        private void PrepareLookupElement(LookupElement cellElement, GridViewCell cell)
        {
            CleanUpLookElement(cellElement);

            StyleManager.SetThemeFromParent(cellElement, cell.ParentDataControl);

            // SelectedValuePath is cleared before the items source is rebound and set again
            // afterwards, so the new source is never paired with a stale path.
            cellElement.SelectedValuePath = null;

            if (this.ItemsSourceBinding == null)
            {
                // Binding to the column's own ItemsSource property, with the column as source,
                // lets later changes to ItemsSource reach cells already displayed.
                var binding = new Binding("ItemsSource");
                binding.Source = this;
                cellElement.SetBinding(LookupElement.ItemsSourceProperty, binding);
            }
            else
            {
                cellElement.SetBinding(LookupElement.ItemsSourceProperty, this.ItemsSourceBinding);
            }

            cellElement.DisplayMemberPath = this.DisplayMemberPath;
            cellElement.SelectedValuePath = this.SelectedValueMemberPath;

            if (this.DataMemberBinding != null)
            {
                // The display element uses CloneBinding rather than the edit variant, but the
                // effective validation mode is still passed on.
                cellElement.SetBinding(LookupElement.SelectedValueProperty, this.DataMemberBinding.CloneBinding(this.GetEffectiveValidationMode()));
            }

            cellElement.ItemTemplate = this.ItemTemplate;
            cellElement.IsTabStop = false;
        }

        protected override System.Linq.IQueryable SortDistinctValues(System.Linq.IQueryable source)
        {
            // For in-memory LINQ to Objects sources without ItemsSourceBinding, distinct filter
            // values are sorted by SortDistinctValuesByFilteringDisplay. Otherwise the base
            // ordering is kept.
            if (source.Provider.IsLinqToObjectsProvider() && this.ItemsSourceBinding == null)
            {
                return this.SortDistinctValuesByFilteringDisplay(source);
            }

            return base.SortDistinctValues(source);
        }
    }
}
