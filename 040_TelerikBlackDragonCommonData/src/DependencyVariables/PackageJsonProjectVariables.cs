/*
 * Keeps dependency variables in two views at once: the caller's dictionary of JSON tokens and a
 * DependencyProjectVariables built from it. Each public method first turns the dependency name
 * into its storage key by appending "-variables", applies the change to
 * DependencyProjectVariables, then mirrors it into the raw dictionary so the two stay in step. At
 * construction only entries whose key ends in the suffix and whose value is a JSON object are
 * picked up. Each picked entry is wrapped in a PackageJsonVariables that holds the JObject from
 * the dictionary itself, not a copy.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Telerik.BlackDragon.Common.Data.DependencyVariables
{
    public class PackageJsonProjectVariables : IDependencyProjectVariables
    {
        /// <summary>
        /// Appended to every dependency name before lookup, so callers pass bare names and never
        /// the suffixed key.
        /// </summary>
        public const string PackageVariablesKeySuffix = "-variables";

        /// <summary>
        /// The caller's dictionary, written to directly by every mutating method.
        /// </summary>
        private readonly IDictionary<string, JToken> data;
        private readonly DependencyProjectVariables dependencyProjectVariables;

        public PackageJsonProjectVariables(IDictionary<string, JToken> nativeScriptData)
        {
            this.data = nativeScriptData;
            this.dependencyProjectVariables = new DependencyProjectVariables(GetVariablesDictionary(nativeScriptData), () => new PackageJsonVariables());
        }

        public IReadOnlyDictionary<string, JToken> Data
        {
            get
            {
                // The wrapper is a live view over the field, so changes made later through this
                // class show up in a previously returned Data.
                return new ReadOnlyDictionary<string, JToken>(this.data);
            }
        }

        public bool IsEmpty
        {
            get
            {
                return this.dependencyProjectVariables.IsEmpty;
            }
        }

        public string GetValue(string dependencyName, string variableName)
        {
            dependencyName = GetDependencyVariablesKey(dependencyName);

            // A missing dependency or variable becomes an empty string, so callers cannot tell it
            // apart from a value set to empty.
            return this.dependencyProjectVariables.GetValue(dependencyName, variableName) ?? string.Empty;
        }

        public void SetValue(string dependencyName, string variableName, string variableValue)
        {
            dependencyName = GetDependencyVariablesKey(dependencyName);

            this.dependencyProjectVariables.SetValue(dependencyName, variableName, variableValue);

            JToken variablesToken;
            // When the dependency has no entry yet, an empty object is created so the property
            // assignment below has a target.
            if (!this.data.TryGetValue(dependencyName, out variablesToken))
            {
                variablesToken = new JObject();
                this.data[dependencyName] = variablesToken;
            }

            // The string is stored as a JSON value on the dependency's object, whether that object
            // already existed or was just created.
            this.data[dependencyName][variableName] = variableValue;
        }

        public void RemoveValue(string dependencyName, string variableName)
        {
            dependencyName = GetDependencyVariablesKey(dependencyName);

            this.dependencyProjectVariables.RemoveValue(dependencyName, variableName);

            JToken variablesToken;
            if (this.data.TryGetValue(dependencyName, out variablesToken))
            {
                JObject variablesJObject = (JObject)variablesToken;
                variablesJObject.Remove(variableName);

                // Once the last property is removed, the whole key is dropped so no empty
                // "-variables" object is left behind.
                if (!variablesJObject.Properties().Any())
                {
                    this.data.Remove(dependencyName);
                }
            }
        }

        public IDependencyVariables GetVariables(string dependencyName)
        {
            dependencyName = GetDependencyVariablesKey(dependencyName);

            return this.dependencyProjectVariables.GetVariables(dependencyName) ?? new PackageJsonVariables();
        }

        public void SetVariables(string dependencyName, IDependencyVariables variables)
        {
            dependencyName = GetDependencyVariablesKey(dependencyName);

            this.dependencyProjectVariables.SetVariables(dependencyName, variables);

            // The whole entry is replaced by a fresh object built from variables.Data, so
            // properties not present in Data are dropped.
            this.data[dependencyName] = JObject.FromObject(variables.Data);
        }

        public void RemoveVariables(string dependencyName)
        {
            dependencyName = GetDependencyVariablesKey(dependencyName);

            this.dependencyProjectVariables.RemoveVariables(dependencyName);

            this.data.Remove(dependencyName);
        }

        public void RenameDependency(string oldName, string newName)
        {
            oldName = GetDependencyVariablesKey(oldName);
            newName = GetDependencyVariablesKey(newName);

            this.dependencyProjectVariables.RenameDependency(oldName, newName);

            JToken variablesToken;
            // The raw entry moves only if it exists; an existing entry under the new key is
            // overwritten.
            if (this.data.TryGetValue(oldName, out variablesToken))
            {
                this.data.Remove(oldName);
                this.data[newName] = variablesToken;
            }
        }

        private static IDictionary<string, IDependencyVariables> GetVariablesDictionary(IDictionary<string, JToken> data)
        {
            // Other keys and non-object values are ignored; for example "foo-variables": "x" is
            // skipped because its value is a string.
            return data
                .Where(item => item.Key.EndsWith(PackageVariablesKeySuffix) && item.Value.Type == JTokenType.Object)
                .ToDictionary(item => item.Key, item => JTokenToVariables(item.Value));
        }

        private static IDependencyVariables JTokenToVariables(JToken variablesToken)
        {
            JObject variablesJObject = (JObject)variablesToken;
            var variables = new PackageJsonVariables(variablesJObject);
            return variables;
        }

        private static string GetDependencyVariablesKey(string dependencyName)
        {
            // For example "myplugin" becomes "myplugin-variables".
            return string.Format("{0}{1}", dependencyName, PackageVariablesKeySuffix);
        }
    }
}
