// Stand-in for the data core's extension methods (Telerik.Windows.Data): facts about types, conversions,
// property infos, queries and sequences that the control parts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using Expression = System.Linq.Expressions.Expression;

namespace Telerik.Windows.Data
{
    /// <summary>Facts about types.</summary>
    public static class TypeExtensions
    {
        private static readonly Type[] NumericTypes =
        {
            typeof(byte), typeof(sbyte), typeof(short), typeof(ushort), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal),
        };

        /// <summary>True when a value of the type can be used where the other type is expected.</summary>
        public static bool IsCompatibleWith(this Type source, Type target)
        {
            if (source == null || target == null)
            {
                return false;
            }

            if (target.IsAssignableFrom(source))
            {
                return true;
            }

            var sourceCore = source.GetNonNullableType();
            var targetCore = target.GetNonNullableType();
            return sourceCore == targetCore && (!source.IsValueType || target.IsNullableType() || !source.IsNullableType());
        }

        public static bool IsNullableType(this Type type)
        {
            return type != null && Nullable.GetUnderlyingType(type) != null;
        }

        public static Type GetNonNullableType(this Type type)
        {
            return type == null ? null : (Nullable.GetUnderlyingType(type) ?? type);
        }

        public static bool IsNumericType(this Type type)
        {
            return type != null && NumericTypes.Contains(type.GetNonNullableType());
        }

        /// <summary>True for dynamic objects and types that describe their own properties.</summary>
        public static bool IsDynamic(this Type type)
        {
            return type != null && (type == typeof(object) || type.IsDynamicMetaObjectProvider() || typeof(ICustomTypeDescriptor).IsAssignableFrom(type));
        }

        public static bool IsDynamicMetaObjectProvider(this Type type)
        {
            return type != null && typeof(IDynamicMetaObjectProvider).IsAssignableFrom(type);
        }

        /// <summary>The default value of the type (null for reference types).</summary>
        public static object DefaultValue(this Type type)
        {
            return type != null && type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
        }

        /// <summary>True when values of the type can be ordered.</summary>
        public static bool CanSort(this Type type)
        {
            var core = type.GetNonNullableType();
            return core != null && (typeof(IComparable).IsAssignableFrom(core) || core.IsDynamic());
        }

        /// <summary>True when items can be grouped by values of the type (values that compare equal).</summary>
        public static bool CanGroup(this Type type)
        {
            return type != null;
        }

        /// <summary>True for primitive types and other value types (structs, enums).</summary>
        public static bool IsPrimitiveOrValueType(this Type type)
        {
            return type != null && (type.IsPrimitive || type.IsValueType);
        }

        /// <summary>True when values of the type can be compared by a filter.</summary>
        public static bool CanFilter(this Type type)
        {
            var core = type.GetNonNullableType();
            return core != null && (core.IsPrimitive || core.IsEnum || core == typeof(string) || core == typeof(decimal) || core == typeof(DateTime)
                || core == typeof(TimeSpan) || core == typeof(Guid) || typeof(IComparable).IsAssignableFrom(core) || core.IsDynamic());
        }

        /// <summary>The filter operators that make sense for values of the type.</summary>
        public static IEnumerable<FilterOperator> ApplicableFilterOperators(this Type type)
        {
            var core = type.GetNonNullableType();
            var operators = new List<FilterOperator> { FilterOperator.IsEqualTo, FilterOperator.IsNotEqualTo };
            if (core == typeof(string))
            {
                operators.AddRange(new[]
                {
                    FilterOperator.StartsWith, FilterOperator.Contains, FilterOperator.DoesNotContain, FilterOperator.EndsWith,
                    FilterOperator.IsContainedIn, FilterOperator.IsNotContainedIn, FilterOperator.IsEmpty, FilterOperator.IsNotEmpty,
                });
            }

            if (core != typeof(bool) && core != null && (core == typeof(string) || typeof(IComparable).IsAssignableFrom(core)))
            {
                operators.AddRange(new[] { FilterOperator.IsLessThan, FilterOperator.IsLessThanOrEqualTo, FilterOperator.IsGreaterThanOrEqualTo, FilterOperator.IsGreaterThan });
            }

            if (type != null && (!type.IsValueType || type.IsNullableType()))
            {
                operators.AddRange(new[] { FilterOperator.IsNull, FilterOperator.IsNotNull });
            }

            return operators;
        }

        /// <summary>Converts the value to the type; false when it can't.</summary>
        public static bool TryConvert(this object value, Type type, out object result)
        {
            result = null;
            if (type == null)
            {
                return false;
            }

            if (value == null)
            {
                result = type.DefaultValue();
                return !type.IsValueType || type.IsNullableType();
            }

            if (type.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }

            var core = type.GetNonNullableType();
            try
            {
                if (core.IsEnum)
                {
                    result = Enum.Parse(core, value.ToString(), true);
                    return true;
                }

                var converter = TypeDescriptor.GetConverter(core);
                if (converter.CanConvertFrom(value.GetType()))
                {
                    result = converter.ConvertFrom(null, CultureInfo.CurrentCulture, value);
                    return true;
                }

                result = System.Convert.ChangeType(value, core, CultureInfo.CurrentCulture);
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is OverflowException || ex is ArgumentException || ex is NotSupportedException)
            {
                result = null;
                return false;
            }
        }

        /// <summary>True when the text is a dotted path of identifiers (indexers allowed).</summary>
        public static bool IsPropertyPathValid(this string path)
        {
            if (string.IsNullOrWhiteSpace(path))
            {
                return false;
            }

            foreach (var part in path.Split('.'))
            {
                var name = part.Trim();
                if (name.Length == 0)
                {
                    return false;
                }

                if (name.StartsWith("[", StringComparison.Ordinal) && name.EndsWith("]", StringComparison.Ordinal))
                {
                    continue;
                }

                if (!(char.IsLetter(name[0]) || name[0] == '_') || !name.All(c => char.IsLetterOrDigit(c) || c == '_'))
                {
                    return false;
                }
            }

            return true;
        }
    }

    /// <summary>Facts about the properties of an item type.</summary>
    public static class ItemPropertyInfoExtensions
    {
        public static Type Type(this ItemPropertyInfo info)
        {
            return info.PropertyType;
        }

        public static T GetAttribute<T>(this ItemPropertyInfo info) where T : Attribute
        {
            return info.GetAttributes<T>().FirstOrDefault();
        }

        public static IEnumerable<T> GetAttributes<T>(this ItemPropertyInfo info) where T : Attribute
        {
            var descriptor = info.Descriptor as PropertyDescriptor;
            if (descriptor != null)
            {
                return descriptor.Attributes.OfType<T>();
            }

            var property = info.Descriptor as PropertyInfo;
            return property != null ? property.GetCustomAttributes(typeof(T), true).OfType<T>() : Enumerable.Empty<T>();
        }

        /// <summary>The display name: from a Display or DisplayName attribute, else the property name.</summary>
        public static string DisplayName(this ItemPropertyInfo info)
        {
            var display = info.GetAttribute<DisplayAttribute>();
            if (display != null && display.GetName() != null)
            {
                return display.GetName();
            }

            var displayName = info.GetAttribute<DisplayNameAttribute>();
            return displayName != null && !string.IsNullOrEmpty(displayName.DisplayName) ? displayName.DisplayName : info.Name;
        }

        public static bool IsReadOnly(this ItemPropertyInfo info)
        {
            var descriptor = info.Descriptor as PropertyDescriptor;
            if (descriptor != null && descriptor.IsReadOnly)
            {
                return true;
            }

            var property = info.Descriptor as PropertyInfo;
            if (property != null && !property.CanWrite)
            {
                return true;
            }

            var readOnly = info.GetAttribute<ReadOnlyAttribute>();
            var editable = info.GetAttribute<EditableAttribute>();
            return (readOnly != null && readOnly.IsReadOnly) || (editable != null && !editable.AllowEdit);
        }

        /// <summary>True when the property can be edited (for a new item, an Editable attribute's AllowInitialValue counts).</summary>
        public static bool IsEditable(this ItemPropertyInfo info, bool isNewItem)
        {
            var editable = info.GetAttribute<EditableAttribute>();
            if (isNewItem && editable != null && editable.AllowInitialValue)
            {
                return true;
            }

            return !info.IsReadOnly();
        }

        /// <summary>True for properties of simple types (no nested objects to edit).</summary>
        public static bool IsPropertySimple(this ItemPropertyInfo info)
        {
            var type = info.PropertyType.GetNonNullableType();
            return type != null && (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid));
        }

        /// <summary>The Order of a Display attribute, or null.</summary>
        public static int? Order(this ItemPropertyInfo info)
        {
            var display = info.GetAttribute<DisplayAttribute>();
            return display != null ? display.GetOrder() : null;
        }

        /// <summary>The description from a Display or Description attribute, or null.</summary>
        public static string Description(this ItemPropertyInfo info)
        {
            var display = info.GetAttribute<DisplayAttribute>();
            if (display != null && display.GetDescription() != null)
            {
                return display.GetDescription();
            }

            var description = info.GetAttribute<DescriptionAttribute>();
            return description != null ? description.Description : null;
        }

        /// <summary>False when a Display attribute says AutoGenerateField = false or the property is not browsable.</summary>
        public static bool ShouldAutoGenerateField(this ItemPropertyInfo info)
        {
            var display = info.GetAttribute<DisplayAttribute>();
            if (display != null && display.GetAutoGenerateField().HasValue)
            {
                return display.GetAutoGenerateField().Value;
            }

            var browsable = info.GetAttribute<BrowsableAttribute>();
            return browsable == null || browsable.Browsable;
        }

        /// <summary>The AutoGenerateFilter of a Display attribute, or null when it is not set.</summary>
        public static bool? ShouldAutoGenerateFilter(this ItemPropertyInfo info)
        {
            var display = info.GetAttribute<DisplayAttribute>();
            return display != null ? display.GetAutoGenerateFilter() : null;
        }

        /// <summary>The format of a DisplayFormat attribute, or null.</summary>
        public static string DataFormatString(this ItemPropertyInfo info)
        {
            var format = info.GetAttribute<DisplayFormatAttribute>();
            return format != null ? format.DataFormatString : null;
        }

        public static object GetValue(this ItemPropertyInfo info, object item)
        {
            var descriptor = info.Descriptor as PropertyDescriptor;
            if (descriptor != null)
            {
                return descriptor.GetValue(item);
            }

            var property = info.Descriptor as PropertyInfo;
            return property != null ? property.GetValue(item, null) : ObjectDataBinder.GetValue(item, info.Name);
        }

        public static void SetValue(this ItemPropertyInfo info, object item, object value)
        {
            var descriptor = info.Descriptor as PropertyDescriptor;
            if (descriptor != null)
            {
                descriptor.SetValue(item, value);
                return;
            }

            var property = info.Descriptor as PropertyInfo;
            if (property != null)
            {
                property.SetValue(item, value, null);
            }
            else
            {
                ObjectDataBinder.SetValue(item, info.Name, value);
            }
        }
    }

    /// <summary>Finds the properties of item types.</summary>
    public static class ItemPropertyInfoHelper
    {
        /// <summary>The property at the path on the type, or null.</summary>
        public static ItemPropertyInfo GetItemProperty(string propertyPath, Type itemType)
        {
            if (string.IsNullOrEmpty(propertyPath) || itemType == null)
            {
                return null;
            }

            Type type = itemType;
            PropertyDescriptor descriptor = null;
            foreach (var part in propertyPath.Split('.'))
            {
                descriptor = TypeDescriptor.GetProperties(type).Find(part.Trim(), false);
                if (descriptor == null)
                {
                    return null;
                }

                type = descriptor.PropertyType;
            }

            return new ItemPropertyInfo(propertyPath, descriptor.PropertyType, descriptor);
        }

        /// <summary>For strings and primitives there are no columns of properties: the item itself is the one value.</summary>
        /// <summary>One descriptor, "Value", whose value is the item itself (for lists of strings, numbers or nullables).</summary>
        public static PropertyDescriptorCollection GetPropertyDescriptorsForStringOrPrimitiveElementType(Type itemType)
        {
            return new PropertyDescriptorCollection(new PropertyDescriptor[] { new FuncPropertyDescriptor("Value", itemType, itemType, item => item, null) });
        }
    }

    /// <summary>Queries over sequences whose element type is known only at run time.</summary>
    public static class QueryableExtensions
    {
        /// <summary>
        /// The items projected to new instances of the collection's ProjectedType, each descriptor setting one member.
        /// </summary>
        public static IQueryable Select(this IQueryable source, SelectDescriptorCollection selectDescriptors)
        {
            var item = System.Linq.Expressions.Expression.Parameter(source.ElementType, "item");
            var bindings = selectDescriptors.Select(d =>
            {
                var member = selectDescriptors.ProjectedType.GetMember(d.ProjectedMemberName)[0];
                Type memberType = member is PropertyInfo ? ((PropertyInfo)member).PropertyType : ((FieldInfo)member).FieldType;
                var value = d.CreateSelectExpression(item);
                return (System.Linq.Expressions.MemberBinding)System.Linq.Expressions.Expression.Bind(
                    member, value.Type == memberType ? value : System.Linq.Expressions.Expression.Convert(value, memberType));
            });
            var body = System.Linq.Expressions.Expression.MemberInit(System.Linq.Expressions.Expression.New(selectDescriptors.ProjectedType), bindings);
            var selector = System.Linq.Expressions.Expression.Lambda(body, item);
            return source.Provider.CreateQuery(System.Linq.Expressions.Expression.Call(
                typeof(Queryable), "Select", new[] { source.ElementType, selectDescriptors.ProjectedType }, source.Expression, System.Linq.Expressions.Expression.Quote(selector)));
        }

        /// <summary>
        /// The items as a sequence of the run-time type of the first item (the sequence as it is when it is empty).
        /// </summary>
        public static IEnumerable CastToFirstElementType(this IEnumerable source)
        {
            object first = source.Cast<object>().FirstOrDefault();
            if (first == null)
            {
                return source;
            }

            return (IEnumerable)typeof(Enumerable).GetMethod("Cast").MakeGenericMethod(first.GetType()).Invoke(null, new object[] { source });
        }

        public static IList ToIList(this IQueryable source)
        {
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(source.ElementType));
            foreach (var item in source)
            {
                list.Add(item);
            }

            return list;
        }

        public static IQueryable Take(this IQueryable source, int count)
        {
            return source.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Take", new[] { source.ElementType }, source.Expression, Expression.Constant(count)));
        }

        /// <summary>The distinct values of the selector over the source.</summary>
        public static IQueryable SelectDistinct(this IQueryable source, LambdaExpression selector)
        {
            var select = Expression.Call(typeof(Queryable), "Select", new[] { source.ElementType, selector.Body.Type }, source.Expression, Expression.Quote(selector));
            var distinct = Expression.Call(typeof(Queryable), "Distinct", new[] { selector.Body.Type }, select);
            return source.Provider.CreateQuery(distinct);
        }

        /// <summary>The distinct values of a member path over the source, typed as memberType.</summary>
        public static IQueryable SelectDistinct(this IQueryable source, Type memberType, string memberPath)
        {
            var parameter = Expression.Parameter(source.ElementType, "item");
            var body = Telerik.Windows.Data.Expressions.MemberAccessExpressionBuilderBase.MemberAccess(parameter, memberPath, memberType, new Telerik.Windows.Data.Expressions.ExpressionBuilderOptions());
            return source.SelectDistinct(Expression.Lambda(body, parameter));
        }

        /// <summary>The items in their natural order.</summary>
        public static IQueryable Ordered(this IQueryable source)
        {
            var item = Expression.Parameter(source.ElementType, "item");
            return source.OrderBy(Expression.Lambda(item, item));
        }

        public static IQueryable OrderBy(this IQueryable source, LambdaExpression keySelector)
        {
            return source.Provider.CreateQuery(Expression.Call(typeof(Queryable), "OrderBy", new[] { source.ElementType, keySelector.Body.Type }, source.Expression, Expression.Quote(keySelector)));
        }

        /// <summary>The items ordered by the group keys, outermost first (the view forms the groups from this order).</summary>
        public static IQueryable GroupBy(this IQueryable source, IEnumerable<IGroupDescriptor> groupDescriptors)
        {
            return source.OrderByKeys(groupDescriptors.Select(g => Tuple.Create<Func<ParameterExpression, Expression>, bool>(g.CreateGroupKeyExpression, g.SortDirection == ListSortDirection.Descending)));
        }

        /// <summary>The items of one page (all of them when the page size is 0).</summary>
        public static IQueryable Page(this IQueryable source, int pageIndex, int pageSize)
        {
            if (pageSize <= 0)
            {
                return source;
            }

            var skipped = Expression.Call(typeof(Queryable), "Skip", new[] { source.ElementType }, source.Expression, Expression.Constant(Math.Max(0, pageIndex) * pageSize));
            return source.Provider.CreateQuery(skipped).Take(pageSize);
        }

        /// <summary>The items ordered by the sort descriptors, the first one outermost.</summary>
        public static IQueryable Sort(this IQueryable source, IEnumerable<ISortDescriptor> sortDescriptors)
        {
            return source.OrderByKeys(sortDescriptors.Select(d => Tuple.Create<Func<ParameterExpression, Expression>, bool>(d.CreateSortKeyExpression, d.SortDirection == ListSortDirection.Descending)));
        }

        /// <summary>The items ordered by each key in turn (each key: its expression over the item, and whether it descends).</summary>
        private static IQueryable OrderByKeys(this IQueryable source, IEnumerable<Tuple<Func<ParameterExpression, Expression>, bool>> keys)
        {
            var item = Expression.Parameter(source.ElementType, "item");
            var expression = source.Expression;
            bool first = true;
            foreach (var key in keys)
            {
                var body = key.Item1(item);
                string method = (first ? "OrderBy" : "ThenBy") + (key.Item2 ? "Descending" : string.Empty);
                expression = Expression.Call(typeof(Queryable), method, new[] { source.ElementType, body.Type }, expression, Expression.Quote(Expression.Lambda(body, item)));
                first = false;
            }

            return first ? source : source.Provider.CreateQuery(expression);
        }

        public static IQueryable Where(this IQueryable source, LambdaExpression predicate)
        {
            return source.Provider.CreateQuery(Expression.Call(typeof(Queryable), "Where", new[] { source.ElementType }, source.Expression, Expression.Quote(predicate)));
        }

        /// <summary>The items that pass every filter.</summary>
        public static IQueryable Where(this IQueryable source, IEnumerable<IFilterDescriptor> filters)
        {
            var item = Expression.Parameter(source.ElementType, "item");
            Expression body = null;
            foreach (var filter in filters)
            {
                var part = filter.CreateFilterExpression(item);
                body = body == null ? part : Expression.AndAlso(body, part);
            }

            return body == null ? source : source.Where(Expression.Lambda(body, item));
        }

        /// <summary>True for the in-memory LINQ provider.</summary>
        public static bool IsLinqToObjectsProvider(this IQueryProvider provider)
        {
            return provider != null && provider.GetType().FullName.StartsWith("System.Linq.EnumerableQuery", StringComparison.Ordinal);
        }
    }

    /// <summary>Sequence helpers.</summary>
    public static class EnumerableExtensions
    {
        public static int Count(this IEnumerable source)
        {
            var collection = source as ICollection;
            return collection != null ? collection.Count : Enumerable.Count(source.Cast<object>());
        }

        /// <summary>The position of the item in the sequence, or -1.</summary>
        public static int IndexOf(this IEnumerable source, object item)
        {
            int index = 0;
            foreach (var current in source)
            {
                if (object.Equals(current, item))
                {
                    return index;
                }

                index++;
            }

            return -1;
        }

        public static bool IsNotEmpty<T>(this IEnumerable<T> source)
        {
            return source != null && source.Any();
        }

        public static bool IsNotEmpty(this IEnumerable source)
        {
            if (source == null)
            {
                return false;
            }

            var enumerator = source.GetEnumerator();
            try
            {
                return enumerator.MoveNext();
            }
            finally
            {
                var disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        /// <summary>The items and, depth first, all their descendants.</summary>
        public static IEnumerable<T> SelectRecursive<T>(this IEnumerable<T> source, Func<T, IEnumerable<T>> children)
        {
            foreach (var item in source)
            {
                yield return item;
                var inner = children(item);
                if (inner != null)
                {
                    foreach (var descendant in inner.SelectRecursive(children))
                    {
                        yield return descendant;
                    }
                }
            }
        }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>Orders item properties by the Order of their Display attribute; properties without one come after (as order 10000).</summary>
    public sealed class ItemPropertyInfoOrderComparer : IComparer<ItemPropertyInfo>
    {
        public static readonly ItemPropertyInfoOrderComparer Instance = new ItemPropertyInfoOrderComparer();

        public int Compare(ItemPropertyInfo x, ItemPropertyInfo y)
        {
            return (x != null ? x.Order() ?? 10000 : 10000).CompareTo(y != null ? y.Order() ?? 10000 : 10000);
        }
    }

    /// <summary>Descriptors of properties: item property infos, data tables, XML nodes, attributes.</summary>
    public static class PropertyDescriptorExtensions
    {
        public static ItemPropertyInfo ToItemProperty(this PropertyDescriptor descriptor)
        {
            return new ItemPropertyInfo(descriptor.Name, descriptor.PropertyType, descriptor);
        }

        /// <summary>The column descriptors of a table (those its rows show).</summary>
        public static PropertyDescriptorCollection GetPropertyDescriptorCollection(this System.Data.DataTable table)
        {
            return ((ITypedList)table.DefaultView).GetItemProperties(null);
        }

        /// <summary>True when the type implements IEquatable of itself.</summary>
        public static bool IsIEquatable(this Type type)
        {
            return type != null && typeof(IEquatable<>).MakeGenericType(type).IsAssignableFrom(type);
        }

        /// <summary>The description of a member (an enum value, say) from a Description or Display attribute, or null.</summary>
        public static string Description(this MemberInfo member)
        {
            var description = member.GetCustomAttributes(typeof(DescriptionAttribute), true).OfType<DescriptionAttribute>().FirstOrDefault();
            if (description != null)
            {
                return description.Description;
            }

            var display = member.GetCustomAttributes(typeof(DisplayAttribute), true).OfType<DisplayAttribute>().FirstOrDefault();
            return display != null ? display.GetDescription() : null;
        }
    }

    /// <summary>Property descriptors of list items that have no CLR properties of interest.</summary>
    public static class ListBindingHelper
    {
        /// <summary>One descriptor per attribute (named as the attribute) and per child element (named as the element, valued by its text) of the node.</summary>
        public static PropertyDescriptorCollection GetXmlNodeProperties(System.Xml.XmlNode node)
        {
            var descriptors = new List<PropertyDescriptor>();
            if (node != null)
            {
                if (node.Attributes != null)
                {
                    foreach (System.Xml.XmlAttribute attribute in node.Attributes)
                    {
                        var name = attribute.Name;
                        descriptors.Add(new FuncPropertyDescriptor(name, typeof(System.Xml.XmlNode), typeof(string),
                            item => { var a = ((System.Xml.XmlNode)item).Attributes[name]; return a != null ? a.Value : null; },
                            (item, value) => { var a = ((System.Xml.XmlNode)item).Attributes[name]; if (a != null) a.Value = Convert.ToString(value, CultureInfo.InvariantCulture); }));
                    }
                }

                foreach (var element in node.ChildNodes.OfType<System.Xml.XmlElement>())
                {
                    if (!descriptors.Any(d => d.Name == element.Name))
                    {
                        var name = element.Name;
                        descriptors.Add(new FuncPropertyDescriptor(name, typeof(System.Xml.XmlNode), typeof(string),
                            item => { var e = ((System.Xml.XmlNode)item)[name]; return e != null ? e.InnerText : null; },
                            (item, value) => { var e = ((System.Xml.XmlNode)item)[name]; if (e != null) e.InnerText = Convert.ToString(value, CultureInfo.InvariantCulture); }));
                    }
                }
            }

            return new PropertyDescriptorCollection(descriptors.ToArray());
        }
    }
}

namespace Telerik.Windows.Data
{
    /// <summary>A property read (and, when a setter is given, written) through delegates.</summary>
    internal sealed class FuncPropertyDescriptor : PropertyDescriptor
    {
        private readonly Type componentType;
        private readonly Type propertyType;
        private readonly Func<object, object> getter;
        private readonly Action<object, object> setter;

        public FuncPropertyDescriptor(string name, Type componentType, Type propertyType, Func<object, object> getter, Action<object, object> setter)
            : base(name, null)
        {
            this.componentType = componentType;
            this.propertyType = propertyType;
            this.getter = getter;
            this.setter = setter;
        }

        public override Type ComponentType
        {
            get { return this.componentType; }
        }

        public override bool IsReadOnly
        {
            get { return this.setter == null; }
        }

        public override Type PropertyType
        {
            get { return this.propertyType; }
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override object GetValue(object component)
        {
            return component == null ? null : this.getter(component);
        }

        public override void ResetValue(object component)
        {
        }

        public override void SetValue(object component, object value)
        {
            if (this.setter == null)
            {
                throw new NotSupportedException(this.Name + " is read-only.");
            }

            this.setter(component, value);
            this.OnValueChanged(component, EventArgs.Empty);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
