/*
 * Builds one editable property set that stands for one or more objects at once. The constructor
 * runs three steps in a fixed order. ConstructPropertySet decides which properties appear by
 * merging each item's browsable properties. DeterminePropertyValues reads every item's value and
 * read-only state for those properties. PopulateCurrentPropertySet then writes one value per
 * property name into the dynamic PropertySet. PropertyInfos carries the state between the steps,
 * and each step reads what the previous one stored there, so their order cannot change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using Telerik.Windows.Data;

namespace Telerik.Windows.Controls.Data.PropertyGrid
{
    public class PropertySetViewModel : ViewModelBase
    {
        /// <summary>
        /// Typed as dynamic so values can be assigned by property name through the indexer in
        /// PopulateCurrentPropertySet; the public getter returns it as PropertySet.
        /// </summary>
        private readonly dynamic currentPropertySet;

        public PropertySet CurrentPropertySet
        {
            get { return this.currentPropertySet; }
        }

        public PropertySetViewModel()
        {
            this.currentPropertySet = new PropertySet();
        }

        /// <summary>
        /// Shared by the three construction steps and null until ConstructPropertySet sees an item.
        /// It is usually a deferred LINQ query built from Intersect, Union or Select, so it is
        /// re-evaluated each time it is enumerated.
        /// </summary>
        internal IEnumerable<PropertySetPropertyInfo> PropertyInfos { get; set; }

        public PropertySetViewModel(IEnumerable<object> items, PropertySetOperation operation, Func<string, object, string> validationFunction = null)
        {
            if (validationFunction != null)
                this.currentPropertySet = new PropertySet(validationFunction);
            else
                this.currentPropertySet = new PropertySet();

            // With an empty items sequence PropertyInfos stays null here, the next step yields no
            // properties, and the set ends up empty.
            this.ConstructPropertySet(items, operation);

            this.DeterminePropertyValues(items);

            this.PopulateCurrentPropertySet();
        }

        /// <summary>
        /// When there is no single common value, because items differ or all are null, it tries to
        /// supply a fresh default instance instead. For example, a List&lt;string&gt; property gets
        /// an empty list. Types without a public parameterless constructor, such as string, stay
        /// null.
        /// </summary>
        internal void PopulateCurrentPropertySet()
        {
            foreach (var propertyInfo in this.PropertyInfos)
            {
                var value = propertyInfo.CurrentContextValue;
                if (value == null)
                {
                    // Switching a primitive type to its Nullable<T> form lets the property's type
                    // admit the null that stands for a mixed or missing value.
                    if (propertyInfo.PropertyType.IsPrimitive)
                    {
                        propertyInfo.PropertyType = typeof(Nullable<>).MakeGenericType(propertyInfo.PropertyType);
                    }
                    try
                    {
                        if (propertyInfo.PropertyType.GetConstructor(Type.EmptyTypes) != null && !propertyInfo.PropertyType.IsInterface && !propertyInfo.PropertyType.IsAbstract)
                        {
                            value = Activator.CreateInstance(propertyInfo.PropertyType);
                        }
                    }
                    catch
                    {
                        // A constructor that throws leaves this one property null instead of
                        // aborting the whole loop.
                        value = null;
                    }
                }

                this.currentPropertySet[propertyInfo.PropertyName] = value;
            }
        }

        /// <summary>
        /// Item3 holds the distinct non-null values, so a single one becomes the shared value and
        /// more than one means the items differ. Values 5, 5 and null give 5; values 5 and 7 give
        /// null. The property is read-only if any item reports it as read-only.
        /// </summary>
        internal void DeterminePropertyValues(IEnumerable<object> items)
        {
            this.PropertyInfos = this.DeterminePropertyValuesBase(items)
                .Select(tup => new PropertySetPropertyInfo
                {
                    PropertyName = tup.Item1,
                    PropertyType = tup.Item2,
                    CurrentContextValue = tup.Item3.Count() > 1 ? null : tup.Item3.FirstOrDefault(),
                    IsReadOnly = tup.Item4.Any(val => val == true),
                    CustomAttributes = tup.Item5
                });
        }

        /// <summary>
        /// Returns one tuple per property: name, type, distinct non-null values, per-item read-only
        /// flags and custom attributes. When PropertyInfos is null it returns an empty list.
        /// </summary>
        internal IEnumerable<Tuple<string, Type, IEnumerable<object>, IEnumerable<bool>, object[]>> DeterminePropertyValuesBase(IEnumerable<object> items)
        {
            var propertyInfoValues = new List<Tuple<string, Type, IEnumerable<object>, IEnumerable<bool>, object[]>>();

            if (this.PropertyInfos != null)
            {
                foreach (var propertyInfo in this.PropertyInfos)
                {
                    CollectPropertyValues(items, propertyInfoValues, propertyInfo, propertyInfo.CustomAttributes);
                }
            }

            return propertyInfoValues;
        }

        /// <summary>
        /// Nulls are dropped after Distinct, so items that lack the property or hold null never
        /// count as a differing value.
        /// </summary>
        private static void CollectPropertyValues(IEnumerable<object> items, List<Tuple<string, Type, IEnumerable<object>, IEnumerable<bool>, object[]>> propertyInfoValues, PropertySetPropertyInfo propertyInfo, object[] customAttributes)
        {
            var buffContextValues = new List<object>();
            var buffIsReadonlyValues = new List<bool>();

            foreach (var item in items)
            {
                GetPropertyValues(propertyInfo, buffContextValues, buffIsReadonlyValues, item);
            }

            var valInfo = new Tuple<string, Type, IEnumerable<object>, IEnumerable<bool>, object[]>(propertyInfo.PropertyName, propertyInfo.PropertyType,
                buffContextValues.Distinct().Where(val => val != null), buffIsReadonlyValues, customAttributes);
            propertyInfoValues.Add(valInfo);
        }

        /// <summary>
        /// Prefers the item's type descriptor when it has one, so properties are read the same way
        /// GetPropertyInfos discovered them. An item without the property adds null and false,
        /// which later drop out or count as writable.
        /// </summary>
        private static void GetPropertyValues(PropertySetPropertyInfo propertyInfo, List<object> buffContextValues, List<bool> buffIsReadonlyValues, object item)
        {
            // Any exception is swallowed; a throwing getter means this item adds an entry to
            // neither list.
            try
            {
                var customTypeDescriptor = item as ICustomTypeDescriptor;
                if (customTypeDescriptor != null)
                {
                    // Suppressing this exception as some objects might consist of indexers
                    PropertyDescriptor propertyDescriptor = customTypeDescriptor.GetProperties().Cast<PropertyDescriptor>().FirstOrDefault(pd => pd.Name == propertyInfo.PropertyName);

                    if (propertyDescriptor != null)
                    {
                        buffContextValues.Add(propertyDescriptor.GetValue(item));
                        buffIsReadonlyValues.Add(propertyDescriptor.IsReadOnly);
                    }
                    else
                    {
                        buffContextValues.Add(null);
                        buffIsReadonlyValues.Add(false);
                    }
                }
                else
                {
                    PropertyInfo proptInfo = item.GetType().GetProperty(propertyInfo.PropertyName);

                    if (proptInfo != null)
                    {
                        buffContextValues.Add(proptInfo.GetValue(item, null));

                        buffIsReadonlyValues.Add(IsReadOnlyProperty(propertyInfo, item));
                    }
                    else
                    {
                        buffContextValues.Add(null);
                        buffIsReadonlyValues.Add(false);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// A property without a public setter is read-only; otherwise the decision goes to
        /// ItemPropertyInfoExtensions.IsReadOnly for the same property.
        /// </summary>
        private static bool IsReadOnlyProperty(PropertySetPropertyInfo propertyInfo, object item)
        {
            return item.GetType().GetProperty(propertyInfo.PropertyName).GetSetMethod() == null ||
                   Telerik.Windows.Data.ItemPropertyInfoExtensions.IsReadOnly(new ItemPropertyInfo(propertyInfo.PropertyName, propertyInfo.PropertyType, item.GetType().GetProperty(propertyInfo.PropertyName)));
        }

        /// <summary>
        /// The first item seeds PropertyInfos. With None the loop stops right after seeding, so
        /// only the first item's properties are used. Intersection and Union combine the running
        /// list with each item's list, matching entries by PropertySetPropertyInfo equality.
        /// </summary>
        internal void ConstructPropertySet(IEnumerable<object> items, PropertySetOperation operation)
        {
            foreach (var item in items)
            {
                if (this.PropertyInfos == null)
                {
                    this.PropertyInfos = this.GetPropertyInfos(item);
                }

                if (operation == PropertySetOperation.None)
                {
                    break;
                }

                if (operation == PropertySetOperation.Intersection)
                {
                    this.PropertyInfos = this.PropertyInfos.Intersect(this.GetPropertyInfos(item));
                }
                else
                {
                    this.PropertyInfos = this.PropertyInfos.Union(this.GetPropertyInfos(item));
                }
            }
        }

        /// <summary>
        /// Reflection entries carry the property's custom attributes, including inherited ones, but
        /// leave IsReadOnly unset; IsReadOnlyProperty works it out per item later. Descriptor
        /// entries take IsReadOnly from the descriptor and carry no attributes.
        /// </summary>
        private IEnumerable<PropertySetPropertyInfo> GetPropertyInfos(object item)
        {
            var customTypeDescriptor = item as ICustomTypeDescriptor;

            if (item is ICustomTypeDescriptor)
            {
                return customTypeDescriptor.GetProperties().Cast<PropertyDescriptor>().Where(pd => pd.IsBrowsable).Select(pd => new PropertySetPropertyInfo
                {
                    IsReadOnly = pd.IsReadOnly,
                    PropertyName = pd.Name,
                    PropertyType = pd.PropertyType
                });
            }
            else
            {
                var propertyInfos = item.GetType().GetProperties().Where(pi => IsBrowsable(pi) && ShouldAutoGenerate(pi)).Select(pi => new PropertySetPropertyInfo
                {
                    PropertyName = pi.Name,
                    PropertyType = pi.PropertyType,
                    CustomAttributes = pi.GetCustomAttributes(true)
                });

                return propertyInfos;
            }
        }

        /// <summary>
        /// Hides a property marked EditorBrowsable(Never) or Browsable(false), including inherited
        /// attributes; every other property is browsable.
        /// </summary>
        internal static bool IsBrowsable(PropertyInfo pi)
        {
            if ((null != pi.GetCustomAttribute<EditorBrowsableAttribute>(true)) && (pi.GetCustomAttribute<EditorBrowsableAttribute>(true).State == EditorBrowsableState.Never))
            {
                return false;
            }
            if ((null != pi.GetCustomAttribute<BrowsableAttribute>(true) && (!(pi.GetCustomAttribute<BrowsableAttribute>(true).Browsable))))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// GetAutoGenerateField is checked first because the AutoGenerateField getter throws when
        /// the value was never set. No attribute, or an unset value, means the property is
        /// generated.
        /// </summary>
        private static bool ShouldAutoGenerate(PropertyInfo propertyInfo)
        {
            DisplayAttribute displayAttribute = propertyInfo.GetCustomAttribute<DisplayAttribute>(true);
            if (displayAttribute != null)
            {
                if (!displayAttribute.GetAutoGenerateField().HasValue)
                {
                    return true;
                }
                else
                {
                    return displayAttribute.AutoGenerateField;
                }
            }
            return true;
        }
    }
}
