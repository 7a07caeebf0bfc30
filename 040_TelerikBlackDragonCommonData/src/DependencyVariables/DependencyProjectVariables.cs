/*
 * Keeps string variables grouped by dependency name, one IDependencyVariables object per
 * dependency, and serializes to JSON as a plain object that maps each name to its variables.
 * Writes go through SetValue, which removes on a null or empty value, or through SetValueCore,
 * which creates a dependency's variables object on first use. RemoveValue drops a dependency once
 * its last variable is gone, so IsEmpty means that no dependency holds a value. For example,
 * SetValue("a", "x", "1") followed by SetValue("a", "x", "") removes x, then removes "a", leaving
 * IsEmpty true.
 */
namespace Telerik.BlackDragon.Common.Data.DependencyVariables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Newtonsoft.Json;

    [JsonConverter(typeof(JsonValueConverter))]
    public class DependencyProjectVariables : IDependencyProjectVariables
    {
        /// <summary>
        /// One shared instance built with its own empty dictionary.
        /// </summary>
        public static readonly DependencyProjectVariables Empty = new DependencyProjectVariables();

        /// <summary>
        /// The dictionary passed to the constructor is kept by reference, so changes made here
        /// appear in the caller's dictionary and the reverse.
        /// </summary>
        private readonly IDictionary<string, IDependencyVariables> projectVariables;
        /// <summary>
        /// Optional factory for new per-dependency objects; when null, CreateVariablesObject falls
        /// back to DependencyVariables.
        /// </summary>
        private readonly Func<IDependencyVariables> createDependencyVariables;

        public bool IsEmpty
        {
            get { return this.projectVariables.Count == 0; }
        }

        public DependencyProjectVariables()
            : this(new Dictionary<string, IDependencyVariables>())
        {
        }

        public DependencyProjectVariables(IDictionary<string, IDependencyVariables> projectVariables, Func<IDependencyVariables> createDependencyVariables = null)
        {
            this.projectVariables = projectVariables;
            this.createDependencyVariables = createDependencyVariables;
        }

        public virtual string GetValue(string dependencyName, string variableName)
        {
            IDependencyVariables variables;
            // An unknown dependency gives null, and so does an unknown variable inside a known
            // one.
            if (this.projectVariables.TryGetValue(dependencyName, out variables))
            {
                return variables.GetValue(variableName);
            }

            return null;
        }

        public virtual void SetValue(string dependencyName, string variableName, string variableValue)
        {
            // A null or empty value means "unset", so it is turned into a removal rather than
            // stored.
            if (string.IsNullOrEmpty(variableValue))
            {
                this.RemoveValue(dependencyName, variableName);
                return;
            }

            this.SetValueCore(dependencyName, variableName, variableValue);
        }

        public virtual void RemoveValue(string dependencyName, string variableName)
        {
            IDependencyVariables variables;
            if (this.projectVariables.TryGetValue(dependencyName, out variables))
            {
                variables.RemoveValue(variableName);
                // Pruning here keeps empty dependency entries out of the map and out of the
                // serialized JSON.
                if (variables.IsEmpty)
                {
                    this.projectVariables.Remove(dependencyName);
                }
            }
        }

        public virtual IDependencyVariables GetVariables(string dependencyName)
        {
            IDependencyVariables variables;
            // Returns the stored object itself, so changes made through it change this collection
            // without passing through the pruning in RemoveValue.
            if (this.projectVariables.TryGetValue(dependencyName, out variables))
            {
                return variables;
            }

            return null;
        }

        public virtual void SetVariables(string dependencyName, IDependencyVariables variables)
        {
            // Replaces any existing entry and stores the object as given, even when it is empty.
            this.projectVariables[dependencyName] = variables;
        }

        public virtual void RemoveVariables(string dependencyName)
        {
            this.projectVariables.Remove(dependencyName);
        }

        public virtual void RenameDependency(string oldName, string newName)
        {
            IDependencyVariables variables;
            // Does nothing when oldName is missing; an existing entry under newName is
            // overwritten. Removing before adding makes the same old and new name leave the entry
            // in place.
            if (this.projectVariables.TryGetValue(oldName, out variables))
            {
                this.projectVariables.Remove(oldName);
                this.projectVariables[newName] = variables;
            }
        }

        /// <summary>
        /// Writes without the null-or-empty check, so subclasses can store through it directly; the
        /// value is then handled by the dependency object's own SetValue.
        /// </summary>
        protected void SetValueCore(string dependencyName, string variableName, string variableValue)
        {
            IDependencyVariables dependency;
            // Creates and registers the per-dependency object lazily, so a dependency appears only
            // once it is given a value.
            if (!this.projectVariables.TryGetValue(dependencyName, out dependency))
            {
                dependency = this.CreateVariablesObject();
                this.projectVariables.Add(dependencyName, dependency);
            }

            dependency.SetValue(variableName, variableValue);
        }

        protected virtual IDependencyVariables CreateVariablesObject()
        {
            if (this.createDependencyVariables != null)
            {
                return this.createDependencyVariables();
            }

            return new DependencyVariables();
        }

        /// <summary>
        /// Makes the JSON form the inner dictionary alone, without a wrapper object.
        /// </summary>
        public class JsonValueConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return typeof(DependencyProjectVariables).IsAssignableFrom(objectType);
            }

            public override void WriteJson(JsonWriter jsonWriter, object currentValue, JsonSerializer jsonSerializer)
            {
                var projectVariables = (DependencyProjectVariables)currentValue;

                // Each value is written by its own converter, so the output is nested
                // name-to-string objects.
                jsonSerializer.Serialize(jsonWriter, projectVariables.projectVariables);
            }

            public override object ReadJson(JsonReader jsonReader, Type objectType, object existingValue, JsonSerializer jsonSerializer)
            {
                // Reads every entry as a concrete DependencyVariables; the factory is not
                // restored, so entries created later use DependencyVariables.
                var dictionary = jsonSerializer.Deserialize<IDictionary<string, DependencyVariables>>(jsonReader);

                // ToDictionary copies the entries into a new dictionary that uses the default key
                // comparer.
                return new DependencyProjectVariables(
                    dictionary
                        .ToDictionary(
                            item => item.Key,
                            item => (IDependencyVariables)item.Value));
            }
        }
    }
}
