/*
 * Builds the list of data fields a RadDataForm shows for its pending add item, or else its current
 * item. A primitive item (a primitive type, string, DateTime, decimal, or a nullable of these)
 * yields a single field bound to the item itself. Any other item yields one field per simple
 * property that passes ShouldAutoGenerateField. The property's type picks each field's editor
 * kind, writability and type pick its binding mode, and the owner form's AutoGeneratingField
 * handler may then reorder or cancel the field. AutoGenerateFields stores the owner form that the
 * later steps read, so it must run first, and it returns the fields sorted by DisplayOrder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows.Data;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.DataForm
{
    internal class DataFieldsGenerator
    {
        /// <summary>
        /// The owner DataForm.
        /// </summary>
        private RadDataForm ownerDataForm;

        /// <summary>
        /// A nullable type is unwrapped to its argument first, so int? tests as int and counts as
        /// primitive, while an enum is not in the list and so is treated as an object with
        /// properties.
        /// </summary>
        private static bool TypeIsPrimitive(Type type)
        {
            if (type.IsNullableType())
            {
                type = type.GetGenericArguments()[0];
            }

            return type.IsPrimitive || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
        }

        /// <summary>
        /// The path is the property name, so an empty name binds to the DataContext itself, which
        /// is the primitive-item case. Two-way editing needs both a TwoWay request and a non-empty
        /// name; anything else falls to OneWay with no validation, format or converter.
        /// </summary>
        private static Binding CreateBinding(BindingMode bindingMode, ItemPropertyInfo propertyInfo)
        {
            var binding = new Binding(propertyInfo.Name);

            if (bindingMode == BindingMode.TwoWay && !string.IsNullOrEmpty(propertyInfo.Name))
            {
                binding.Mode = BindingMode.TwoWay;
                binding.ValidatesOnExceptions = true;
                binding.NotifyOnValidationError = true;
                binding.StringFormat = propertyInfo.DataFormatString();
                // Pushes each keystroke to the source instead of waiting for focus loss.
                binding.UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger.PropertyChanged;
                SetTypeConverter(binding, propertyInfo);
            }
            else
            {
                binding.Mode = BindingMode.OneWay;
            }

            return binding;
        }

        /// <summary>
        /// A converter already on the binding is kept; otherwise the property's TypeConverter, if
        /// one is found, is wrapped so it can serve as a binding converter.
        /// </summary>
        private static void SetTypeConverter(Binding binding, ItemPropertyInfo propertyInfo)
        {
            if (binding != null)
            { 
                if(binding.Converter==null)
                {
                    TypeConverter converter = GetPropertyDescriptorConverter(propertyInfo);
                    if (converter != null)
                    {
                        binding.Converter = new TypeConverterWrapper(converter);
                    }
                }
            }
        }

        /// <summary>
        /// Looks for a TypeConverterAttribute first on the property and then, inherited, on the
        /// property's type, and uses it only when it names a converter type. The converter then
        /// comes from the PropertyDescriptor when the descriptor is one; otherwise an instance of
        /// the named type is created. Null is returned when no attribute with a name is found.
        /// </summary>
        private static TypeConverter GetPropertyDescriptorConverter(ItemPropertyInfo propertyInfo)
        {
            TypeConverter converter = null;

            TypeConverterAttribute typeConverterAttribute = null;

            if (propertyInfo != null)
            {
                IEnumerable<TypeConverterAttribute> typeConverters = propertyInfo.GetAttributes<TypeConverterAttribute>();

                if (typeConverters.Count() > 0)
                {
                    typeConverterAttribute = typeConverters.First();
                }
            }

            if (typeConverterAttribute == null && propertyInfo != null && propertyInfo.Type() != null)
            {
                typeConverterAttribute = propertyInfo.Type().GetCustomAttribute<TypeConverterAttribute>(true);
            }

            if (typeConverterAttribute != null && !string.IsNullOrEmpty(typeConverterAttribute.ConverterTypeName) && propertyInfo != null)
            {
                PropertyDescriptor propertyDescriptor = propertyInfo.Descriptor as PropertyDescriptor;

                if (propertyDescriptor != null)
                {
                    converter = propertyDescriptor.Converter;
                }
                else
                {
                    converter = Activator.CreateInstance(Type.GetType(typeConverterAttribute.ConverterTypeName)) as TypeConverter;
                }
            }

            return converter;
        }

        private static void SetFieldIsReadonly(ItemPropertyInfo propertyInfo, DataFormDataField dataField)
        {
            dataField.IsReadOnly = propertyInfo.IsReadOnly();
        }

        /// <summary>
        /// A dynamic descriptor's declared type may not be the stored value's type, so the editor
        /// kind is chosen from the runtime type of the current item's value. If that read throws,
        /// for example because the value is null and GetType cannot be called, the declared type is
        /// used instead.
        /// </summary>
        private DataFormDataField TryAutoGenerateField(ItemPropertyInfo propertyInfo)
        {
            DataFormDataField dataFromDataField = null;
            DynamicPropertyDescriptor dynamicPropertyDescriptor = propertyInfo.Descriptor as DynamicPropertyDescriptor;

            if (dynamicPropertyDescriptor != null)
            {
                try
                {
                    var realTypeFromPropertyDescriptor = dynamicPropertyDescriptor.GetValue(this.ownerDataForm.CurrentItem).GetType();
                    dataFromDataField = GetDataFieldForType(realTypeFromPropertyDescriptor);
                }
                catch
                {
                    // try to fallback to the declared type;
                    dataFromDataField = GetDataFieldForType(propertyInfo.PropertyType);
                }
            }
            else
            {
                dataFromDataField = GetDataFieldForType(propertyInfo.PropertyType);
            }

            // Binding, label, order, description and read-only state are all set before the event
            // is raised, so a handler sees a complete field and may change or replace any of them.
            BindingMode bindingMode = GetBindingMode(propertyInfo);
            dataFromDataField.DataMemberBinding = CreateBinding(bindingMode, propertyInfo);

            dataFromDataField.Label = propertyInfo.DisplayName();
            dataFromDataField.DisplayOrder = propertyInfo.Order();
            dataFromDataField.Description = propertyInfo.Description();
            SetFieldIsReadonly(propertyInfo, dataFromDataField);

            var autoGeneratingFieldEventArgs = new AutoGeneratingFieldEventArgs(propertyInfo.Name, propertyInfo.PropertyType, dataFromDataField);

            if (ownerDataForm != null)
            {
                ownerDataForm.OnAutoGeneratingField(autoGeneratingFieldEventArgs);
            }

            // The Order from the event args is written back to the field, so a handler's Order
            // value decides where the field lands in the final sort.
            autoGeneratingFieldEventArgs.DataField.DisplayOrder = autoGeneratingFieldEventArgs.Order;

            // A cancelled field yields null, and callers drop it.
            if (autoGeneratingFieldEventArgs.Cancel)
            {
                return null;
            }

            // The check keeps GeneratedProperties free of duplicates when fields are generated
            // again for the same property.
            if (!ownerDataForm.GeneratedProperties.Contains(propertyInfo))
            {
                ownerDataForm.GeneratedProperties.Add(propertyInfo);
            }

            return autoGeneratingFieldEventArgs.DataField;
        }

        /// <summary>
        /// bool gets a two-state check box, bool? a three-state one, and DateTime or DateTime? a
        /// date field. An enum or nullable enum gets a combo box whose items come from
        /// EnumDataSource, showing DisplayName and storing Value. Every other type gets the plain
        /// text field.
        /// </summary>
        private static DataFormDataField GetDataFieldForType(Type type)
        {
            if (type == typeof(bool))
            {
                return new DataFormCheckBoxField();
            }
            
            if(type == typeof(bool?))
            {
                return new DataFormCheckBoxField() { IsThreeState = true };
            }

            if (type == typeof(DateTime) || type == typeof(DateTime?))
            {
                return new DataFormDateField();
            }
            
            if (type.IsEnum || (type.IsNullableType() && Nullable.GetUnderlyingType(type) != null && Nullable.GetUnderlyingType(type).IsEnum))
            {
                return new DataFormComboBoxField()
                {
                    SelectedValuePath = "Value",
                    DisplayMemberPath = "DisplayName",
                    ItemsSource = EnumDataSource.FromType(type)
                };
            }
            
            return new DataFormDataField();
        }

        /// <summary>
        /// Unlike TypeIsPrimitive this accepts enums but does not unwrap nullables, so
        /// GetBindingMode unwraps the type before calling it.
        /// </summary>
        private static bool TypeIsEditable(Type type)
        {
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
        }

        /// <summary>
        /// Returns an empty list when there is no item. A primitive item returns right after its
        /// single field, so it skips both the property loop and the recording of initial values.
        /// </summary>
        private IEnumerable<DataFormDataField> GetFieldsByPropertyInfos(IEnumerable<ItemPropertyInfo> propertyInfos, object currentItem)
        {
            var fields = new List<DataFormDataField>();
            
            if (currentItem != null)
            {
                var currentItemType = currentItem.GetType();

                if (TypeIsPrimitive(currentItemType))
                {
                    var primitiveField = this.TryAutoGenerateField(new ItemPropertyInfo(string.Empty, currentItemType, null));
                    if (primitiveField != null)
                    {
                        fields.Add(primitiveField);
                    }
                        
                    return fields;
                }

                foreach (var info in propertyInfos)
                {
                    if (info.IsPropertySimple())
                    {
                        this.AutoGenerateNonPrimitiveTypeField(fields, info);
                    }
                }

                // When the form's current item raises change notifications, its initial property
                // values are recorded on the form after every field has been generated.
                if (this.ownerDataForm.CurrentItem is INotifyPropertyChanged)
                {
                    this.ownerDataForm.PopulatePropertiesInitialValues(this.ownerDataForm.CurrentItem);
                }
            }

            return fields;
        }

        /// <summary>
        /// Only properties that pass ShouldAutoGenerateField are generated, and a field cancelled
        /// by the event handler is not added.
        /// </summary>
        internal void AutoGenerateNonPrimitiveTypeField(List<DataFormDataField> fields, ItemPropertyInfo propertyInfo)
        {
            DataFormDataField newDataField = null;

            if (propertyInfo.ShouldAutoGenerateField())
            {
                newDataField = TryAutoGenerateField(propertyInfo);
            }

            if (newDataField != null)
            {
                fields.Add(newDataField);
            }
        }

        /// <summary>
        /// Dynamic descriptors are always TwoWay. Other properties are TwoWay only when writable
        /// and their unwrapped type is editable: a writable int? unwraps to int and gets TwoWay,
        /// while a writable List&lt;int&gt; gets OneWay.
        /// </summary>
        private static BindingMode GetBindingMode(ItemPropertyInfo propertyInfo)
        {
            if (propertyInfo.Descriptor is DynamicPropertyDescriptor)
            {
                return BindingMode.TwoWay;
            }
            else if (!propertyInfo.IsReadOnly() && TypeIsEditable(propertyInfo.PropertyType.GetNonNullableType()))
            {
                return BindingMode.TwoWay;
            }

            return BindingMode.OneWay;
        }

        /// <summary>
        /// OrderBy is stable, so fields with equal DisplayOrder keep their generation order, and a
        /// null DisplayOrder sorts before every number.
        /// </summary>
        private static IList<DataFormDataField> SortFieldsByDisplayOrder(IEnumerable<DataFormDataField> fields)
        {
            return fields.OrderBy(f => f.DisplayOrder).ToList();
        }

        /// <summary>
        /// Returns null when the collection exposes no item properties, but an empty list when
        /// there is no item to build fields for.
        /// </summary>
        public IList<DataFormDataField> AutoGenerateFields(DataItemCollection items, RadDataForm ownerForm)
        {
            this.ownerDataForm = ownerForm;
            var propertyInfos = items.ItemProperties;

            if (propertyInfos == null)
            {
                return null;
            }

            IEnumerable<DataFormDataField> fields;

            if (items.CurrentAddItem != null)
            {
                fields = this.GetFieldsByPropertyInfos(propertyInfos, items.CurrentAddItem);
            }
            else
            {
                fields = this.GetFieldsByPropertyInfos(propertyInfos, items.CurrentItem);
            }

            IList<DataFormDataField> sortedFields = SortFieldsByDisplayOrder(fields);

            return sortedFields;
        }
    }
}
