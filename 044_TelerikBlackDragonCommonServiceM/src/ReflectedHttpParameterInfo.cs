/*
 * Wraps a reflected method parameter and decides where a request supplies its value. A
 * ParameterBindingAttributeBase on the parameter always wins. Otherwise, simple types, types whose
 * TypeConverter accepts strings, and types for which IsRoutedContract holds bind from the route,
 * and everything else binds from the body. FromQuery can therefore only be reached through an
 * attribute. Attributes are cached in a Lazy field, but the constructor decides the binding right
 * away, so they are read at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.ComponentModel;

namespace Telerik.BlackDragon.Common.ServiceModel.Http
{
    public class ReflectedHttpParameterInfo
    {
        private readonly ParameterInfo parameter;
        private readonly Lazy<Object[]> customAttributes;

        public ParameterInfo ParameterInfo
        {
            get { return this.parameter; }
        }

        public string ParameterName
        {
            get { return this.parameter.Name; }
        }

        public Type ParameterType
        {
            get { return this.parameter.ParameterType; }
        }

        public ParameterBinding Binding{ get; private set; }

        public ReflectedHttpParameterInfo(ParameterInfo parameter)
        {
            this.parameter = parameter;
            this.customAttributes = new Lazy<object[]>(() => this.parameter.GetCustomAttributes(true));
            // The Lazy field must be assigned before this call, because GetParameterBinding reads
            // the attributes through it.
            this.Binding = GetParameterBinding();
        }

        public virtual Collection<T> GetCustomAttributes<T>()
        {
            // Each call builds a new filtered list over the cached attributes; the Collection
            // wraps a read-only view, so modifying it throws NotSupportedException.
            var customAttributeCollection = new ReadOnlyCollection<T>(this.customAttributes.Value.OfType<T>().ToList());
            return new Collection<T>(customAttributeCollection);
        }

        private ParameterBinding GetParameterBinding()
        {
            var bindingAttribute = this.GetCustomAttributes<ParameterBindingAttributeBase>().FirstOrDefault();
            if (bindingAttribute != null)
            {
                return bindingAttribute.Binding;
            }

            var underlyingType = this.parameter.ParameterType;
            var nullableType = Nullable.GetUnderlyingType(underlyingType);
            if (nullableType != null)
            {
                underlyingType = nullableType;
            }

            // For example, int, Guid and enums go to the route (enums through their
            // EnumConverter), while a plain class with no string converter goes to the body.
            if (IsSimpleType(this.parameter.ParameterType) || HasStringConverter(this.parameter.ParameterType) || this.parameter.ParameterType.IsRoutedContract())
            {
                return ParameterBinding.FromRoute;
            }

            return ParameterBinding.FromBody;
        }

        /// <summary>
        /// Type.IsPrimitive covers bool, char, the integer and floating-point types and
        /// IntPtr/UIntPtr, but not decimal, which is why decimal is listed separately.
        /// </summary>
        private static bool IsSimpleType(Type type)
        {
            return type.IsPrimitive || type.Equals(typeof(string)) || type.Equals(typeof(DateTime)) || type.Equals(typeof(decimal)) || type.Equals(typeof(Guid)) || type.Equals(typeof(DateTimeOffset)) || type.Equals(typeof(TimeSpan));
        }

        private static bool HasStringConverter(Type type)
        {
            // This asks TypeDescriptor for the type's converter, so a TypeConverterAttribute on a
            // custom type is enough to make it route-bound.
            return TypeDescriptor.GetConverter(type).CanConvertFrom(typeof(string));
        }
    }
}
