namespace Telerik.BlackDragon.Common.Validation.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// A JSON schema of a project file: the object's "properties", the names in "required", and each property's
    /// "default".
    /// </summary>
    public class JsonSchema : ISchema
    {
        private readonly JObject properties;

        private readonly string[] required;

        public JsonSchema(string id, JObject schema)
        {
            this.Id = (string)schema["id"] ?? id;
            this.properties = schema["properties"] as JObject ?? new JObject();
            var requiredNames = schema["required"] as JArray;
            this.required = requiredNames != null ? requiredNames.Select(name => (string)name).ToArray() : new string[0];
        }

        public string Id { get; private set; }

        public IEnumerable<string> PropertyNames
        {
            get { return this.properties.Properties().Select(property => property.Name); }
        }

        public IEnumerable<string> RequiredPropertyNames
        {
            get { return this.required; }
        }

        public bool HasProperty(string propertyName)
        {
            return this.properties.Properties().Any(property => string.Equals(property.Name, propertyName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// The default value the schema gives the property, or null.
        /// </summary>
        public JToken GetDefaultValue(string propertyName)
        {
            var property = this.properties[propertyName] as JObject;
            return property != null ? property["default"] : null;
        }

        /// <summary>
        /// The values the schema's "enum" allows for the property, in schema order; none when it lists no enum.
        /// </summary>
        public IEnumerable<string> GetAllowedValues(string propertyName)
        {
            var property = this.properties[propertyName] as JObject;
            var values = property != null ? property["enum"] as JArray : null;
            return values != null ? values.Select(value => (string)value).ToArray() : new string[0];
        }
    }
}
