/*
 * Holds the variables of one dependency as a string-to-string map, in which a null or empty value
 * is never stored, and serializes it as a flat JSON object. Both SetValue overloads end in the
 * string overload, which removes the key instead of storing an empty value.
 */
namespace Telerik.BlackDragon.Common.Data.DependencyVariables
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Reflection;
    using Newtonsoft.Json;

    [JsonConverter(typeof(JsonValueConverter))]
    public class DependencyVariables : IDependencyVariables
    {
        /// <summary>
        /// Kept by reference from the constructor; subclasses can reach it directly because it is
        /// protected.
        /// </summary>
        protected readonly IDictionary<string, string> variables;

        public bool IsEmpty
        {
            get { return this.variables.Count == 0; }
        }

        /// <summary>
        /// A read-only wrapper over the live dictionary, not a snapshot, so later changes show
        /// through it.
        /// </summary>
        public IReadOnlyDictionary<string, string> Data
        {
            get { return new ReadOnlyDictionary<string, string>(this.variables); }
        }

        public DependencyVariables()
            : this(new Dictionary<string, string>())
        {
        }

        public DependencyVariables(IDictionary<string, string> variables)
        {
            this.variables = variables;
        }

        public string GetValue(string variableName)
        {
            string value;
            // A missing name gives null, the same result as a removed variable.
            return this.variables.TryGetValue(variableName, out value) ? value : null;
        }

        public void SetValue(string variableName, object variableValue)
        {
            // Convert.ToString uses the current culture for formattable values and turns null into
            // an empty string, which the string overload then treats as a removal.
            this.SetValue(variableName, Convert.ToString(variableValue));
        }

        public virtual void SetValue(string variableName, string variableValue)
        {
            // For example, SetValue("port", "") removes "port" instead of storing "".
            if (string.IsNullOrEmpty(variableValue))
            {
                this.RemoveValue(variableName);
                return;
            }

            this.variables[variableName] = variableValue;
        }

        public virtual void RemoveValue(string variableName)
        {
            this.variables.Remove(variableName);
        }

        public class JsonValueConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(DependencyVariables).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter jsonWriter, object currentValue, JsonSerializer jsonSerializer)
            {
                var projectVariables = (DependencyVariables)currentValue;

                // Writes only the inner map, as in {"name":"value"}.
                jsonSerializer.Serialize(jsonWriter, projectVariables.variables);
            }

            public override object ReadJson(JsonReader jsonReader, Type objectType, object existingValue, JsonSerializer jsonSerializer)
            {
                var variables = jsonSerializer.Deserialize<IDictionary<string, string>>(jsonReader);

                // Wraps the deserialized dictionary directly, without copying it.
                return new DependencyVariables(variables);
            }
        }
    }
}
