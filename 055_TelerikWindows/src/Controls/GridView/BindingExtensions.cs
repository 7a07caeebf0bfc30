/*
 * Copies WPF bindings for grid cells, in one form for display and another for editing, and works
 * out which culture a binding should use. Both public clone methods pass a flag to one private
 * copier. That copier keeps the converter, the path, the validation rules and the source of the
 * original binding. It then sets the mode, the update trigger and the validation flags according
 * to the grid's validation mode.
 */
namespace Telerik.Windows.Controls.GridView
{
    using System.Globalization;
    using System.Windows.Controls;
    using System.Windows.Data;

    internal static class BindingExtensions
    {
        /// <summary>
        /// The binding's own ConverterCulture wins; without it the data control's culture is used,
        /// and with no data control the current thread culture is used.
        /// </summary>
        public static CultureInfo GetEffectiveCulture(this Binding source, GridViewDataControl dataControl)
        {
            if (source.ConverterCulture == null)
            {
                if (dataControl == null)
                {
                    return CultureInfo.CurrentCulture;
                }

                return dataControl.GetCultureInfo();
            }

            return source.ConverterCulture;
        }

        /// <summary>
        /// The display copy is one-way and keeps StringFormat.
        /// </summary>
        public static Binding CloneBinding(this Binding source, GridViewValidationMode setValidationMode)
        {
            return source.CloneBinding(false, setValidationMode);
        }

        /// <summary>
        /// The edit copy is two-way when it has a path and updates its source only when
        /// UpdateSource is called explicitly.
        /// </summary>
        public static Binding CloneBindingForEdit(this Binding source, GridViewValidationMode setValidationMode)
        {
            return source.CloneBinding(true, setValidationMode);
        }

        /// <summary>
        /// A null source gives a new binding with default settings; nothing is copied from it.
        /// </summary>
        private static Binding CloneBinding(this Binding source, bool forEdit, GridViewValidationMode setValidationMode)
        {
            Binding binding = new Binding();

            if (source != null)
            {
                binding.Converter = source.Converter;
                binding.ConverterCulture = source.ConverterCulture;
                binding.ConverterParameter = source.ConverterParameter;
                binding.Path = source.Path;
                binding.TargetNullValue = source.TargetNullValue;
                binding.FallbackValue = source.FallbackValue;
                // The rule instances themselves are added, so the copy and the original share the
                // same validation rule objects.
                foreach (ValidationRule validationRule in source.ValidationRules)
                {
                    binding.ValidationRules.Add(validationRule);
                }

                binding.BindingGroupName = source.BindingGroupName;

                if (forEdit)
                {
                    // A binding without a path binds to the whole data context, so it stays
                    // one-way because there is no property it could write back to.
                    if (binding.Path != null && !string.IsNullOrEmpty(binding.Path.Path))
                    {
                        binding.Mode = BindingMode.TwoWay;
                    }
                    else
                    {
                        binding.Mode = BindingMode.OneWay;
                    }

                    // Validation is forced on when the grid asks for it in edit mode; otherwise
                    // the original binding's settings are kept.
                    var inEditModeResult = setValidationMode.IsGridViewValidationModeSet(GridViewValidationMode.InEditMode);
                    binding.ValidatesOnDataErrors = inEditModeResult || source.ValidatesOnDataErrors;
                    binding.NotifyOnValidationError = inEditModeResult || source.NotifyOnValidationError;
                    binding.ValidatesOnExceptions = inEditModeResult || source.ValidatesOnExceptions;
                    // With an explicit trigger, typed values reach the source only when the
                    // editing code commits them.
                    binding.UpdateSourceTrigger = UpdateSourceTrigger.Explicit;
                }
                else
                {
                    binding.Mode = BindingMode.OneWay;
                    // The same rule applies here for view-mode validation. StringFormat is copied
                    // only on this path, so edit copies show unformatted values.
                    var inViewModeResult = setValidationMode.IsGridViewValidationModeSet(GridViewValidationMode.InViewMode);
                    binding.ValidatesOnDataErrors = inViewModeResult || source.ValidatesOnDataErrors;
                    binding.NotifyOnValidationError = inViewModeResult || source.NotifyOnValidationError;
                    binding.ValidatesOnExceptions = inViewModeResult || source.ValidatesOnExceptions;
                    binding.StringFormat = source.StringFormat;
                }

                // Only one kind of source is copied, with ElementName first, then RelativeSource,
                // then Source. WPF does not allow a binding to set more than one of these.
                if (source.ElementName != null)
                {
                    binding.ElementName = source.ElementName;
                }
                else if (source.RelativeSource != null)
                {
                    binding.RelativeSource = source.RelativeSource;
                }
                else 
                {
                    if (source.Source != null)
                    {
                        binding.Source = source.Source;
                    }
                }
            }

            return binding;
        }
    }
}
