using System;
using Telerik.Windows.Data;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    /// <summary>
    /// Represents an editor used for choosing one or more options when the
    /// <see cref="T:System.Enum"/> type property is edited in place.
    /// </summary>
    public class FlagEnumEditor : Control, IThemable
    {
        /// <summary>
        /// Identifies the <see cref="FlagEnumEditor.EnumItemsSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnumItemsSourceProperty = DependencyProperty.Register("EnumItemsSource", typeof(ObservableItemCollection<FlagEnumValueViewModel>), typeof(FlagEnumEditor), new PropertyMetadata(null));
        /// <summary>
        /// Identifies the <see cref="FlagEnumEditor.EnumType"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty EnumTypeProperty = DependencyProperty.Register("EnumType", typeof(Type), typeof(FlagEnumEditor), new PropertyMetadata(new PropertyChangedCallback(OnEnumTypePropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="FlagEnumEditor.Value"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ValueProperty = DependencyPropertyExtensions.Register("Value", typeof(string), typeof(FlagEnumEditor), new FrameworkPropertyMetadata(string.Empty, OnValuePropertyChanged, OnValuePropertyCoerced));

        /// <summary>
        /// Initializes a new instance of the <see cref="FlagEnumEditor"/> class.
        /// </summary>
        public FlagEnumEditor()
        {
        }

        /// <summary>
        /// Initializes the <see cref="FlagEnumEditor"/> class.
        /// </summary>
        static FlagEnumEditor()
        {
            // Override the default FrameworkElement.DefaultStyleKey property.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlagEnumEditor), new FrameworkPropertyMetadata(typeof(FlagEnumEditor)));
        }

        /// <summary>
        /// Gets or Sets the items of type <see cref="T:Telerik.Windows.Controls.FlagEnumValueViewModel"/> to be displayed in a PopUp.
        /// </summary>
        /// <value>The EnumItemsSource object.</value>
        ///<exception cref="Telerik.Windows.Data.ItemNotFoundException">The item was not found.</exception>
        public ObservableItemCollection<FlagEnumValueViewModel> EnumItemsSource
        {
            get
            {
                return (ObservableItemCollection<FlagEnumValueViewModel>)GetValue(EnumItemsSourceProperty);
            }
            set
            {
                this.SetValue(EnumItemsSourceProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets the <see cref="T:System.Enum"/> type.
        /// </summary>
        /// <value>The EnumType object.</value>
        public Type EnumType
        {
            get
            {
                return (Type)GetValue(EnumTypeProperty);
            }
            set
            {
                this.SetValue(EnumTypeProperty, value);
            }
        }

        /// <summary>
        /// Gets or Sets the string representation of the chosen Enum value.
        /// </summary>
        /// <value>The Value object.</value>
        public string Value
        {
            get
            {
                return (string)GetValue(ValueProperty);
            }
            set
            {
                this.SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// The view model is created lazily on first access and its Value changes are pushed back
        /// into the Value dependency property, so the editor and its view model stay in step.
        /// </summary>
        internal FlagEnumEditorViewModel ViewModel
        {
            get
            {
                if (this.viewModel == null)
                {
                    this.viewModel = new FlagEnumEditorViewModel();
                    this.viewModel.PropertyChanged += new PropertyChangedEventHandler(OnViewModelPropertyChanged);
                }
                return this.viewModel;
            }
        }

        static void OnEnumTypePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FlagEnumEditor currentEditor = d as FlagEnumEditor;
            if (currentEditor != null)
            {
                // Items for the new type are appended to the existing collection, which is never
                // cleared, so changing EnumType more than once accumulates members of every type
                // set so far.
                currentEditor.ViewModel.CreateEnumItemsSource((Type)e.NewValue);
                currentEditor.EnumItemsSource = currentEditor.ViewModel.EnumItemsSource;
            }
        }

        static void OnValuePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            FlagEnumEditor currentEditor = d as FlagEnumEditor;
            if (currentEditor != null)
            {
                // ShouldUpdateItems is false while the view model is itself changing item states;
                // skipping the refresh then stops a change that started from an item from
                // rebuilding the items again.
                if (currentEditor.ViewModel.ShouldUpdateItems)
                {
                    currentEditor.ViewModel.UpdateSelectedStateOfItems();
                }
                // Always reset to true afterwards, so the next change that comes from outside
                // refreshes the items.
                currentEditor.ViewModel.ShouldUpdateItems = true;
            }
        }

        /// <summary>
        /// Coercion parses the string against EnumType and returns the canonical enum text, for
        /// example "b, a" becomes "a, b" in declaration order. An unknown member throws, and a null
        /// or empty value keeps the last parsed value.
        /// </summary>
        static object OnValuePropertyCoerced(DependencyObject d, object baseValue)
        {
            FlagEnumEditor currentEditor = d as FlagEnumEditor;
            if (currentEditor != null)
            {
                return currentEditor.ViewModel.ValidateValue(currentEditor.EnumType, baseValue);
            }
            return baseValue;
        }

        void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "Value": this.UpdateValueProperty();
                    break;
            }
        }

        void UpdateValueProperty()
        {
            this.Value = this.ViewModel.Value;
        }

        #region IThemable Members

        public void ResetTheme()
        {
            StyleManager.SetDefaultStyleKey(this, typeof(FlagEnumEditor));
        }

        #endregion

        /// <summary>
        /// Raises the Initialized event and applies the default style key of the editor.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // sets the theme
            StyleManager.SetDefaultStyleKey(this, typeof(FlagEnumEditor));
        }

        /// <summary>
        /// When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The drop-down part is optional in the template; without it no width syncing happens.
            RadDropDownButton dropDownList = this.GetTemplateChild("PART_EnumValuesDropDownButton") as RadDropDownButton;
            if (dropDownList!=null)
            {
                dropDownList.SizeChanged+=new SizeChangedEventHandler(Child_SizeChanged);
            }
        }

        internal void Child_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            RadDropDownButton dropDownButton = sender as RadDropDownButton;
            if (dropDownButton != null)
            {
                // Keeps the popup exactly as wide as the button whenever the button is resized.
                dropDownButton.DropDownWidth = dropDownButton.ActualWidth;
            }
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.viewModel != null)
                {
                    this.viewModel.Dispose();
                }
            }
        }

        private FlagEnumEditorViewModel viewModel;
    }
}
