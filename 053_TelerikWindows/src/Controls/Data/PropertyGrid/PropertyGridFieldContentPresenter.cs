/*
 * Shows one property grid field in single edit mode. It starts as a TextBlock bound to the
 * property, swaps in an editor from the parent field when editing begins, and goes back to a
 * TextBlock on commit or cancel. Edit state lives on the PropertyDefinition: InitializeEditContext
 * resolves the object being edited, PropertyDefinition.BeginEdit stores its old value, and
 * CancelEdit writes that value back. Validation errors raised inside the presenter are collected
 * in Errors and reported to the grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    internal class PropertyGridFieldContentPresenter : ContentPresenter
    {
        private object itemContext;
        private List<ValidationResult> errors;

        public PropertyGridFieldContentPresenter(PropertyGridField field)
        {
            this.ParentField = field;
            
            if (this.ParentPropertyGrid != null && this.ParentPropertyGrid.RenderMode == RenderMode.Hierarchical)
            {
                this.ParentPropertyGrid.SetInvalidEditMode();
            }

            // The definition is read once from the field's DataContext and must be set before
            // PrepareDisplayTextBlock, which dereferences it.
            this.PropertyDefinition = field.DataContext as PropertyDefinition;
            this.PrepareDisplayTextBlock();

            this.DataContextChanged += new DependencyPropertyChangedEventHandler(OnDataContextChanged);

            this.AddHandler(Validation.ErrorEvent, new RoutedEventHandler(OnBindingValidationError));
        }

        /// <summary>
        /// Releasing the left button asks the grid, not this presenter, to begin editing, so the
        /// grid's BeginEdit decides what enters edit mode.
        /// </summary>
        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            this.ParentPropertyGrid.BeginEdit();
        }

        /// <summary>
        /// Only a non-definition DataContext (the edited item) is forwarded to the current content
        /// and kept in itemContext, which later editors and text blocks receive as their
        /// DataContext.
        /// </summary>
        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            FrameworkElement fe = this.Content as FrameworkElement;
            if (fe != null && !(this.DataContext is PropertyDefinition))
            {
                fe.DataContext = this.DataContext;
                this.itemContext = this.DataContext;
            }
        }

        public PropertyDefinition PropertyDefinition { get; private set; }

        public PropertyGridField ParentField { get; set; }

        internal RadPropertyGrid ParentPropertyGrid
        {
            get
            {
                return this.ParentField.ParentPropertyGrid;
            }
        }

        /// <summary>
        /// Collections are blocked only by IsReadOnlyInternal, so a collection marked IsReadOnly
        /// can still enter edit. Other types are blocked by IsReadOnlyComposite (IsReadOnly or
        /// IsReadOnlyInternal). A string counts as a non-collection even though it implements
        /// IEnumerable.
        /// </summary>
        internal bool CanBeginEdit()
        {
            if (this.PropertyDefinition.SourceProperty == null ||
                this.PropertyDefinition.SourceProperty.PropertyType == null)
            {
                return false;
            }

            Type propertyType = this.PropertyDefinition.SourceProperty.PropertyType;

            var propertyIsCollection = propertyType.IsCompatibleWith(typeof(System.Collections.IEnumerable)) && propertyType != typeof(string);

            if ((propertyIsCollection && this.PropertyDefinition.IsReadOnlyInternal) ||
                (!propertyIsCollection && this.PropertyDefinition.IsReadOnlyComposite))
            {
                return false;
            }

            return true;
        }

        internal void BeginEdit()
        {
            // The context must be resolved first, because PropertyDefinition.BeginEdit reads the
            // old value from EditContext by reflection and does nothing while it is null.
            this.InitializeEditContext();
            this.ParentPropertyGrid.CurrentEditDefinition = this.PropertyDefinition;
            this.PropertyDefinition.BeginEdit();

            this.PrepareEditor();
        }

        /// <summary>
        /// A top-level definition edits the grid's Item directly. A nested one reads its parent's
        /// source property by name from the parent's EditContext. For example, a parent Address
        /// under Item gives a child EditContext of Item.Address. This relies on the parent's
        /// EditContext having been set already.
        /// </summary>
        private void InitializeEditContext()
        {
            if (this.PropertyDefinition.ParentProperty != null)
            {
                if (this.PropertyDefinition.ParentProperty.EditContext != null &&
                    this.PropertyDefinition.ParentProperty.SourceProperty != null)
                {
                    Type contextType = this.PropertyDefinition.ParentProperty.EditContext.GetType();
                    PropertyInfo pi = contextType.GetProperty(this.PropertyDefinition.ParentProperty.SourceProperty.Name);

                    try
                    {
                        // A missing property yields null, and a throwing getter is swallowed so
                        // the child simply has no context.
                        this.PropertyDefinition.EditContext = pi != null ? pi.GetValue(this.PropertyDefinition.ParentProperty.EditContext, null) : null;
                    }
                    catch
                    {
                        this.PropertyDefinition.EditContext = null;
                    }
                }
                else
                {
                    this.PropertyDefinition.EditContext = null;
                    return;
                }
            }
            else
            {
                this.PropertyDefinition.EditContext = this.ParentPropertyGrid.Item;
            }
        }

        internal object CommitEdit()
        {
            // The display block is restored first (this re-resolves the context), and then the
            // committed value is read back from the edit context.
            this.PrepareDisplayTextBlock();
            return this.PropertyDefinition.CommitEdit(this.ParentPropertyGrid);
        }

        internal object CancelEdit()
        {
            (this.Content as FrameworkElement).DataContext = null;
            this.PropertyDefinition.CancelEdit();
            this.PrepareDisplayTextBlock();
            return this.PropertyDefinition.OldValue;
        }

        public List<ValidationResult> Errors
        {
            get
            {
                if (this.errors == null)
                {
                    this.errors = new List<ValidationResult>();
                }

                return this.errors;
            }
        }

        /// <summary>
        /// An Added error records a ValidationResult and marks this definition as the grid's
        /// pending invalid one. A removed error clears that mark and drops the first stored result
        /// with equal ErrorContent.
        /// </summary>
        private void OnBindingValidationError(object sender, RoutedEventArgs e)
        {
            ValidationErrorEventArgs args = e as ValidationErrorEventArgs;
            if (args.Error != null)
            {
                if (args.Action == ValidationErrorEventAction.Added)
                {
                    this.ParentPropertyGrid.PendingInvalidPropertyDefinition = this.PropertyDefinition;
                    this.Errors.Add(new ValidationResult(false, args.Error.ErrorContent));
                }
                else
                {
                    this.ParentPropertyGrid.PendingInvalidPropertyDefinition = null;
                    this.Errors.Remove(this.errors.Where(er => er.ErrorContent.Equals(args.Error.ErrorContent)).FirstOrDefault());
                }
            }
        }

        internal IEnumerable<ValidationResult> Validate()
        {
            return this.errors;
        }

        internal void PrepareEditor()
        {
            Binding binding = this.PropertyDefinition.Binding as Binding;

            if (binding != null)
            {
                // The flags are set on the definition's Binding before the field builds the editor
                // from the same definition.
                binding.ValidatesOnExceptions = true;
                binding.ValidatesOnDataErrors = true;
                binding.NotifyOnValidationError = true;
            }

            var editor = this.ParentField.PrepareEditor(this.PropertyDefinition);
            if (editor != null)
            {
                editor.DataContext = this.itemContext;
                this.Content = editor;
                // Focus is queued at Render priority because the editor has only just been
                // assigned as Content.
                this.ParentField.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        editor.Focus();
                    }), DispatcherPriority.Render);
            }
        }

        internal void PrepareDisplayTextBlock()
        {
            this.InitializeEditContext();

            TextBlock block = new TextBlock();
            
            // Dynamic properties throw here. Since the constructor calls this method, a presenter
            // cannot be created for them.
            if (this.PropertyDefinition.SourceProperty != null && this.PropertyDefinition.SourceProperty.Descriptor is DynamicPropertyDescriptor)
            {
                throw new NotSupportedException("Single edit mode for dynamic properties is not supported with the current version. It will be added with future versions");
            }

            block.SetBinding(TextBlock.TextProperty, PropertyGridEditorFactory.CreateItemBinding(this.PropertyDefinition, this.ParentField.ParentPropertyGrid, null));
            this.Content = block;
            block.VerticalAlignment = VerticalAlignment.Center;
            block.Margin = new Thickness(4, 1, 4, 1);
            block.DataContext = this.itemContext;
        }
    }
}
