/*
 * Wraps a JObject of variable names to string values, and every read and write goes straight to
 * that object. When the object belongs to a larger JSON document, the changes therefore appear in
 * that document.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Common.Data.DependencyVariables
{
    public class PackageJsonVariables : IDependencyVariables
    {
        private readonly JObject variablesData;

        /// <summary>
        /// Starts from an empty JSON object.
        /// </summary>
        public PackageJsonVariables()
            : this(JObject.FromObject(new Dictionary<string, string>()))
        {
        }

        public PackageJsonVariables(IDictionary<string, string> dependencyVariables)
            : this(JObject.FromObject(dependencyVariables))
        {
        }

        public PackageJsonVariables(JObject variablesData)
        {
            this.variablesData = variablesData;
        }

        public bool IsEmpty
        {
            get
            {
                return !variablesData.Properties().Any();
            }
        }

        public IReadOnlyDictionary<string, string> Data
        {
            get
            {
                // Builds a new dictionary on each call; edits to it do not reach the JObject.
                return variablesData.ToObject<Dictionary<string, string>>();
            }
        }

        public string GetValue(string variableName)
        {
            JToken token;
            if(variablesData.TryGetValue(variableName, out token))
            {
                // Converts the stored token to a string; a missing name gives null instead.
                return token.Value<string>();
            }

            return null;
        }

        public void SetValue(string variableName, object variableValue)
        {
            // Stores the value's ToString text; a null argument reaches ToString here, and only
            // the string overload maps null.
            this.SetValue(variableName, variableValue.ToString());
        }

        public void SetValue(string variableName, string variableValue)
        {
            // Null is stored as an empty string, so a set variable never holds JSON null.
            variableValue = variableValue ?? string.Empty;
            variablesData[variableName] = variableValue;
        }

        public void RemoveValue(string variableName)
        {
            this.variablesData.Remove(variableName);
        }
    }
}
