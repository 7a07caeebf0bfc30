/*
 * Defines a grid column that reads, displays, edits, validates, copies and filters one member of
 * each data item through a data-member binding. Values flow from DataMemberBinding into a
 * decorated DisplayBinding and into compiled member-access and display functions. GetCellContent
 * reads them through a one-item weak cache, and CreateCellElement either binds a TextBlock or
 * CheckBox to DisplayBinding or writes a snapshot value into it. Edited values go back through
 * ItemPropertyInfo.SetValue for dynamic item types, or through UpdateSource on the editor's
 * binding expressions, with failures collected as strings. Many lazily built caches depend on
 * DataMemberBinding, DataFormatString, DataType and the owner, and the setters and callbacks below
 * clear them together when those change.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Controls.GridView.Columns;
using Telerik.Windows.Data;
namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a column in the <see cref="GridViewDataControl"/> whose values are determined through a binding.
    /// </summary>
    public class GridViewBoundColumnBase : GridViewColumn, Telerik.Windows.Data.IDataFieldDescriptor, Telerik.Windows.Data.IFieldDescriptor, IExportableColumn
    {
        /// <summary>
        /// Last culture read from the owning data control. It is kept so that CurrentCultureInfo
        /// still returns a value after the column loses its DataControl.
        /// </summary>
        private System.Globalization.CultureInfo currentCultureInfo;
        /// <summary>
        /// Tri-state cache for ShouldUseBinding, where null means not yet computed. This class
        /// assigns it only inside that getter, so the first computed answer is kept for the rest of
        /// the column's life.
        /// </summary>
        private System.Nullable<bool> shouldUseBinding;
        /// <summary>
        /// Backing field for DataMemberBinding. When nothing has been assigned, the getter fills it
        /// from UniqueName.
        /// </summary>
        private System.Windows.Data.Binding dataMemberBinding;
        /// <summary>
        /// Identifies the <see cref="GridViewBoundColumnBase.EditorStyle"/> property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty EditorStyleProperty = System.Windows.DependencyProperty.Register("EditorStyle", typeof(System.Windows.Style), typeof(GridViewBoundColumnBase), new System.Windows.PropertyMetadata(null));
        /// <summary>
        /// Identifies the <see cref="GridViewBoundColumnBase.ValidatesOnDataErrors"/> property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty ValidatesOnDataErrorsProperty = System.Windows.DependencyProperty.Register("ValidatesOnDataErrors", typeof(GridViewValidationMode), typeof(GridViewBoundColumnBase), new System.Windows.PropertyMetadata(GridViewValidationMode.Default));
        /// <summary>
        /// Backing field for IsReadOnlyBinding. Its setter clears the column-level accessor cache
        /// whenever a different binding instance is assigned.
        /// </summary>
        private System.Windows.Data.Binding isReadOnlyBinding;
        /// <summary>
        /// Accessors compiled from the grid's IsReadOnlyBinding, keyed by the item's runtime type.
        /// A null accessor is cached too, so a type is compiled at most once until
        /// InvalidateParentGridReadOnlyAccesFunc clears the dictionary.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Type, System.Func<object, object>> parentGridReadOnlyAccessFuncs = null;
        /// <summary>
        /// Accessors compiled from this column's IsReadOnlyBinding, keyed by the item's runtime
        /// type. Both dictionaries are created on first use by their properties, so code should go
        /// through the properties rather than these fields.
        /// </summary>
        private System.Collections.Generic.Dictionary<System.Type, System.Func<object, object>> isReadOnlyAccessFuncs = null;
        /// <summary>
        /// Identifies the <see cref="GridViewBoundColumnBase.DataType"/> property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataTypeProperty = System.Windows.DependencyProperty.Register("DataType", typeof(System.Type), typeof(GridViewBoundColumnBase), new System.Windows.PropertyMetadata(null, new System.Windows.PropertyChangedCallback(GridViewBoundColumnBase.OnDataTypeChanged)));
        /// <summary>
        /// Identifies the <see cref="GridViewBoundColumnBase.DataFormatString"/> property.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DataFormatStringProperty = System.Windows.DependencyProperty.Register("DataFormatString", typeof(string), typeof(GridViewBoundColumnBase), new System.Windows.PropertyMetadata(string.Empty, new System.Windows.PropertyChangedCallback(GridViewBoundColumnBase.OnDataFormatStringChanged)));
        /// <exclude/>
        public double ExportedElementWidth
        {
            get
            {
                // Export reports the rendered ActualWidth rather than the declared Width length.
                return this.ActualWidth;
            }
        }

        /// <exclude/>
        object IExportableColumn.GetCellContent(object parameter)
        {
            // In the designer no data is read and export gets nothing.
            if (Telerik.Windows.Controls.Design.Designer.IsInDesignMode)
            {
                return null;
            }
            object result = null;
            // The value is read through the column's dispatcher when the caller is not on the data
            // control's thread, because GetCellContent touches bindings and dependency properties.
            // Invoke is synchronous, so result is filled in before the code below runs. This line
            // dereferences DataControl, so export expects an owned column.
            if (!this.DataControl.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(() =>
                {
                    result = this.GetCellContent(parameter);
                });
            }
            else
            {
                result = this.GetCellContent(parameter);
            }
            // For header and footer markers, the value computed above is replaced. If a footer has
            // no aggregates and Footer is null, whatever GetCellContent returned is kept.
            if (parameter is ExportElement)
            {
                ExportElement exportParameter = (ExportElement)parameter;
                if (exportParameter == ExportElement.HeaderCell)
                {
                    result = this.Header;
                }
                else if (exportParameter == ExportElement.FooterCell)
                {
                    if (this.HasAggregateFunctions())
                    {
                        AggregateResultCollection aggregateResults = this.DataControl.AggregateResults;
                        if (aggregateResults != null)
                        {
                            // Each aggregate function is looked up by FunctionName, and a missing
                            // result yields null. Nulls are dropped before joining. For example, a
                            // Sum of 150 and a Count of 3 export as "150, 3", while an all-missing
                            // set exports as an empty string.
                            var formattedValues = from f in this.AggregateFunctions
                                                  select aggregateResults[f.FunctionName] == null ? null : aggregateResults[f.FunctionName].FormattedValue;
                            result = string.Join(", ", (from i in formattedValues
                                                        where i != null
                                                        select i == null ? null : i.ToString()).ToArray<string>());
                        }
                    }
                    else if (this.Footer != null)
                    {
                        result = this.Footer;
                    }
                }
            }
            return result;
        }

        private bool HasAggregateFunctions()
        {
            // True only when the column has an owner and at least one aggregate function. Without
            // an owner, DataControl.AggregateResults cannot be read.
            return this.DataControl != null && this.AggregateFunctions != null && this.AggregateFunctions.Count > 0;
        }

        /// <exclude/>
        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            // The base properties are copied first, then the bound-specific ones. The DataType and
            // DataFormatString assignments fire their change callbacks, and assigning a different
            // DataMemberBinding clears the display binding and filter cache. As a result, the
            // copy's caches rebuild from the copied values. A source that is not a bound column
            // only contributes base properties.
            base.CopyPropertiesFrom(source);
            GridViewBoundColumnBase boundColumn = source as GridViewBoundColumnBase;
            if (boundColumn != null)
            {
                this.DataType = boundColumn.DataType;
                this.DataFormatString = boundColumn.DataFormatString;
                this.IsAutoGenerated = boundColumn.IsAutoGenerated;
                this.DataMemberBinding = boundColumn.DataMemberBinding;
                this.EditorStyle = boundColumn.EditorStyle;
                this.FilteringControlStyle = boundColumn.FilteringControlStyle;
            }
        }

        /// <summary>
        /// Theme priority is the application theme, then the owning grid's theme, then the default
        /// standard theme. The default is used only when the grid's theme leaves the element
        /// without one. Missing arguments or a cell with no parent data control leave the element
        /// untouched.
        /// </summary>
        internal static void SetTheme(System.Windows.FrameworkElement element, Telerik.Windows.Controls.GridView.GridViewCellBase cell)
        {
            if (cell == null || element == null || (cell != null && cell.ParentDataControl == null))
            {
                return;
            }
            Theme appTheme = StyleManager.ApplicationTheme;
            if (appTheme == null)
            {
                StyleManager.SetTheme(element, StyleManager.GetTheme(cell.ParentDataControl));
                if (StyleManager.GetTheme(element) == null)
                {
                    StyleManager.SetTheme(element, ThemeManager.StandardThemes[ThemeManager.DefaultThemeName]);
                }
                return;
            }
            StyleManager.SetTheme(element, appTheme);
        }

        /// <exclude/>
        public override System.Windows.FrameworkElement CreateCellElement(Telerik.Windows.Controls.GridView.GridViewCell cell, object dataItem)
        {
            // The base implementation gets the first chance to supply an element. Only a null
            // result leads to the default CheckBox or TextBlock built below.
            Type effectiveDataType = this.DataType;
            System.Windows.FrameworkElement inheritedFrameworkElement = base.CreateCellElement(cell, dataItem);
            if (inheritedFrameworkElement == null)
            {
                // Boolean and nullable boolean columns are displayed as check boxes. An existing
                // CheckBox in cell.Content is reused, so a recycled cell keeps its element and
                // only has its value refreshed.
                if (effectiveDataType == typeof(bool) || effectiveDataType == typeof(bool?))
                {
                    System.Windows.Controls.CheckBox inheritedCheckBox = cell.Content as System.Windows.Controls.CheckBox;
                    if (inheritedCheckBox == null)
                    {
                        inheritedCheckBox = new System.Windows.Controls.CheckBox();
                        // The display check box is disabled and not a tab stop, so it is read-only
                        // in view mode and keyboard navigation skips it.
                        inheritedCheckBox.IsEnabled = false;
                        inheritedCheckBox.IsTabStop = false;
                        if (cell.ParentDataControl != null)
                        {
                            SetTheme(inheritedCheckBox, cell);
                        }
                    }
                    // The value is read even when a binding will drive IsChecked, because its
                    // nullness decides below whether the check box or a ContentControl is
                    // returned.
                    object propertyValue = this.GetCellContent(dataItem);
                    bool? propertyValueAsNullable = propertyValue as bool?;
                    if (this.DataMemberBinding != null)
                    {
                        // With ShouldUseBinding, IsChecked is bound to DisplayBinding and follows
                        // later changes. Otherwise a one-time snapshot of the value is written.
                        // Without a DataMemberBinding the value is cleared, so a reused check box
                        // does not keep the previous item's state.
                        if (this.ShouldUseBinding)
                        {
                            this.SetBindingIfNeeded(inheritedCheckBox, System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
                        }
                        else
                        {
                            inheritedCheckBox.SetValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, propertyValueAsNullable);
                        }
                    }
                    else
                    {
                        inheritedCheckBox.ClearValue(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty);
                    }
                    // Only a non-null boolean returns the check box. A null value, or a value that
                    // is not a boolean, is shown in a plain ContentControl, and the check box
                    // prepared above is discarded. For example, a null bool? produces an empty
                    // ContentControl.
                    if (propertyValueAsNullable.HasValue)
                    {
                        return inheritedCheckBox.RemoveErrorTemplate();
                    }
                    ContentControl propertyValueAsContentControl = new ContentControl() {
                        Content = propertyValue,
                        IsTabStop = false
                    };
                    return propertyValueAsContentControl.RemoveErrorTemplate();
                }
                {
                    // A TextBlock already in the cell is reused. A new one takes only the grid's
                    // theme, unlike the check box path, which also falls back to the application
                    // and default themes.
                    System.Windows.Controls.TextBlock inheritedTextBlock = cell.Content as System.Windows.Controls.TextBlock;
                    if (inheritedTextBlock == null)
                    {
                        inheritedTextBlock = new System.Windows.Controls.TextBlock();
                        if (cell.ParentDataControl != null)
                        {
                            StyleManager.SetTheme(inheritedTextBlock, StyleManager.GetTheme(cell.ParentDataControl));
                        }
                    }
                    // Column text settings are copied onto the TextBlock. TextDecorations is
                    // copied only when the column has a local value that differs from the
                    // TextBlock's local value.
                    GridViewPropertyUpdater.UpdateValue(this, inheritedTextBlock, GridViewColumn.TextAlignmentProperty, System.Windows.Controls.TextBlock.TextAlignmentProperty);
                    if (this.ReadLocalValue(GridViewColumn.TextDecorationsProperty) != System.Windows.DependencyProperty.UnsetValue && inheritedTextBlock.ReadLocalValue(System.Windows.Controls.TextBlock.TextDecorationsProperty) != this.ReadLocalValue(GridViewColumn.TextDecorationsProperty))
                    {
                        GridViewPropertyUpdater.UpdateValue(this, inheritedTextBlock, GridViewColumn.TextDecorationsProperty, System.Windows.Controls.TextBlock.TextDecorationsProperty);
                    }
                    GridViewPropertyUpdater.UpdateValue(this, inheritedTextBlock, GridViewColumn.TextWrappingProperty, System.Windows.Controls.TextBlock.TextWrappingProperty);
                    GridViewPropertyUpdater.UpdateValue(this, inheritedTextBlock, GridViewColumn.TextTrimmingProperty, System.Windows.Controls.TextBlock.TextTrimmingProperty);
                    if (this.DataMemberBinding != null)
                    {
                        // The binding is used only when ShouldUseBinding holds and ItemType is
                        // more specific than object. Otherwise the value is read once and
                        // formatted with "{0}" in the grid's culture. For example, a double 1.5
                        // shows as "1,5" under a culture that uses a comma decimal separator, and
                        // a null value shows as an empty string.
                        if (this.ShouldUseBinding && this.ItemType != typeof(object))
                        {
                            this.SetBindingIfNeeded(inheritedTextBlock, System.Windows.Controls.TextBlock.TextProperty);
                        }
                        else
                        {
                            object propertyValue = this.GetCellContent(dataItem);
                            inheritedTextBlock.SetValue(System.Windows.Controls.TextBlock.TextProperty, propertyValue != null ? string.Format(this.CurrentCultureInfo, "{0}", propertyValue) : string.Empty);
                        }
                    }
                    else
                    {
                        // Without a DataMemberBinding the text is cleared, so a reused TextBlock
                        // does not show the previous item's value.
                        inheritedTextBlock.ClearValue(System.Windows.Controls.TextBlock.TextProperty);
                    }
                    return inheritedTextBlock.RemoveErrorTemplate();
                }
            }
            return inheritedFrameworkElement.RemoveErrorTemplate();
        }

        internal System.Globalization.CultureInfo CurrentCultureInfo
        {
            get
            {
                // The culture is re-read from the owner on every access. Without an owner, the
                // last value read is returned, or null if the column was never owned.
                if (this.DataControl != null)
                {
                    this.currentCultureInfo = this.DataControl.GetCultureInfo();
                }
                return this.currentCultureInfo;
            }
        }

        internal bool ShouldUseBinding
        {
            get
            {
                // Computed once. If the item type is dynamic, the answer is the negation of
                // IsBoundPropertySimple, even when the grid asked for bindings. Otherwise a grid
                // that asks for bindings forces true. If neither case applies, the answer is again
                // the negation of IsBoundPropertySimple.
                if (!shouldUseBinding.HasValue)
                {
                    if (this.DataControl != null && this.DataControl.ShouldUseBinding())
                    {
                        this.shouldUseBinding = true;
                    }
                    if (this.IsBoundToDynamicType())
                    {
                        this.shouldUseBinding = !this.IsBoundPropertySimple();
                    }
                    if (!this.shouldUseBinding.HasValue)
                    {
                        this.shouldUseBinding = !this.IsBoundPropertySimple();
                    }
                }
                return !this.shouldUseBinding.HasValue ? true : this.shouldUseBinding.Value;
            }
        }

        /// <exclude/>
        protected internal override object PrepareCellForEdit(System.Windows.FrameworkElement editingElement, System.Windows.RoutedEventArgs editingEventArgs)
        {
            // Returns the editor's BindingTarget value as it was before the input is applied, or
            // null when there is no BindingTarget or no editor.
            object oldValue = null;
            if (editingElement == null)
            {
                return null;
            }
            if (this.BindingTarget != null)
            {
                // This read must come before the editor handlers run, because
                // HandleIGridViewEditorCase may call SetText and change the value.
                oldValue = editingElement.GetValue(this.BindingTarget);
            }
            // When an IGridViewEditor or TextBox handler has already focused the editor, generic
            // focusing is skipped. In the select-all case HandleIGridViewEditorCase returns false,
            // so SetFocusToElement still runs after SelectAll.
            if ((HandleIGridViewEditorCase(editingElement, editingEventArgs)) || (GridViewColumn.HandleTextBoxCase(editingElement, editingEventArgs)))
            {
                return oldValue;
            }
            SetFocusToElement(editingElement);
            return oldValue;
        }
        /// <summary>
        /// Adapts the editor to the input that started the edit. Typed text replaces the content, a
        /// mouse click places the caret at the pointer, and a key press on a masked input keeps the
        /// caret. Any other trigger selects all. Returns true only when it has already focused the
        /// editor itself.
        /// </summary>
        private static bool HandleIGridViewEditorCase(System.Windows.FrameworkElement editingElement, System.Windows.RoutedEventArgs editingEventArgs)
        {
            System.Windows.FrameworkElement firstGridEditingElement = GetFirstGridEditingElement(editingElement);
            if (firstGridEditingElement != null)
            {
                GridViewEditorProviderAttribute editorProvider = GridViewBoundColumnBase.GetGridViewEditorProviderAttribute(firstGridEditingElement);
                // The provider attribute is present here, because GetFirstGridEditingElement only
                // returns elements whose type carries it.
                Telerik.Windows.Controls.GridView.IGridViewEditor editor = editorProvider.GetEditor(firstGridEditingElement);
                bool selectAll = true;
                if (editingEventArgs is System.Windows.Input.TextCompositionEventArgs)
                {
                    editor.SetText(((System.Windows.Input.TextCompositionEventArgs)editingEventArgs).Text);
                    selectAll = false;
                }
                if (editingEventArgs is System.Windows.Input.MouseButtonEventArgs)
                {
                    editor.SetCaretToPoint(System.Windows.Input.Mouse.GetPosition(firstGridEditingElement));
                    selectAll = false;
                }
                if (editingEventArgs is System.Windows.Input.KeyEventArgs && editingElement is RadMaskedInputBase)
                {
                    selectAll = false;
                }
                if (selectAll)
                {
                    editor.SelectAll();
                }
                else
                {
                    editor.FocusEditor();
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the editor itself when its type carries the provider attribute. Otherwise it
        /// returns the first descendant Control whose type carries it, or null when none does.
        /// </summary>
        private static System.Windows.FrameworkElement GetFirstGridEditingElement(System.Windows.FrameworkElement editingElement)
        {
            GridViewEditorProviderAttribute attr = GridViewBoundColumnBase.GetGridViewEditorProviderAttribute(editingElement);
            if (attr == null)
            {
                return editingElement.ChildrenOfType<System.Windows.Controls.Control>().FirstOrDefault(c => GridViewBoundColumnBase.GetGridViewEditorProviderAttribute(c) != null);
            }
            else
            {
                return editingElement;
            }
        }

        private static GridViewEditorProviderAttribute GetGridViewEditorProviderAttribute(System.Windows.FrameworkElement editingElement)
        {
            // Passing true makes an attribute declared on a base class count for derived editor
            // types.
            return editingElement.GetType().GetCustomAttribute<GridViewEditorProviderAttribute>(true);
        }

        /// <summary>
        /// If the given element is control we the IsTabStop was false and we set it to false.
        /// </summary>
        internal static void SetFocusToElement(System.Windows.FrameworkElement element)
        {
            // For a control that is not a tab stop, IsTabStop is switched on only around the Focus
            // call and then restored to false, so the control gets focus without joining tab
            // navigation afterwards.
            System.Windows.Controls.Control control = element as System.Windows.Controls.Control;
            if (control != null && !control.IsTabStop)
            {
                control.IsTabStop = true;
                control.Focus();
                control.IsTabStop = false;
            }
            else
            {
                element.Focus();
            }
        }

        /// <exclude/>
        protected internal override void RefreshCellElement(System.Windows.FrameworkElement element, System.Windows.DependencyProperty dependencyProperty)
        {
            // After base handling, only the single changed text property is pushed to a TextBlock
            // cell, and other element types are left alone. Unlike CreateCellElement,
            // TextDecorations is copied here without comparing local values.
            base.RefreshCellElement(element, dependencyProperty);
            System.Windows.Controls.TextBlock textBlock = element as System.Windows.Controls.TextBlock;
            if (textBlock != null)
            {
                if (dependencyProperty == GridViewColumn.TextAlignmentProperty)
                {
                    textBlock.TextAlignment = this.TextAlignment;
                }
                else if (dependencyProperty == GridViewColumn.TextDecorationsProperty)
                {
                    textBlock.TextDecorations = this.TextDecorations;
                }
                else if (dependencyProperty == GridViewColumn.TextWrappingProperty)
                {
                    textBlock.TextWrapping = this.TextWrapping;
                }
                else if (dependencyProperty == GridViewColumn.TextTrimmingProperty)
                {
                    textBlock.TextTrimming = this.TextTrimming;
                }
            }
        }

        /// <summary>
        /// Applies DisplayBinding to the target property unless the target already holds a local
        /// binding built from the same DisplayBinding instance. This avoids rebinding reused
        /// elements. The comparison is by reference, so after displayBinding is rebuilt, existing
        /// elements are rebound on their next pass.
        /// </summary>
        internal void SetBindingIfNeeded(System.Windows.DependencyObject target, System.Windows.DependencyProperty property)
        {
            if (target == null || property == null)
            {
                return;
            }
            System.Windows.Data.BindingExpression localBindingExpression = target.ReadLocalValue(property) as System.Windows.Data.BindingExpression;
            if (localBindingExpression != null)
            {
                Binding localBidning = localBindingExpression.ParentBinding;
                if (localBidning == this.DisplayBinding)
                {
                    return;
                }
            }
            // When there is no DisplayBinding, any binding already on the target is left in place.
            if (this.DisplayBinding == null)
            {
                return;
            }
            System.Windows.Data.BindingOperations.SetBinding(target, property, this.DisplayBinding);
        }

        /// <summary>
        /// Gets or sets the style which will be used as the <see cref="System.Windows.FrameworkElement.Style"/> on the <see cref="System.Windows.Controls.ContentControl"/> that is STANDING IN EDIT mode.
        /// </summary>
        public System.Windows.Style EditorStyle
        {
            get
            {
                return (System.Windows.Style)this.GetValue(EditorStyleProperty);
            }
            set
            {
                this.SetValue(EditorStyleProperty, value);
            }
        }
        /// <exclude/>
        /// <filter-exclude/>
        protected override void OnAggregateFunctionsCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // After the base handling, any EnumerableSelectorAggregateFunction added without a
            // source member or type is pointed at this column's member and DataType. Functions
            // that already have explicit values keep them.
            base.OnAggregateFunctionsCollectionChanged(e);
            this.SetSourceFieldToAggregateFunctionsIfNeeded();
            this.SetDataTypeToAggregateFunctionsIfNeeded();
        }

        private void SetDataTypeToAggregateFunctionsIfNeeded()
        {
            // Only functions whose SourceFieldType is null are updated. If DataType is still null
            // at this point, they stay null until OnDataTypeChanged calls this method again.
            var propertyAggregates = this.AggregateFunctions.OfType<EnumerableSelectorAggregateFunction>().Where(f => f.SourceFieldType == null);
            foreach (var item in propertyAggregates)
            {
                item.SourceFieldType = this.DataType;
            }
        }

        private void SetSourceFieldToAggregateFunctionsIfNeeded()
        {
            var propertyAggregates = this.AggregateFunctions.OfType<EnumerableSelectorAggregateFunction>().Where(f => f.SourceField == null);
            foreach (var item in propertyAggregates)
            {
                // The member name comes from GetDataMemberName, which follows DataMemberBinding or
                // UniqueName.
                item.SourceField = this.GetDataMemberName();
            }
        }

        /// <summary>
        /// Gets or sets the needed <see cref="GridViewValidationMode"/> for the <see cref="GridViewColumn"/>. The default value is <see cref="GridViewValidationMode.Default"/>
        /// </summary>
        public GridViewValidationMode ValidatesOnDataErrors
        {
            get
            {
                return (GridViewValidationMode)this.GetValue(ValidatesOnDataErrorsProperty);
            }
            set
            {
                this.SetValue(ValidatesOnDataErrorsProperty, value);
            }
        }

        internal GridViewValidationMode GetEffectiveValidationMode()
        {
            // A local value on the column wins, otherwise the owning grid's value is used, and
            // Default is the fallback without an owner. ReadLocalValue ignores style setters, so a
            // value set only through a style yields to the grid's.
            if (this.ReadLocalValue(GridViewBoundColumnBase.ValidatesOnDataErrorsProperty) != System.Windows.DependencyProperty.UnsetValue)
            {
                return this.ValidatesOnDataErrors;
            }
            if (this.DataControl == null)
            {
                return GridViewValidationMode.Default;
            }
            return this.DataControl.ValidatesOnDataErrors;
        }

        /// <exclude/>
        public override object Header
        {
            get
            {
                // A missing header is filled from the property's display name and stored through
                // the setter, so later reads skip the lookup. Reading ItemPropertyInfo here may
                // run InitializeItemPropertyInfo. That marks the attempt before it reads Header
                // again, so the nested read does not recurse. A null display name leaves Header
                // null, and the lookup repeats on each read.
                object result = base.Header;
                if (result == null && this.ItemPropertyInfo != null)
                {
                    result = this.ItemPropertyInfo.DisplayName();
                    Header = result;
                }
                return result;
            }
            set
            {
                base.Header = value;
            }
        }
        /// <summary>Gets or sets the TargetProperty of the DisplayBinding when there is a binding to a basic value and lets the user determine value on edit.</summary>
        protected internal System.Windows.DependencyProperty BindingTarget { get; set; }

        /// <summary>Gets or sets the <see cref="System.Windows.Data.Binding" /> of the IsReadOnly property.</summary>
        public System.Windows.Data.Binding IsReadOnlyBinding
        {
            get
            {
                return this.isReadOnlyBinding;
            }
            set
            {
                // The cached accessors were compiled from the previous binding's path, so they are
                // dropped only when a different binding instance is assigned.
                if (this.isReadOnlyBinding != value)
                {
                    this.isReadOnlyBinding = value;
                    this.IsReadOnlyAccessFuncs.Clear();
                }
            }
        }

        internal void InvalidateParentGridReadOnlyAccesFunc()
        {
            // Drops the accessors compiled from the grid's IsReadOnlyBinding, so the next lookup
            // compiles against the grid's current binding.
            this.ParentGridReadOnlyAccessFuncs.Clear();
        }

        internal System.Collections.Generic.Dictionary<System.Type, System.Func<object, object>> ParentGridReadOnlyAccessFuncs
        {
            get
            {
                if (this.parentGridReadOnlyAccessFuncs == null)
                {
                    this.parentGridReadOnlyAccessFuncs = new System.Collections.Generic.Dictionary<System.Type, System.Func<object, object>>();
                }
                return this.parentGridReadOnlyAccessFuncs;
            }
        }

        /// <summary>
        /// Compiles and caches an accessor per item runtime type from the grid's IsReadOnlyBinding.
        /// When the grid has no binding, null is cached, so a binding set on the grid later is seen
        /// only after this cache is cleared.
        /// </summary>
        internal System.Func<object, object> GetParentGridReadOnlyAccessFuncByType(System.Type itemType)
        {
            System.Func<object, object> resultAccessFunc;
            if (!this.ParentGridReadOnlyAccessFuncs.TryGetValue(itemType, out resultAccessFunc))
            {
                resultAccessFunc = InitializeIsReadOnlyMemberAccessFunc(this.DataControl != null ? this.DataControl.IsReadOnlyBinding : null, itemType);
                this.ParentGridReadOnlyAccessFuncs.Add(itemType, resultAccessFunc);
            }
            return resultAccessFunc;
        }

        internal System.Collections.Generic.Dictionary<System.Type, System.Func<object, object>> IsReadOnlyAccessFuncs
        {
            get
            {
                if (this.isReadOnlyAccessFuncs == null)
                {
                    this.isReadOnlyAccessFuncs = new System.Collections.Generic.Dictionary<System.Type, System.Func<object, object>>();
                }
                return this.isReadOnlyAccessFuncs;
            }
        }

        /// <summary>
        /// Same per-type caching as the grid version, but compiled from this column's
        /// IsReadOnlyBinding and cleared by its setter.
        /// </summary>
        internal System.Func<object, object> GetIsReadOnlyAccessFuncByType(System.Type itemType)
        {
            System.Func<object, object> resultAccessFunc;
            if (!this.IsReadOnlyAccessFuncs.TryGetValue(itemType, out resultAccessFunc))
            {
                resultAccessFunc = InitializeIsReadOnlyMemberAccessFunc(this.IsReadOnlyBinding, itemType);
                this.IsReadOnlyAccessFuncs.Add(itemType, resultAccessFunc);
            }
            return resultAccessFunc;
        }

        /// <summary>
        /// The accessor is compiled with object as its result type, so values come back boxed, and
        /// callers check bool compatibility before unboxing. A null binding gives a null accessor.
        /// </summary>
        private static System.Func<object, object> InitializeIsReadOnlyMemberAccessFunc(Binding readOnlyBinding, Type itemType)
        {
            if (readOnlyBinding != null)
            {
                Type columnType = typeof(object);
                return readOnlyBinding.CreateMemberAccessFunc(itemType, columnType);
            }
            return null;
        }

        /// <summary>
        /// The grid-level read-only binding is checked first, and a true result stops there.
        /// Otherwise the column-level binding decides. Null results and results not compatible with
        /// bool count as false. For example, if the grid binding yields false and the column
        /// binding yields true, the item is read-only. A null item is never read-only.
        /// </summary>
        private bool EvaluateIsReadOnlyState(object item)
        {
            bool isReadOnly = false;
            if (item != null)
            {
                var gridIsReadOnlyFunc = this.GetParentGridReadOnlyAccessFuncByType(item.GetType());
                if (gridIsReadOnlyFunc != null)
                {
                    object isReadOnlyObj = gridIsReadOnlyFunc.Invoke(item);
                    if (isReadOnlyObj != null && isReadOnlyObj.GetType().IsCompatibleWith(typeof(bool)))
                    {
                        isReadOnly = (bool)isReadOnlyObj;
                    }
                }
            }
            if (isReadOnly)
            {
                return isReadOnly;
            }
            if (item != null)
            {
                var isReadOnlyAccessFunc = this.GetIsReadOnlyAccessFuncByType(item.GetType());
                if (isReadOnlyAccessFunc != null)
                {
                    object isReadOnlyObj = isReadOnlyAccessFunc.Invoke(item);
                    if (isReadOnlyObj != null && isReadOnlyObj.GetType().IsCompatibleWith(typeof(bool)))
                    {
                        isReadOnly = (bool)isReadOnlyObj;
                    }
                }
            }
            return isReadOnly;
        }

        /// <exclude/>
        public override bool CanEdit(object item)
        {
            // A read-only item or a read-only column refuses edits first. Otherwise the property
            // metadata decides, and isNewItem tells it whether the item is the grid's pending
            // add-item. For example, a property editable only on insert can be edited on a new row
            // but not on an existing one. Without property info, editing is allowed.
            var gridItemIsReadOnly = this.EvaluateIsReadOnlyState(item);
            if (gridItemIsReadOnly)
            {
                return !gridItemIsReadOnly;
            }
            if (IsColumnReadOnly())
            {
                return false;
            }
            if (this.ItemPropertyInfo != null)
            {
                bool isNewItem = false;
                if (this.DataControl != null && this.DataControl.Items != null)
                {
                    isNewItem = item == this.DataControl.Items.CurrentAddItem;
                }
                return this.ItemPropertyInfo.IsEditable(isNewItem);
            }
            return true;
        }


        internal System.Type DynamicType { get; set; }

        /// <summary>
        /// Get or set the data type of the property (column) to which this GridViewColumn is bound.
        /// </summary>
        public virtual System.Type DataType
        {
            get
            {
                return (System.Type)this.GetValue(DataTypeProperty);
            }
            set
            {
                this.SetValue(DataTypeProperty, value);
            }
        }

        private static void OnDataTypeChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The compiled member-access and display functions were built for the old DataType, so
            // they are discarded before anything reads them. Aggregates still missing a
            // SourceFieldType then receive the new type.
            GridViewBoundColumnBase column = (GridViewBoundColumnBase)d;
            column.InvalidateMemberAccessFunc();
            column.SetDataTypeToAggregateFunctionsIfNeeded();
            column.OnPropertyChanged("DataType");
            column.NotifyDataOwnerPropertyChanged("EffectiveFilteringType", UpdateTarget.ColumnHeaders);
            OnNotifyColumnHeaderPropertyChanged(d, e);

            // Field filters are hidden for boolean filtering types. This callback only turns them
            // off. It does not turn them back on when the type later changes to something else.
            if (column.EffectiveFilteringType == typeof(bool) || column.EffectiveFilteringType == typeof(bool?))
            {
                column.ShowFieldFilters = false;
            }
        }

        /// <summary>
        /// Gets or sets the format string which will be applied to the string representation of the <see cref="DataMemberBinding"/> value.
        /// </summary>
        public string DataFormatString
        {
            get
            {
                return (string)this.GetValue(DataFormatStringProperty);
            }
            set
            {
                this.SetValue(DataFormatStringProperty, value);
            }
        }

        private static void OnDataFormatStringChanged(System.Windows.DependencyObject d, System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // DataFormatString is baked into DisplayBinding's StringFormat and into the filtering
            // display function, so both are dropped and rebuilt lazily. The display value function
            // is reset only when DataType is known.
            GridViewBoundColumnBase boundColumn = d as GridViewBoundColumnBase;
            if (boundColumn != null)
            {
                boundColumn.displayBinding = null;
                boundColumn.filteringDisplayFuncCache = null;
                if (boundColumn.DataType != null)
                {
                    boundColumn.InvalidateDisplayValueFunc();
                }
                OnNotifyCellPropertyChanged(d, e);
                boundColumn.OnPropertyChanged("DataFormatString");
            }
        }

        private void InvalidateMemberAccessFunc()
        {
            // The display value function wraps the member-access function, so clearing the latter
            // without the former would leave a function built on the old accessor.
            this.memberAccessFunc = null;
            this.InvalidateDisplayValueFunc();
        }

        /// <summary>
        /// Gets or sets the <see cref="System.Windows.Data.Binding"/> to the source property
        /// which will be used to determine the material value of the corresponding cells.
        /// </summary>
        public virtual System.Windows.Data.Binding DataMemberBinding
        {
            get
            {
                // When nothing was assigned, a binding is derived from UniqueName. Any failure is
                // swallowed and leaves null, so the attempt repeats on every read.
                if (this.dataMemberBinding == null && this.UniqueName != null)
                {
                    try
                    {
                        this.dataMemberBinding = new Binding(this.GetPropertyPathByUniqueName());
                    }
                    catch (Exception)
                    {
                    }
                }
                return this.dataMemberBinding;
            }
            set
            {
                // Compared by reference. A new binding clears DisplayBinding and the filter cache,
                // which were built from the old one. For example, assigning a binding with the
                // path Customer.Name to a column without a UniqueName sets UniqueName to
                // "Customer.Name".
                if (this.dataMemberBinding != value)
                {
                    this.dataMemberBinding = value;
                    this.displayBinding = null;
                    this.filteringDisplayFuncCache = null;
                    if (this.UniqueName == null && value != null && value.Path != null && value.Path.Path != this.UniqueName)
                    {
                        this.UniqueName = value.Path.Path;
                    }
                    // Listeners are told first, then OnDataMemberBindingChanged refreshes property
                    // info and drops the compiled accessor, and only after that are cells asked to
                    // update. This way, the cells read the rebuilt state.
                    this.OnPropertyChanged("DataMemberBinding");
                    this.OnDataMemberBindingChanged();
                    this.NotifyDataOwnerPropertyChanged("DataMemberBinding", UpdateTarget.Cells);
                }
            }
        }

        /// <summary>
        /// Cached binding used for display, built by the DisplayBinding getter. It is reset when
        /// DataMemberBinding or DataFormatString changes.
        /// </summary>
        private System.Windows.Data.Binding displayBinding;

        internal System.Windows.Data.Binding DisplayBinding
        {
            get
            {
                // Built once from CloneBinding of DataMemberBinding, using the effective
                // validation mode, and then decorated. A later change to the validation mode takes
                // effect only after displayBinding is reset.
                if (this.displayBinding == null)
                {
                    if (this.DataMemberBinding != null)
                    {
                        this.displayBinding = DataMemberBinding.CloneBinding(this.GetEffectiveValidationMode());
                        // The filtering display function is built from DisplayBinding, so it must
                        // be rebuilt whenever a new DisplayBinding is made.
                        this.filteringDisplayFuncCache = null;
                    }
                    if (this.displayBinding == null)
                    {
                        return null;
                    }
                    if (this.ItemPropertyInfo != null)
                    {
                        // Metadata supplies the null text only when the binding has no
                        // TargetNullValue of its own.
                        if (this.displayBinding.TargetNullValue == null || this.displayBinding.TargetNullValue == System.Windows.DependencyProperty.UnsetValue)
                        {
                            DisplayFormatAttribute displayFormatAttr = this.ItemPropertyInfo.GetAttribute<DisplayFormatAttribute>();
                            if (displayFormatAttr != null)
                            {
                                this.displayBinding.TargetNullValue = displayFormatAttr.NullDisplayText;
                            }
                        }
                    }
                    // A converter from TypeConverterAttribute is used only when the binding has no
                    // converter.
                    if (this.displayBinding.Converter == null)
                    {
                        TypeConverter converter = this.GetPropertyDescriptorConverter();
                        if (converter != null)
                        {
                            this.displayBinding.Converter = new TypeConverterWrapper(converter);
                        }
                    }
                    // A non-empty DataFormatString overrides any StringFormat the binding carried.
                    // For example, "{0:N2}" shows 3.14159 as "3.14" under an English culture.
                    if (!string.IsNullOrEmpty(this.DataFormatString))
                    {
                        this.displayBinding.StringFormat = this.DataFormatString;
                    }
                    // A ConverterCulture already set on the binding is kept. Otherwise the culture
                    // comes from GetEffectiveCulture with the owning grid.
                    if (this.displayBinding.ConverterCulture == null)
                    {
                        this.displayBinding.ConverterCulture = this.DataMemberBinding.GetEffectiveCulture(this.DataControl);
                    }
                }
                return this.displayBinding;
            }
        }

        /// <summary>
        /// Looks for a TypeConverterAttribute on the bound property first, then on DataType,
        /// including inherited ones. Even when an attribute is found, a converter is returned only
        /// if the property's descriptor is a PropertyDescriptor, and that descriptor's Converter is
        /// what is returned. Without ItemPropertyInfo the result is null.
        /// </summary>
        internal System.ComponentModel.TypeConverter GetPropertyDescriptorConverter()
        {
            TypeConverter converter = null;
            TypeConverterAttribute typeConverterAttr = null;
            if (this.ItemPropertyInfo != null)
            {
                var attributes = this.ItemPropertyInfo.GetAttributes<TypeConverterAttribute>();
                if (attributes.Count() > 0)
                {
                    typeConverterAttr = attributes.First();
                }
            }
            if (typeConverterAttr == null && this.DataType != null)
            {
                typeConverterAttr = this.DataType.GetCustomAttribute<TypeConverterAttribute>(true);
            }
            if (typeConverterAttr != null && !string.IsNullOrEmpty(typeConverterAttr.ConverterTypeName) && this.ItemPropertyInfo != null)
            {
                PropertyDescriptor descriptor = this.ItemPropertyInfo.Descriptor as PropertyDescriptor;
                if (descriptor != null)
                {
                    converter = descriptor.Converter;
                }
            }
            return converter;
        }

        /// <filter-exclude/>
        protected virtual void OnDataMemberBindingChanged()
        {
            // Property metadata is re-resolved only when the column has an owner whose items can
            // be inspected. The member-access function is dropped in either case.
            if (this.DataControl != null)
            {
                this.RefreshDataRelatedProperties();
            }
            this.InvalidateMemberAccessFunc();
        }

        /// <summary>
        /// Determines whether the sorting on the current column can be applied.
        /// </summary>
        public override bool CanSort()
        {
            // Custom sorting and sortable dynamic columns are accepted outright. Otherwise the
            // base check must pass, and the type of the effective sort member must be sortable.
            // For example, with no SortMemberPath, the sort member is the data member itself and
            // its type is DataType.
            if (this.IsCustomSortingEnabled)
            {
                return true;
            }
            if (this.IsBoundToDynamicType() && this.IsSortable)
            {
                return true;
            }
            bool result = base.CanSort();
            if (!result)
            {
                return false;
            }
            Type type = this.GetEffectivePropertyType(this.EffectiveSortMemberPath);
            return type != null && type.CanSort();
        }

        internal Type GetEffectivePropertyType(string propertyName)
        {
            // An empty name or this column's own member resolves to DataType. Another member is
            // looked up first among the grid's columns, then among the item properties. If both
            // fail, the result falls back to DataType.
            Type propertyType = this.DataType;

            if (!string.IsNullOrEmpty(propertyName) && propertyName != this.GetDataMemberName())
            {
                Type foundType;
                if (this.TryGetPropertyTypeFromColumn(propertyName, out foundType))
                {
                    return foundType;
                }
                else if (this.TryGetPropertyTypeFromItemProperties(propertyName, out foundType))
                {
                    return foundType;
                }
            }

            return propertyType;
        }

        private bool TryGetPropertyTypeFromColumn(string propertyName, out Type propertyType)
        {
            propertyType = null;
            if (this.DataControl == null)
            {
                return false;
            }

            // Only the first column bound to that member is considered. If that column has no
            // DataType, the lookup fails even if a later column bound to the same member has one.
            var correspondingColumn = this.DataControl.Columns.OfType<GridViewBoundColumnBase>().FirstOrDefault(c => c.GetDataMemberName() == propertyName);
            if (correspondingColumn != null && correspondingColumn.DataType != null)
            {
                propertyType = correspondingColumn.DataType;
                return true;
            }

            return false;
        }

        private bool TryGetPropertyTypeFromItemProperties(string propertyName, out Type propertyType)
        {
            propertyType = null;
            if (this.DataControl == null || this.DataControl.Items.ItemProperties == null)
            {
                return false;
            }

            var itemProperties = this.DataControl.Items.ItemProperties;
            // The grid's item properties are matched by exact name first. If none matches,
            // ItemPropertyInfoHelper searches ItemType for the name.
            var itemProperty = itemProperties.Where(i => i.Name == propertyName).FirstOrDefault();
            if (itemProperty != null)
            {
                propertyType = itemProperty.PropertyType;
            }
            else
            {
                itemProperty = ItemPropertyInfoHelper.GetItemProperty(propertyName, this.ItemType);
                if (itemProperty != null)
                {
                    propertyType = itemProperty.PropertyType;
                }
            }

            if (propertyType != null)
            {
                return true;
            }

            return false;
        }

        internal override string EffectiveSortMemberPath
        {
            get
            {
                // Sorting defaults to the data member when no SortMemberPath is given.
                if (string.IsNullOrEmpty(this.SortMemberPath))
                {
                    return this.GetDataMemberName();
                }
                return this.SortMemberPath;
            }
        }

        internal override Type EffectiveSortMemberType
        {
            get
            {
                return this.GetEffectivePropertyType(this.EffectiveSortMemberPath);
            }
        }

        internal override string EffectiveGroupMemberPath
        {
            get
            {
                // Grouping uses GroupMemberPath when set, else the data member.
                if (!string.IsNullOrEmpty(this.GroupMemberPath))
                {
                    return this.GroupMemberPath;
                }
                return this.GetDataMemberName();
            }
        }

        internal override Type EffectiveGroupMemberType
        {
            get
            {
                return this.GetEffectivePropertyType(this.EffectiveGroupMemberPath);
            }
        }

        /// <summary>
        /// Determines whether the grouping on the current column can be applied.
        /// </summary>
        public override bool CanGroup()
        {
            // Groupable dynamic columns are accepted outright. Otherwise the type behind
            // GroupMemberPath is resolved, with an empty path meaning DataType, and it must
            // support grouping.
            if (this.IsBoundToDynamicType() && this.IsGroupable)
            {
                return true;
            }
            var groupingPropertyType = GetEffectivePropertyType(this.GroupMemberPath);
            return groupingPropertyType != null && this.IsGroupable && groupingPropertyType.CanGroup();
        }

        internal override string EffectiveGroupHeaderFormatString
        {
            get
            {
                // The header format is chosen in this priority: GroupHeaderFormatString, then the
                // binding's StringFormat, then DataFormatString, then "{0}". For example, a column
                // with only DataFormatString "{0:C}" formats group headers as currency.
                if (!string.IsNullOrEmpty(this.GroupHeaderFormatString))
                {
                    return this.GroupHeaderFormatString;
                }
                if (this.DataMemberBinding != null && !string.IsNullOrEmpty(this.DataMemberBinding.StringFormat))
                {
                    return this.DataMemberBinding.StringFormat;
                }
                if (!string.IsNullOrEmpty(this.DataFormatString))
                {
                    return this.DataFormatString;
                }

                return "{0}";
            }
        }

        /// <summary>
        /// One-item cache of the last item and its display value. Both are held through weak
        /// references, so the cache never keeps a data item or its value alive.
        /// </summary>
        private WeakReference oldItemReference = new WeakReference(null);
        private WeakReference oldValueReference = new WeakReference(null);
        /// <summary>
        /// Compiled accessor from an item to the bound member's value, built lazily by
        /// MemberAccessFunc and reset by InvalidateMemberAccessFunc.
        /// </summary>
        private System.Func<object, object> memberAccessFunc;

        private object OldItemReference
        {
            get
            {
                return this.oldItemReference.Target;
            }
            set
            {
                // Each assignment wraps the value in a new WeakReference. Reading Target returns
                // null once the object has been collected.
                this.oldItemReference = new WeakReference(value);
            }
        }

        private object OldValueReference
        {
            get
            {
                return this.oldValueReference.Target;
            }
            set
            {
                this.oldValueReference = new WeakReference(value);
            }
        }

        internal virtual object PrepareValue(object value)
        {
            // Identity hook that supplies the input of the filtering display function. Derived
            // columns can override it to adjust values before formatting.
            return value;
        }

        /// <summary>
        /// In the descendants, retrieve the material value for the control, which will have this column.
        /// </summary>
        /// <param name="item">Current item, corresponding to the control, which will have this column.</param>
        /// <returns></returns>
        protected internal virtual object GetCellContent(object item)
        {
            try
            {
                // Binding-based reading is used for concrete item types, through the binding when
                // there is one and through the member name otherwise.
                if (this.ShouldUseBinding && this.ItemType != typeof(object) && item != null)
                {
                    if (this.DataMemberBinding != null)
                    {
                        return ObjectDataBinder.GetValue(item, this.DataMemberBinding);
                    }
                    return ObjectDataBinder.GetValue(item, this.GetDataMemberName());
                }

                if (item != null && this.ItemType != null && this.ItemType != typeof(object))
                {
                    // Items whose type is a base or derived type of ItemType share the compiled
                    // display function. Unrelated types fall through to the generic lookup below.
                    if (item.GetType().IsAssignableFrom(this.ItemType) || this.ItemType.IsAssignableFrom(item.GetType()))
                    {
                        // When DisplayValueFunc is null, the cached OldValueReference target is
                        // returned as it stands.
                        object displayValue = this.OldValueReference;
                        if (this.DisplayValueFunc != null)
                        {
                            // The value is recomputed when a different item, compared by
                            // reference, is asked for, or when the cached value has been
                            // collected. A null display value is stored as WeakReference(null),
                            // whose IsAlive is false, so null results are recomputed on every
                            // call.
                            if (item != this.OldItemReference || !this.oldValueReference.IsAlive)
                            {
                                displayValue = this.DisplayValueFunc.Invoke(item);
                                this.OldValueReference = displayValue;
                                this.OldItemReference = item;
                            }
                        }
                        return displayValue;
                    }
                }

                // Export markers reach this point when the item checks above do not apply, and
                // they return the header or footer instead of item data.
                if (item is ExportElement)
                {
                    ExportElement exportParameter = (ExportElement)item;
                    if (exportParameter == ExportElement.HeaderCell)
                    {
                        return this.Header;
                    }
                    if (exportParameter == ExportElement.FooterCell)
                    {
                        return this.Footer;
                    }
                }
                return ObjectDataBinder.GetValue(item, this.GetDataMemberName());
            }
            catch
            {
                // Any failure records KeyedCollection.NullValue as the cached value for this item
                // and returns null to the caller.
                this.OldValueReference = KeyedCollection.NullValue;
                this.OldItemReference = item;
                return null;
            }
        }

        internal void ClearOldItemReference(object item)
        {
            // Passing null always clears. Otherwise the cached item is cleared only when it is the
            // item given. Afterwards OldItemReference no longer matches any data item, so the next
            // read recomputes.
            if (item == null || this.OldItemReference == item)
            {
                this.OldItemReference = new WeakReference(null);
            }
        }

        internal void ClearOldItemReference()
        {
            this.ClearOldItemReference(null);
        }

        private System.Func<object, object> displayValueFunc;

        internal System.Func<object, object> DisplayValueFunc
        {
            get
            {
                // Stays null, and is retried on each read, while DisplayBinding or
                // MemberAccessFunc cannot be built yet.
                if (this.displayValueFunc == null)
                {
                    this.InitializeDisplayValueFunc();
                }
                return this.displayValueFunc;
            }
        }

        private void InitializeDisplayValueFunc()
        {
            if (this.DisplayBinding == null || this.MemberAccessFunc == null)
            {
                return;
            }
            // Combines the member access with the binding's converter and string format, so the
            // cached cell value matches what a live binding would display.
            this.displayValueFunc = BindingToExpressionHelper.ApplyBindingConverterAndStringFormat(this.DisplayBinding, this.MemberAccessFunc);
        }

        private void InvalidateDisplayValueFunc()
        {
            this.displayValueFunc = null;
        }


        /// <summary>
        /// Retrieves the material value, which corresponds to a <param name="item"/>.
        /// </summary>
        /// <param name="item">The data item for which to retrieve the value, which corresponds to it.</param>
        /// <returns></returns>
        public object GetValueForItem(object item)
        {
            // Public entry point with the same result as GetCellContent, including its caching and
            // its null on failure.
            return this.GetCellContent(item);
        }

        internal void ClearCachedValue()
        {
            // Drops both the cached item and the cached value, so the next GetCellContent call
            // recomputes.
            this.OldValueReference = new WeakReference(null);
            this.oldItemReference = new WeakReference(null);
        }

        /// <summary>
        /// The value first goes back through the binding converter. A resulting string is then
        /// parsed to DataType using DataFormatString, for example a pasted "42" into an int column.
        /// Any exception is swallowed and leaves the item unchanged. Without an item or property
        /// info, nothing happens.
        /// </summary>
        internal virtual void SetPropertyValue(object item, object propertyValue)
        {
            if (item != null && this.ItemPropertyInfo != null)
            {
                try
                {
                    propertyValue = ApplyConvertBack(propertyValue);
                    string stringValue = propertyValue as string;
                    if (stringValue != null && this.DataType != typeof(string))
                    {
                        propertyValue = Telerik.Windows.Controls.GridView.Clipboard.StringToObjectConverter.Convert(stringValue, this.DataFormatString, this.DataType);
                    }
                    this.ItemPropertyInfo.SetValue(item, propertyValue);
                }
                catch
                {
                }
            }
        }

        private object ApplyConvertBack(object propertyValue)
        {
            if (this.DataMemberBinding != null && this.DataMemberBinding.Converter != null)
            {
                // ConvertBack is asked for object rather than DataType, and uses the binding's
                // culture, falling back to the current culture.
                return this.DataMemberBinding.Converter.ConvertBack(propertyValue, typeof(object), this.DataMemberBinding.ConverterParameter, this.DataMemberBinding.ConverterCulture ?? System.Globalization.CultureInfo.CurrentCulture);
            }
            return propertyValue;
        }

        /// <summary>
        /// Resolved metadata for the bound member. It is null when the member could not be found.
        /// </summary>
        private ItemPropertyInfo itemPropertyInfo;
        /// <summary>
        /// Set before or while resolving, so a failed lookup is not repeated on every read.
        /// OnOwnerChanged clears it so the member is resolved again against the new owner.
        /// </summary>
        private bool hasAttemptedToInitializeItemPropertyInfo;
        /// <summary>
        /// Cached on the first validation call. It is computed from whichever property is validated
        /// first and then reused for every property name asked later.
        /// </summary>
        private bool? hasDataAnnotationAttributes;

        internal ItemPropertyInfo ItemPropertyInfo
        {
            get
            {
                if (!hasAttemptedToInitializeItemPropertyInfo)
                {
                    this.InitializeItemPropertyInfo();
                }
                return this.itemPropertyInfo;
            }
            // Assigning property info also marks it resolved and applies its defaults immediately,
            // overwriting nothing the column already has, except DataFormatString.
            set
            {
                this.itemPropertyInfo = value;
                this.hasAttemptedToInitializeItemPropertyInfo = true;
                this.ApplyItemPropertyInfoProperties();
            }
        }

        internal override void RefreshDataRelatedProperties()
        {
            // The filter cache is cleared and the property info re-resolved before the base
            // refresh, so the base refresh sees current metadata.
            this.filteringDisplayFuncCache = null;
            this.InitializeItemPropertyInfo();
            base.RefreshDataRelatedProperties();
        }

        private void InitializeItemPropertyInfo()
        {
            // The flag is set before resolving. ApplyItemPropertyInfoProperties reads Header,
            // whose getter reads ItemPropertyInfo again, and the flag stops that read from
            // starting another initialization.
            this.hasAttemptedToInitializeItemPropertyInfo = true;
            if (this.TryInitializeItemPropertyInfo())
            {
                this.ApplyItemPropertyInfoProperties();
                // The compiled accessor depends on DataType, which the defaults may have just
                // filled in, so it is discarded after applying them.
                this.InvalidateMemberAccessFunc();
            }
        }

        private bool TryInitializeItemPropertyInfo()
        {
            string name = this.GetDataMemberName();
            this.itemPropertyInfo = this.GetItemPropertyInfo(name);
            // The lookup replaces any earlier value, so a failed lookup leaves itemPropertyInfo
            // null.
            return !(this.itemPropertyInfo == null);
        }

        private void ApplyItemPropertyInfoProperties()
        {
            // Only missing values are filled from metadata. UniqueName, Header, DataType and
            // IsReadOnly keep any value already set. For example, a property UnitPrice with the
            // display name "Unit price" gets the header "Unit price", and one without a display
            // name gets the header "UnitPrice".
            if (string.IsNullOrEmpty(this.UniqueName))
            {
                this.UniqueName = this.ItemPropertyInfo.Name;
            }
            if (this.Header == null)
            {
                string displayName = this.ItemPropertyInfo.DisplayName();
                this.Header = string.IsNullOrEmpty(displayName) ? this.ItemPropertyInfo.Name : displayName;
            }
            if (this.DataType == null)
            {
                this.DataType = this.ItemPropertyInfo.Type();
            }
            // A read-only property makes the column read-only unless IsReadOnly was set locally on
            // the column or on the grid.
            if (this.ItemPropertyInfo.IsReadOnly() && !this.IsReadOnlySetByUser())
            {
                this.IsReadOnly = true;
            }
            string formatString = this.ItemPropertyInfo.DataFormatString();
            // Unlike the fields above, a non-empty metadata format string replaces any
            // DataFormatString already on the column.
            if (!string.IsNullOrEmpty(formatString))
            {
                this.DataFormatString = formatString;
            }
        }

        internal bool IsReadOnlySetByUser()
        {
            // A local IsReadOnly value on the owning grid counts as a user choice for every
            // column, even when the column itself has none.
            if (this.DataControl != null && this.DataControl.ReadLocalValue(GridViewDataControl.IsReadOnlyProperty) != DependencyProperty.UnsetValue)
            {
                return true;
            }
            return this.ReadLocalValue(GridViewColumn.IsReadOnlyProperty) != DependencyProperty.UnsetValue;
        }

        /// <exclude/>
        internal override void OnOwnerChanged(Telerik.Windows.Controls.GridView.GridViewDataControl oldOwner, Telerik.Windows.Controls.GridView.GridViewDataControl newOwner)
        {
            base.OnOwnerChanged(oldOwner, newOwner);
            // Property info is re-resolved lazily against the new owner's items on the next
            // access.
            this.hasAttemptedToInitializeItemPropertyInfo = false;
        }

        /// <summary>
        /// In the descendants, get the current value of the editor control.
        /// </summary>
        /// <param name="editor">The editor control for which to get the new value.</param>
        /// <returns>Current value of the <param name="editor" /></returns>
        public virtual object GetNewValueFromEditor(object editor)
        {
            // With a BindingTarget, the edited value is read straight from that property of the
            // editor. Otherwise the DataType's default value is returned, or null when DataType is
            // unknown.
            if (this.BindingTarget != null)
            {
                System.Windows.DependencyObject controlBeingEdited = editor as System.Windows.DependencyObject;
                if (controlBeingEdited != null)
                {
                    return controlBeingEdited.GetValue(this.BindingTarget);
                }
            }
            if (this.DataType == null)
            {
                return null;
            }
            return this.DataType.DefaultValue();
        }

        internal bool HasErrors(object editor)
        {
            // With a BindingTarget, only the editor's own Validation.HasError is consulted, and
            // the editor is expected to be a UIElement. Otherwise every descendant Control is
            // checked, and the editor element itself is not.
            if (this.BindingTarget != null && editor != null)
            {
                return (bool)((System.Windows.UIElement)editor).GetValue(System.Windows.Controls.Validation.HasErrorProperty);
            }
            System.Windows.FrameworkElement frameworkElement = editor as System.Windows.FrameworkElement;
            if (frameworkElement != null)
            {
                List<System.Windows.Controls.Control> hostedControls = frameworkElement.ChildrenOfType<System.Windows.Controls.Control>().ToList();
                foreach (System.Windows.Controls.Control hostedControl in hostedControls)
                {
                    if ((bool)hostedControl.GetValue(System.Windows.Controls.Validation.HasErrorProperty))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <exclude/>
        public virtual System.Collections.Generic.IList<string> UpdateSourceWithEditorValue(Telerik.Windows.Controls.GridView.GridViewCell gridViewCell)
        {
            // Errors from all strategies are collected as strings. An empty list is returned as
            // null, so callers test for null rather than for an empty list.
            List<string> errors = new List<string>();

            // A null editor content skips all updates and yields null.
            System.Windows.DependencyObject dependencyObject = (System.Windows.DependencyObject)gridViewCell.EditorPresenter.Content;
            if (dependencyObject != null)
            {
                // Dynamic items may gain members only after the column was created, so property
                // info is resolved again here when it is still missing.
                if (this.ItemType != null && this.ItemType.IsDynamic() && this.ItemPropertyInfo == null)
                {
                    this.InitializeItemPropertyInfo();
                }
                if (this.ItemType != null && this.ItemType.IsDynamic() && this.ItemPropertyInfo != null)
                {
                    object value;
                    // The cell's converted value is preferred. When conversion fails, the raw
                    // editor value is written instead.
                    if (!gridViewCell.TryConvertValueFromEditor(out value))
                    {
                        value = gridViewCell.GetNewValueFromEditor();
                    }
                    try
                    {
                        this.ItemPropertyInfo.SetValue(gridViewCell.DataContext, value);
                    }
                    catch (System.Exception ex)
                    {
                        errors.Add(ex.Message);
                    }
                }
                else if (this.BindingTarget != null)
                {
                    // Only the binding on BindingTarget is pushed. Any other bindings inside the
                    // editor are not updated on this path.
                    System.Windows.Data.BindingExpression be = dependencyObject.ReadLocalValue(this.BindingTarget) as System.Windows.Data.BindingExpression;
                    errors.AddRange(UpdateBindingBaseSource(be, dependencyObject));
                }
                else
                {
                    Dictionary<System.Windows.Data.BindingExpression, System.Windows.Controls.Control> expressionDictionary = GridViewBoundColumnBase.GetBindingExpressions(dependencyObject as System.Windows.FrameworkElement, gridViewCell.DataContext);
                    foreach (KeyValuePair<System.Windows.Data.BindingExpression, System.Windows.Controls.Control> item in expressionDictionary)
                    {
                        errors.AddRange(UpdateBindingBaseSource(item.Key, item.Value));
                    }
                }
            }
            return errors.Count > 0 ? errors : null;
        }

        /// <summary>
        /// Maps each binding expression found in the editor to the control that owns it, so
        /// validation errors can be read from the right element after UpdateSource.
        /// </summary>
        private static Dictionary<System.Windows.Data.BindingExpression, System.Windows.Controls.Control> GetBindingExpressions(System.Windows.FrameworkElement editor, object dataItem)
        {
            Dictionary<System.Windows.Data.BindingExpression, System.Windows.Controls.Control> dictionary = new Dictionary<System.Windows.Data.BindingExpression, System.Windows.Controls.Control>();
            if (editor != null)
            {
                List<System.Windows.Data.BindingExpression> exps = new List<System.Windows.Data.BindingExpression>();
                System.Windows.Controls.Control editorControl = editor as System.Windows.Controls.Control;
                if (editorControl != null)
                {
                    exps = editor.GetBindingExpressionFromSingleElement(editor.DataContext, dataItem, true);
                    foreach (var e in exps)
                    {
                        dictionary.Add(e, editorControl);
                    }
                }
                List<System.Windows.Controls.Control> editorChildList = editor.ChildrenOfType<System.Windows.Controls.Control>().ToList();
                // Children are scanned when the editor hosts more than one control, or when the
                // editor is not a control itself (a panel), whose own bindings are not collected
                // above. A single child of a control editor is covered by the editor's own bindings.
                if (editorChildList.Count > 1 || editorControl == null)
                {
                    foreach (System.Windows.Controls.Control editorChild in editorChildList)
                    {
                        // A child without its own DataContext is searched against the row's data
                        // item.
                        exps = editorChild.GetBindingExpressionFromSingleElement(editorChild.DataContext ?? dataItem, dataItem, true);
                        foreach (var e in exps)
                        {
                            dictionary.Add(e, editorChild);
                        }
                    }
                }                
            }

            return dictionary;
        }

        /// <summary>
        /// Pushes the target value to the source, then reports every validation error on the
        /// element as text. An exception from UpdateSource becomes its message. A null expression
        /// yields an empty list.
        /// </summary>
        private static List<string> UpdateBindingBaseSource(System.Windows.Data.BindingExpression bindingBase, System.Windows.DependencyObject source)
        {
            List<string> errors = new List<string>();
            if (bindingBase != null)
            {
                try
                {
                    bindingBase.UpdateSource();
                    foreach (System.Windows.Controls.ValidationError validationError in System.Windows.Controls.Validation.GetErrors(source))
                    {
                        errors.Add(validationError.ErrorContent.ToString());
                    }
                }
                catch (System.Exception ex)
                {
                    errors.Add(ex.Message);
                }
            }
            return errors;
        }

        /// <summary>
        /// Merges errors from both IDataErrorInfo and INotifyDataErrorInfo, so an item implementing
        /// both reports the errors from each.
        /// </summary>
        internal static IEnumerable<string> GetDataErrorValidationErrors(object dataItem, string propertyName)
        {
            var validationErrors = new List<string>();
            IDataErrorInfo idataErrorInfo = dataItem as IDataErrorInfo;
            if (idataErrorInfo != null && idataErrorInfo.GetErrorsForProperty(propertyName) != null)
            {
                validationErrors.AddRange(idataErrorInfo.GetErrorsForProperty(propertyName));
            }
            System.ComponentModel.INotifyDataErrorInfo notifyDataErrorInfo = dataItem as System.ComponentModel.INotifyDataErrorInfo;
            if (notifyDataErrorInfo != null && notifyDataErrorInfo.GetErrorsForProperty(propertyName) != null)
            {
                validationErrors.AddRange(notifyDataErrorInfo.GetErrorsForProperty(propertyName));
            }
            return validationErrors;
        }

        internal IEnumerable<string> GetValidationErrors(object dataItem, string propertyName)
        {
            // A null item has nothing to validate.
            if (dataItem == null)
            {
                return Enumerable.Empty<string>();
            }

            var validationErrors = GetDataErrorValidationErrors(dataItem, propertyName).ToList();
            if (!string.IsNullOrEmpty(propertyName))
            {
                PropertyInfo propertyInfo = null;
                try
                {
                    // GetProperty throws AmbiguousMatchException when the type has more than one
                    // property with that name, for example one hidden with new in a derived class.
                    // In that case only the interface-based errors are returned.
                    propertyInfo = dataItem.GetType().GetProperty(propertyName);
                }
                catch (System.Reflection.AmbiguousMatchException)
                {
                    return validationErrors;
                }
                if (propertyInfo != null)
                {
                    if (!this.hasDataAnnotationAttributes.HasValue)
                    {
                        // Whether annotations exist is checked on the first property validated and
                        // then reused by this column for every later property name.
                        this.hasDataAnnotationAttributes = propertyInfo.GetCustomAttributes<ValidationAttribute>(true).IsNotEmpty();
                    }
                    if (this.hasDataAnnotationAttributes.HasValue && this.hasDataAnnotationAttributes.Value)
                    {
                        var context = dataItem != null ? new ValidationContext(dataItem, null, null) : null;
                        context.MemberName = propertyName;
                        var validationResultsList = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
                        var propertyValue = propertyInfo.GetValue(dataItem, null);
                        // The property's current value is checked against its
                        // ValidationAttributes. For example, a [Required] string property holding
                        // null adds that attribute's message to the list.
                        bool isValid = SafeValidator.TryValidateProperty(propertyValue, context, validationResultsList);
                        if (!isValid)
                        {
                            foreach (System.ComponentModel.DataAnnotations.ValidationResult validationResult in validationResultsList)
                            {
                                GridViewCellValidationResult result = GridViewCellValidationResult.FromDataAnnotationValidationResult(validationResult);
                                validationErrors.Add(result.ErrorMessage);
                            }
                        }
                    }
                }
            }
            return validationErrors;
        }

        internal Tuple<object, string> CreatePropertyInfoTuple(object dataItem)
        {
            object propertyOwner = null;
            string propertyName = this.GetDataMemberName();
            // For a path that is not simple, the PropertyPathDescriptor supplies the owner object
            // and property name to validate against. Any failure, or a null owner, falls back to
            // the data item with the data member name.
            if (!this.IsBoundPropertySimple() && this.ItemPropertyInfo != null)
            {
                var itemPropertyDescriptor = this.ItemPropertyInfo.Descriptor as Telerik.Windows.Data.PropertyPathDescriptor;
                if (itemPropertyDescriptor != null)
                {
                    try
                    {
                        propertyOwner = itemPropertyDescriptor.GetPropertyOwnerValue(dataItem);
                        propertyName = itemPropertyDescriptor.GetPropertyName();
                    }
                    catch (System.Exception)
                    {
                        propertyOwner = null;
                    }
                }
            }
            if (propertyOwner == null)
            {
                propertyOwner = dataItem;
            }
            return Tuple.Create(propertyOwner, propertyName);
        }

        /// <exclude/>
        public override object OnCopyingCellClipboardContent(object item)
        {
            // Copied content is the same value the cell displays through GetCellContent, including
            // formatting applied by the display function.
            return this.GetCellContent(item);
        }

        /// <exclude/>
        public override void OnPastingCellClipboardContent(object item, object value)
        {
            // Dynamic items receive the pasted value unconverted, and failures are ignored. Other
            // items go through SetPropertyValue's convert-back and string parsing.
            if (this.ItemType != null && this.ItemType.IsDynamic() && this.ItemPropertyInfo != null)
            {
                try
                {
                    this.ItemPropertyInfo.SetValue(item, value);
                }
                catch (System.Exception)
                {
                }
            }
            else
            {
                SetPropertyValue(item, value);
            }
        }

        /// <exclude/>
        internal override void OnIsVisibleChanged()
        {
            // A hidden column drops its cached item and value, so they are not kept and are
            // recomputed when it shows again.
            if (!this.IsVisible)
            {
                this.ClearCachedValue();
            }
            base.OnIsVisibleChanged();
        }

        /// <exclude/>
        /// <filter-exclude/>
        internal override void OnDataItemPropertyChanged(Telerik.Windows.Controls.GridView.GridViewCellBase affectedCell, string propertyName)
        {
            // A refresh happens when the changed property is this column's, when the name is empty
            // (meaning all properties changed), or when the item type is dynamic and names cannot
            // be matched reliably. Otherwise only a custom-styled column re-measures.
            if (this.IsBoundToProperty(propertyName) || string.IsNullOrEmpty(propertyName) || (this.ItemType != null && this.ItemType.IsDynamic()))
            {
                this.UpdateWidth();
                this.ClearCachedValue();
                affectedCell.UpdateCellValue();
            }
            else
            {
                if (this.HasCustomStyle)
                {
                    this.UpdateWidth();
                }
            }
        }

        internal void UpdateWidth()
        {
            // Width is toggled through another value because assigning the same value raises no
            // change. An Auto column goes SizeToCells then Auto. A SizeToCells column ends on
            // SizeToCells after passing through Auto. Fixed widths are not touched.
            if (this.Width.IsAuto)
            {
                this.Width = Telerik.Windows.Controls.GridViewLength.SizeToCells;
                this.Width = Telerik.Windows.Controls.GridViewLength.Auto;
            }
            else if (this.Width.IsSizeToCells)
            {
                this.Width = Telerik.Windows.Controls.GridViewLength.SizeToCells;
                this.Width = Telerik.Windows.Controls.GridViewLength.Auto;
                this.Width = Telerik.Windows.Controls.GridViewLength.SizeToCells;
            }
        }

        internal System.Func<object, object> MemberAccessFunc
        {
            get
            {
                // Stays null, and is retried on each read, while building is not possible.
                if (this.memberAccessFunc == null)
                {
                    this.InitializeMemberAccessFunc();
                }
                return this.memberAccessFunc;
            }
        }

        private void InitializeMemberAccessFunc()
        {
            if (this.DataControl != null)
            {
                DataView itemsSourceDataView = this.DataControl.ItemsSource as DataView;
                // An empty DataView leaves the accessor unbuilt. It stays null and is tried again
                // on a later read.
                if (itemsSourceDataView != null && itemsSourceDataView.Count == 0)
                {
                    return;
                }
            }
            if (this.DataMemberBinding == null || this.ItemType == null)
            {
                return;
            }
            // The accessor is compiled from the binding path for ItemType and DataType and wrapped
            // as an untyped function of object to object.
            System.Linq.Expressions.LambdaExpression memberAccessExpression = BindingToExpressionHelper.CreateDynamicMemberAccessLambdaExpression(this.DataMemberBinding, this.ItemType, this.DataType);
            if (memberAccessExpression != null)
            {
                this.memberAccessFunc = BindingToExpressionHelper.CreateUntypedMemberAccessFunc(memberAccessExpression);
            }
        }

        internal override string EffectiveFilterMemberPath
        {
            get
            {
                // Filtering defaults to the data member when no FilterMemberPath is given.
                if (string.IsNullOrEmpty(this.FilterMemberPath))
                {
                    return this.GetDataMemberName();
                }
                return base.EffectiveFilterMemberPath;
            }
        }

        internal override Type EffectiveFilteringType
        {
            get
            {
                // A filtering type from the base class wins, and DataType is the fallback.
                if (base.EffectiveFilteringType != null)
                {
                    return base.EffectiveFilteringType;
                }
                return this.DataType;
            }
        }

        /// <summary>
        /// Cached display function for filter values. It is reset when DataMemberBinding,
        /// DataFormatString or the data-related properties change, or when DisplayBinding is
        /// rebuilt.
        /// </summary>
        private Func<object, object> filteringDisplayFuncCache;

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <value>The filtering display function.</value>
        protected override System.Func<object, object> FilteringDisplayFunc
        {
            get
            {
                // Built only when no FilterMemberPath is set, because it formats values of this
                // column's own member. It takes a value prepared by PrepareValue rather than an
                // item. With a FilterMemberPath, the base function is used.
                if (this.filteringDisplayFuncCache == null && this.DisplayBinding != null && string.IsNullOrEmpty(this.FilterMemberPath))
                {
                    this.filteringDisplayFuncCache = BindingToExpressionHelper.ApplyBindingConverterAndStringFormat(this.DisplayBinding, this.PrepareValue);
                }
                if (this.filteringDisplayFuncCache != null)
                {
                    return this.filteringDisplayFuncCache;
                }
                return base.FilteringDisplayFunc;
            }
        }

        /// <summary>
        /// Determines whether the filtering on the current column can be applied.
        /// </summary>
        public override bool CanFilter()
        {
            // The checks run in order: an owner, filtering allowed on the grid, and a filterable
            // column. After that, a custom FilteringControl accepts outright. Otherwise the
            // filtering type must be known and filterable, unless the column is bound to a dynamic
            // type.
            if (this.DataControl == null)
            {
                return false;
            }

            if (!this.DataControl.IsFilteringAllowed)
            {
                return false;
            }

            if (!this.IsFilterable)
            {
                return false;
            }

            if (this.FilteringControl != null)
            {
                return true;
            }

            if (this.EffectiveFilteringType == null)
            {
                return false;
            }
            else if (this.EffectiveFilteringType.CanFilter() || this.IsBoundToDynamicType())
            {
                return true;
            }
            return false;
        }

        internal override void DiscoverFilteringType()
        {
            // A FilterMemberPath, even an empty one, leaves discovery to the base class. Otherwise
            // the filtering type is simply DataType.
            if (this.FilterMemberPath != null)
            {
                base.DiscoverFilteringType();
                return;
            }
            this.DiscoveredFilteringType = this.DataType;
        }
    }
}
