/*
 * Sets up a JSON formatter that answers only one media type and writes .NET type names into every
 * serialized object, then limits which named types reading may bind. The constructor swaps the
 * media types and installs the nested binder. During deserialization the serializer asks the
 * binder for each named type, and a type that fails the allow check raises an error instead of
 * being returned.
 */
namespace Telerik.BlackDragon.Common.ServiceModel.Http.Formatting
{
    using System;
    using System.Globalization;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public class WelmelinJsonFormatter : JsonFormatter
    {
        public WelmelinJsonFormatter()
        {
            // Clearing first leaves the custom media type as the only one this formatter matches.
            this.SupportedMediaTypes.Clear();
            this.SupportedMediaTypes.Add(KnownMediaTypes.WelmelinJson);
            // Objects mode writes a type name for each object, so reading relies on the binder
            // installed next to resolve those names.
            this.SerializerSettings.TypeNameHandling = TypeNameHandling.Objects;
            this.SerializerSettings.SerializationBinder = new ContractTypeBinder();
        }

        /// <summary>
        /// Binds only the types these messages carry: the product's own types, and the framework's
        /// values and collections that hold them.
        /// </summary>
        private sealed class ContractTypeBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                var type = base.BindToType(assemblyName, typeName);
                if (!IsAllowed(type))
                {
                    throw new JsonSerializationException(string.Format(CultureInfo.InvariantCulture, "Type '{0}' is not allowed.", typeName));
                }

                return type;
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their innermost element type, so string[][] is checked as
                // string.
                while (type.IsArray)
                {
                    type = type.GetElementType();
                }

                // A closed generic passes only if its definition and every argument pass;
                // List<string> checks List<> and then string.
                if (type.IsGenericType && !type.IsGenericTypeDefinition)
                {
                    return IsAllowed(type.GetGenericTypeDefinition()) && type.GetGenericArguments().All(IsAllowed);
                }

                var assemblyName = type.Assembly.GetName().Name;
                if (assemblyName.StartsWith("Telerik.BlackDragon.", StringComparison.Ordinal) || assemblyName.StartsWith("Telerik.BralaRio.", StringComparison.Ordinal))
                {
                    return true;
                }

                if (type.IsEnum || type == typeof(object) || type == typeof(string) || type == typeof(Version) || type == typeof(Uri))
                {
                    return true;
                }

                // Other core-library types pass only as value types or as types in the two
                // collection namespaces, such as int or the open Dictionary<,>.
                return type.Assembly == typeof(object).Assembly && (type.IsValueType || type.Namespace == "System.Collections" || type.Namespace == "System.Collections.Generic");
            }
        }
    }
}
