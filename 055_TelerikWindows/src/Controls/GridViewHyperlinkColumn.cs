/*
 * Displays each cell as a HyperlinkButton whose NavigateUri is bound to DataMemberBinding. Its
 * text comes from ContentBinding, or from DataMemberBinding when ContentBinding is unset, and the
 * GetEffectiveContentBinding helper makes that choice. Editing uses a TextBox bound to an edit
 * copy of DataMemberBinding, and all of its text is selected when editing begins. Changes to
 * TargetName or ContentBinding cause the grid to refresh cells, and RefreshCellElement applies the
 * new values to buttons that already exist.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Input.Touch;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Represents a <see cref="RadGridView"/> column that displays <see cref="HyperlinkButton"/>. 
    /// The column is used by setting the ItemsSource property of the <see cref="RadGridView"/> control.
    /// </summary>
    /// <remarks>
    /// Set the ContentBinding property for the string content of the hyperlink. If the content binding
    /// is not set, the DataMemberBinding property is used by default.
    /// The DataMemberBinding property expects a valid URI.
    /// </remarks>
    public class GridViewHyperlinkColumn : GridViewBoundColumnBase
    {
        /// <summary>
        /// Identifies the <see cref="TargetName"/> property.
        /// </summary>
        public static readonly DependencyProperty TargetNameProperty = 
            DependencyProperty.Register("TargetName", typeof(string), typeof(GridViewHyperlinkColumn), new PropertyMetadata(OnNotifyCellPropertyChanged));

        /// <summary>
        /// Stored as a plain field rather than a dependency property, so its setter has to tell the
        /// grid itself to refresh cells.
        /// </summary>
        private Binding contentBinding;

        /// <summary>
        /// Gets or sets the name of the frame that is the target of the navigation of this hyperlink.
        /// </summary>
        /// <value>The TargetName of the navigation of this hyperlink.</value>
        public string TargetName
        {
            get
            {
                return (string)this.GetValue(TargetNameProperty);
            }
            set
            {
                this.SetValue(TargetNameProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets the content that will be displayed.
        /// </summary>
        /// <value>Data source of the cell content.</value>
        public Binding ContentBinding
        {
            get
            {
                return this.contentBinding;
            }
            set
            {
                this.contentBinding = value;
                // A column not yet attached to a grid just stores the binding. Cells created later
                // read it in CreateCellElement.
                if (this.DataControl != null)
                {
                    this.DataControl.NotifyPropertyChanged(this, "ContentBinding", default(DependencyPropertyChangedEventArgs), UpdateTarget.Cells);
                }
            }
        }

        /// <inheritdoc />
        public override void CopyPropertiesFrom(GridViewColumn source)
        {
            base.CopyPropertiesFrom(source);
            GridViewHyperlinkColumn sourceColumn = source as GridViewHyperlinkColumn;

            if (sourceColumn != null)
            {
                // The public setters are used so that copying the values also triggers the same
                // cell refresh as a direct assignment.
                this.ContentBinding = sourceColumn.ContentBinding;
                this.TargetName = sourceColumn.TargetName;
            }
        }

        /// <inheritdoc />
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            FrameworkElement editor = base.CreateCellEditElement(cell, dataItem);
            if (editor == null)
            {
                // Falls back to this column's text box only when the base supplies no editor.
                // CreateEditor returns null when DataMemberBinding or its Path is missing, and
                // then no styling is applied.
                editor = this.CreateEditor();
            }

            if (editor != null)
            {
                if (this.EditorStyle != null)
                {
                    editor.Style = this.EditorStyle;
                }
                else
                {
                    SetTheme(editor, cell);
                }
            }

            return editor;
        }

        private FrameworkElement CreateEditor()
        {
            if (this.DataMemberBinding != null && this.DataMemberBinding.Path != null)
            {
                Binding valueBinding = this.DataMemberBinding.CloneBindingForEdit(this.GetEffectiveValidationMode());
                return this.CreateTextBoxEditor(valueBinding);
            }

            return null;
        }

        private FrameworkElement CreateTextBoxEditor(Binding valueBinding)
        {
            var uiElement = new TextBox();

            // BindingTarget is shared column state that records the Text property as the one this
            // editor writes.
            this.BindingTarget = TextBox.TextProperty;

            // A converter already on the binding is kept, and GridViewValueConverter is only a
            // fallback.
            if (valueBinding.Converter == null)
            {
                valueBinding.Converter = new GridViewValueConverter();
            }

            uiElement.TextAlignment = this.TextAlignment;
            uiElement.SetBinding(TextBox.TextProperty, valueBinding);
            
            return uiElement;
        }

        /// <inheritdoc />
        protected internal override object PrepareCellForEdit(FrameworkElement editingElement, RoutedEventArgs editingEventArgs)
        {
            var value = base.PrepareCellForEdit(editingElement, editingEventArgs);
            var textBox = editingElement as TextBox;

            if (textBox != null)
            {
                // Selecting all text lets the first keystroke replace the whole URI.
                textBox.SelectAll();
            }

            return value;
        }

        /// <inheritdoc />
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // The base call runs for its effect on the cell, and its returned element is discarded
            // in favour of the hyperlink below.
            base.CreateCellElement(cell, dataItem);

            var hb = new HyperlinkButton();

            if (cell.ParentDataControl != null)
            {
                StyleManager.SetTheme(hb, StyleManager.GetTheme(cell.ParentDataControl));
            }

            hb.TargetName = this.TargetName;
            
            // The content binding is DataMemberBinding when ContentBinding is null, so by default
            // the button shows the same value it navigates to.
            var contentBinding = this.GetEffectiveContentBinding();
            if (contentBinding != null)
            {
                hb.SetBinding(HyperlinkButton.ContentProperty, this.GetEffectiveContentBinding());
            }

            if (this.DataMemberBinding != null)
            {
                // The URI is always taken from DataMemberBinding, so that binding has to produce a
                // value usable as a Uri, whatever ContentBinding shows.
                hb.SetBinding(HyperlinkButton.NavigateUriProperty, this.DataMemberBinding);
            }

            TouchManager.SetIsTouchHitTestVisible(hb, false);

            return hb.RemoveErrorTemplate();
        }

        private Binding GetEffectiveContentBinding()
        {
            return this.ContentBinding == null ? this.DataMemberBinding : this.ContentBinding;
        }

        /// <inheritdoc />
        protected internal override void RefreshCellElement(FrameworkElement element, DependencyProperty dependencyProperty)
        {
            base.RefreshCellElement(element, dependencyProperty);

            var hb = element as HyperlinkButton;
            if (hb != null)
            {
                // TargetName is copied only when the refresh is for that property. The content
                // binding is applied again on every refresh, so a new ContentBinding reaches
                // buttons that already exist.
                if (ReferenceEquals(dependencyProperty, TargetNameProperty))
                {
                    hb.TargetName = this.TargetName;
                }

                var contentBinding = this.GetEffectiveContentBinding();
                if (contentBinding != null)
                {
                    hb.SetBinding(HyperlinkButton.ContentProperty, this.GetEffectiveContentBinding());
                }
            }
        }
    }
}
