/*
 * Defines a grid column whose edit cell is a masked input editor chosen by MaskType, while display
 * cells come from the base column. When MaskType is not set explicitly, it is derived from
 * DataType. Both the MaskType setter and the first CreateCellElement call derive a
 * DataFormatString from it, but only when the column has no local format string.
 * CreateCellEditElement uses the base editor if there is one. Otherwise it builds an edit binding
 * from DataMemberBinding, lets CreateMaskedInputEditor pick and bind the editor, then applies
 * defaults, style or theme, and finally the mask.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Telerik.Windows.Controls.GridView;
using Telerik.Windows.Data;
using System.Windows.Controls;
using Telerik.Windows.Controls.MaskedInput;

namespace Telerik.Windows.Controls
{
    /// <summary>
    /// Specifies the type of input that should be used when querying the user for new values for a cell.
    /// This column is also used for display purposes, which is the default behavior for the grid.
    /// </summary>
    public class GridViewMaskedInputColumn : GridViewBoundColumnBase
    {
        #region Properties

        /// <summary>
        /// Gets or sets the mask that will be used to build <see cref="RadMaskedInputBase"/>-derived instances. 
        /// </summary>
        public string Mask
        {
            get
            {
                return this.mask;
            }
            set
            {
                // Equal values raise no change notification. Changing Mask does not by itself
                // recompute DataFormatString.
                if (this.mask != value)
                {
                    this.mask = value;
                    this.OnPropertyChanged("Mask");
                }
            }
        }

        /// <summary>
        /// Gets or sets the type of <see cref="RadMaskedInputBase"/> control that will be used.
        /// </summary>
        public MaskType? MaskType
        {
            get
            {
                // An unset value is derived from DataType on every read, so the result follows
                // DataType and can still be null.
                if (!this.maskType.HasValue)
                {
                    return this.GetDefaultMaskType();
                }

                return this.maskType;
            }
            set
            {
                // An unset backing value always counts as a change, so assigning null over null
                // still raises the notification.
                if (!this.maskType.HasValue || this.maskType != value)
                {
                    this.maskType = value;
                    this.OnPropertyChanged("MaskType");
                    // Runs after the new value is stored, so the format is chosen from the updated
                    // MaskType.
                    this.SetDefaultFormatStringIfNeeded();
                }
            }
        }
        #endregion
        
        #region Methods

        /// <summary>
        /// This method is used to get the default mask type depending on the column DataType. 
        /// If there is no DataType, null is returned.
        /// </summary>
        /// <returns>A MaskType depending on column's DataType.</returns>
        protected virtual MaskType? GetDefaultMaskType()
        {
            var type = this.DataType;

            if (type == null)
            {
                return null;
            }

            // DateTime and DateTime? give DateTimeMask. Numeric types give Currency or Numeric.
            // Any type not recognised as numeric falls through to Text.
            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return MaskedInput.MaskType.DateTimeMask;
            }

            if (type.IsNumericType())
            {
                // Tests whether a decimal can be assigned to the column type, so decimal itself
                // maps to Currency rather than Numeric.
                if (type.IsAssignableFrom(typeof(decimal)))
                {
                    return MaskedInput.MaskType.Currency;
                }

                return MaskedInput.MaskType.Numeric;
            }

            return MaskedInput.MaskType.Text;
        }

        /// <summary>
        /// Builds the element that is used to build the read-only cell.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>The element displayed in the cell.</returns>
        public override FrameworkElement CreateCellElement(GridViewCell cell, object dataItem)
        {
            // The default format is derived once, when the first display cell is built, so a
            // DataType known by then can pick the mask type. Later MaskType assignments re-run it
            // through the setter.
            if (!this.dataFormatStringIsSet)
            {
                this.SetDefaultFormatStringIfNeeded();
                this.dataFormatStringIsSet = true;
            }

            return base.CreateCellElement(cell, dataItem);
        }

        /// <summary>
        /// Builds the element that is used to build the in-edit cell.
        /// </summary>
        /// <param name="cell">The cell.</param>
        /// <param name="dataItem">The data item.</param>
        /// <returns>The editor displayed in the cell.</returns>
        public override FrameworkElement CreateCellEditElement(GridViewCell cell, object dataItem)
        {
            FrameworkElement editableElement = base.CreateCellEditElement(cell, dataItem);
            // The masked editor is built only when the base column supplied no editor and there is
            // a binding path to edit.
            if (editableElement == null && this.DataMemberBinding != null && this.DataMemberBinding.Path != null)
            {
                // The edit binding is built from DataMemberBinding using the column's effective
                // validation mode.
                Binding valueBinding = this.DataMemberBinding.CloneBindingForEdit(this.GetEffectiveValidationMode());
                var maskedInput = this.CreateMaskedInputEditor(valueBinding);

                if (this.EditorStyle != null)
                {
                    // Only plain Setter entries of the style are examined. A default is written as
                    // a local value only for properties the style does not set, because a local
                    // value takes precedence over a style setter and would hide it.
                    var properties = this.EditorStyle.Setters.OfType<Setter>().Select(s => s.Property).ToList();

                    if (!properties.Contains(RadMaskedInputBase.AcceptsReturnProperty))
                    {
                        maskedInput.AcceptsReturn = false;
                    }

                    if (!properties.Contains(FrameworkElement.HorizontalAlignmentProperty))
                    {
                        maskedInput.HorizontalAlignment = HorizontalAlignment.Stretch;
                    }

                    if (!properties.Contains(RadMaskedInputBase.IsClearButtonVisibleProperty))
                    {
                        maskedInput.IsClearButtonVisible = false;
                    }

                    if (!properties.Contains(RadMaskedInputBase.SectionsNavigationModeProperty))
                    {
                        maskedInput.SectionsNavigationMode = SectionsNavigationMode.BeginEnd;
                    }

                    // The style is applied after the defaults. The theme from the parent data
                    // control is set only in the branch without an EditorStyle.
                    maskedInput.Style = this.EditorStyle;
                }
                else
                {
                    maskedInput.AcceptsReturn = false;
                    maskedInput.HorizontalAlignment = HorizontalAlignment.Stretch;
                    maskedInput.IsClearButtonVisible = false;
                    maskedInput.SectionsNavigationMode = SectionsNavigationMode.BeginEnd;

                    StyleManager.SetThemeFromParent(maskedInput, cell.ParentDataControl);
                }

                try
                {
                    // A null Mask becomes an empty mask. If the editor throws on the given mask,
                    // it falls back to an empty mask instead of failing to create the editor.
                    maskedInput.Mask = this.Mask ?? string.Empty;
                }
                catch (Exception)
                {
                    maskedInput.Mask = string.Empty;
                }

                maskedInput.UpdateValueEvent = UpdateValueEvent.None;

                editableElement = maskedInput;
            }

            return editableElement;
        }

        private RadMaskedInputBase CreateMaskedInputEditor(Binding valueBinding)
        {
            // A null MaskType maps to DefaultMaskType, which reaches the default branch like Text
            // and yields a text editor. Each branch records the created editor's Value property in
            // BindingTarget. For example, Currency yields a RadMaskedCurrencyInput with
            // BindingTarget set to RadMaskedCurrencyInput.ValueProperty.
            switch (this.MaskType ?? MaskedInput.MaskType.DefaultMaskType)
            {
                case MaskedInput.MaskType.DateTimeMask:
                    var dateTimeMaskedInput = new RadMaskedDateTimeInput();
                    this.BindingTarget = RadMaskedDateTimeInput.ValueProperty;
                    dateTimeMaskedInput.SetBinding(RadMaskedDateTimeInput.ValueProperty, valueBinding);
                    return dateTimeMaskedInput;
                case MaskedInput.MaskType.Numeric:
                    var numericMasketInput = new RadMaskedNumericInput();
                    this.BindingTarget = RadMaskedNumericInput.ValueProperty;
                    numericMasketInput.SetBinding(RadMaskedNumericInput.ValueProperty, valueBinding);
                    return numericMasketInput;
                case MaskedInput.MaskType.Currency:
                    var curencyInput = new RadMaskedCurrencyInput();
                    this.BindingTarget = RadMaskedCurrencyInput.ValueProperty;
                    curencyInput.SetBinding(RadMaskedCurrencyInput.ValueProperty, valueBinding);
                    return curencyInput;
                case MaskedInput.MaskType.Text:
                default:
                    var textMaskedInput = new RadMaskedTextInput();
                    this.BindingTarget = RadMaskedTextInput.ValueProperty;
                    textMaskedInput.SetBinding(RadMaskedTextInput.ValueProperty, valueBinding);
                    return textMaskedInput;
            }
        }

        private void SetDefaultFormatStringIfNeeded()
        {
            // ReadLocalValue sees only values set directly on the column, so a style-supplied
            // DataFormatString does not block the default. Once this method assigns a format it is
            // local too, so later calls keep the first derived format.
            var formatString = this.ReadLocalValue(GridViewBoundColumnBase.DataFormatStringProperty);
            if (formatString == DependencyProperty.UnsetValue)
            {
                switch (this.MaskType ?? MaskedInput.MaskType.DefaultMaskType)
                {
                    case MaskedInput.MaskType.DateTimeMask:
                        // Example: a DateTime column with Mask "d" gets DataFormatString "d"; a
                        // null Mask assigns null.
                        this.DataFormatString = this.Mask;
                        break;
                    case MaskedInput.MaskType.Currency:
                        // Currency uses the standard "c" currency format. Numeric and text columns
                        // leave DataFormatString untouched.
                        this.DataFormatString = "c";
                        break;
                    case MaskedInput.MaskType.Numeric:
                    case MaskedInput.MaskType.Text:
                    case MaskedInput.MaskType.DefaultMaskType:
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Fields
        private string mask;
        /// <summary>
        /// Null means the mask type is derived from DataType through GetDefaultMaskType.
        /// </summary>
        private MaskType? maskType;
        /// <summary>
        /// Set by the first CreateCellElement call, so the default format is derived there only
        /// once per column.
        /// </summary>
        private bool dataFormatStringIsSet;
        #endregion
    }
}
