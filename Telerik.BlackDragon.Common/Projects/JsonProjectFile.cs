namespace Telerik.BlackDragon.Common.Projects
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text.RegularExpressions;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Telerik.BlackDragon.Common.Validation;
    using Telerik.BlackDragon.Common.Validation.Implementation;

    /// <summary>
    /// The JSON project files of one folder: ".abproject" with the general values and ".&lt;configuration&gt;.abproject"
    /// files with the values of a build configuration, each a JSON object of properties whose values are text,
    /// numbers, true/false or lists.
    /// </summary>
    public class JsonProjectFile : IJsonProjectFile
    {
        private const string ProjectFileName = ".abproject";

        /// <summary>
        /// The configuration part has no dots or slashes: ".debug.abproject" matches,
        /// ".a.b.abproject" does not.
        /// </summary>
        private static readonly Regex ProjectFileNamePattern = new Regex(
            @"^\.(?:(?<configuration>[^.\\/]+)\.)?abproject$",
            RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);

        private readonly string directory;

        private readonly ISchemaResolver<ISchema> schemaResolver;

        private readonly ISchema schema;

        /// <summary>
        /// Configuration names ignore case, so "Debug" and "debug" refer to the same values.
        /// </summary>
        private readonly Dictionary<string, JObject> configurationProperties = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        private JObject properties = new JObject();

        internal JsonProjectFile(string directory, ISchemaResolver<ISchema> schemaResolver, ISchema schema)
        {
            this.directory = directory;
            this.schemaResolver = schemaResolver;
            this.schema = schema;
        }

        public event EventHandler<JsonProjectPropertyChangedEventArgs> PropertyChanged;

        public string Path
        {
            get { return System.IO.Path.Combine(this.directory, ProjectFileName); }
        }

        public bool IsDirty { get; private set; }

        public IEnumerable<string> Configurations
        {
            // Returns a copy, so callers may keep enumerating while configurations are added.
            get { return this.configurationProperties.Keys.ToArray(); }
        }

        /// <summary>
        /// True for ".abproject" and for configuration files such as ".debug.abproject", in any case.
        /// </summary>
        public static bool IsJsonProjectFileName(string fileName)
        {
            // GetFileName lets full paths be passed in.
            return fileName != null && ProjectFileNamePattern.IsMatch(System.IO.Path.GetFileName(fileName));
        }

        public IEnumerable<string> GetConfigurations()
        {
            return this.Configurations;
        }

        public string GetProperty(string propertyName, string configuration = null)
        {
            JObject configurationValues;
            JToken value = null;
            if (configuration != null && this.configurationProperties.TryGetValue(configuration, out configurationValues))
            {
                // A property set to JSON null in the configuration still overrides the general
                // value: it is a token, not a missing entry, and reads as null.
                value = configurationValues[propertyName];
            }

            // A property missing from the configuration, or an unknown configuration, falls back
            // to the general value.
            return this.ConvertPropertyValueToString(value ?? this.properties[propertyName]);
        }

        /// <summary>
        /// A property that holds a list keeps holding one: the text is split at ';'.
        /// </summary>
        public void SetProperty(string propertyName, string propertyValue, string configuration = null)
        {
            // Asking for a configuration not yet known adds it, even when nothing changes, and
            // Save then writes its file.
            var target = configuration == null ? this.properties : this.GetConfigurationProperties(configuration);
            var oldValue = target[propertyName];
            // New values are stored as strings, so "5" stays a string; "a;;b" on a list gives
            // ["a","b"], and null replaces a list with a null value.
            JToken newValue = oldValue is JArray && propertyValue != null
                ? new JArray(propertyValue.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                : new JValue(propertyValue);
            // An unchanged value neither marks the file dirty nor raises the event.
            if (JToken.DeepEquals(oldValue, newValue))
            {
                return;
            }

            target[propertyName] = newValue;
            this.IsDirty = true;
            this.RaisePropertyChanged(propertyName, oldValue, newValue, configuration);
        }

        public void RemoveProperty(string propertyName)
        {
            // Removes the property from the general values and from every configuration, raising
            // one event for each object that held it.
            this.RemoveProperty(this.properties, propertyName, null);
            foreach (var configuration in this.configurationProperties)
            {
                this.RemoveProperty(configuration.Value, propertyName, configuration.Key);
            }
        }

        public void SetArgument(string placeholder, string value)
        {
            // Only string values are changed, nested lists included, in every file; property names
            // are left as they are.
            var texts = this.AllObjects()
                .SelectMany(values => values.Descendants())
                .OfType<JValue>()
                .Where(text => text.Type == JTokenType.String && ((string)text.Value).Contains(placeholder))
                .ToArray();
            foreach (var text in texts)
            {
                // The placeholder must not be empty, since string.Replace throws for that; with
                // "$n$" and "App", "$n$.apk" becomes "App.apk", and no PropertyChanged event is
                // raised.
                text.Value = ((string)text.Value).Replace(placeholder, value ?? string.Empty);
                this.IsDirty = true;
            }
        }

        public void EnsureRequiredProperties()
        {
            var jsonSchema = this.ResolveCurrentSchema() as JsonSchema;
            if (jsonSchema == null)
            {
                return;
            }

            // Only the general values are checked, and a required property without a default stays
            // missing.
            foreach (var propertyName in jsonSchema.RequiredPropertyNames.Where(name => this.properties[name] == null))
            {
                var defaultValue = jsonSchema.GetDefaultValue(propertyName);
                if (defaultValue != null)
                {
                    // Cloning keeps later edits from changing the schema's own default token, and
                    // no event is raised.
                    this.properties[propertyName] = defaultValue.DeepClone();
                    this.IsDirty = true;
                }
            }
        }

        public ISchema ResolveCurrentSchema()
        {
            // A schema given at construction takes priority over the resolver.
            if (this.schema != null || this.schemaResolver == null)
            {
                return this.schema;
            }

            // The key is built from the general values, e.g. Framework "X" and FrameworkVersion
            // "1.0" give "X-1.0"; missing values give "-".
            return this.schemaResolver.GetSchema(this.GetProperty("Framework") + "-" + this.GetProperty("FrameworkVersion"));
        }

        public string ConvertPropertyValueToString(object value)
        {
            var list = value as JArray;
            if (list != null)
            {
                // Lists are joined with ';', so they round-trip through SetProperty only when no
                // item is empty or holds ';'.
                return string.Join(";", list.Select(item => this.ConvertPropertyValueToString(item)));
            }

            var token = value as JValue;
            if (token != null)
            {
                value = token.Value;
            }

            if (value == null)
            {
                return null;
            }

            if (value is bool)
            {
                // Lower case matches JSON, whereas Convert.ToString would give "True".
                return (bool)value ? "true" : "false";
            }

            // Invariant culture keeps 1.5 as "1.5" under every locale.
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        public IEnumerable<string> GetProjectFilesFullName()
        {
            // The general file comes first, then one lower-case file name per configuration.
            return new[] { this.Path }.Concat(this.configurationProperties.Keys.Select(this.GetConfigurationFilePath)).ToArray();
        }

        public void Save()
        {
            // The folder must already exist.
            File.WriteAllText(this.Path, this.properties.ToString(Formatting.Indented));
            foreach (var configuration in this.configurationProperties)
            {
                File.WriteAllText(this.GetConfigurationFilePath(configuration.Key), configuration.Value.ToString(Formatting.Indented));
            }

            // A failing write throws before this point, so IsDirty stays set.
            this.IsDirty = false;
        }

        /// <summary>
        /// Reads the files of the folder; a configuration is named after its file with a capital first letter, so
        /// ".debug.abproject" holds "Debug".
        /// </summary>
        internal void Load()
        {
            if (!File.Exists(this.Path))
            {
                throw new FileNotFoundException("The folder holds no project file.", this.Path);
            }

            this.properties = JObject.Parse(File.ReadAllText(this.Path));
            this.configurationProperties.Clear();
            // The pattern also lists ".abproject" itself and names with more dots; both give an
            // empty configuration group and are skipped.
            foreach (var file in Directory.EnumerateFiles(this.directory, "*.abproject"))
            {
                var configuration = ProjectFileNamePattern.Match(System.IO.Path.GetFileName(file)).Groups["configuration"].Value;
                if (configuration.Length > 0)
                {
                    // ".debug.abproject" gives "Debug"; files that differ only in case collide,
                    // and the last one read wins.
                    var name = char.ToUpperInvariant(configuration[0]) + configuration.Substring(1);
                    this.configurationProperties[name] = JObject.Parse(File.ReadAllText(file));
                }
            }

            this.IsDirty = false;
        }

        private JObject GetConfigurationProperties(string configuration)
        {
            JObject values;
            if (!this.configurationProperties.TryGetValue(configuration, out values))
            {
                values = new JObject();
                this.configurationProperties[configuration] = values;
            }

            return values;
        }

        private string GetConfigurationFilePath(string configuration)
        {
            // Lower-cased to match the names read by Load: "Debug" is written to
            // ".debug.abproject".
            return System.IO.Path.Combine(this.directory, "." + configuration.ToLowerInvariant() + ProjectFileName);
        }

        private IEnumerable<JObject> AllObjects()
        {
            return new[] { this.properties }.Concat(this.configurationProperties.Values);
        }

        private void RemoveProperty(JObject values, string propertyName, string configuration)
        {
            var oldValue = values[propertyName];
            if (oldValue != null)
            {
                values.Remove(propertyName);
                this.IsDirty = true;
                this.RaisePropertyChanged(propertyName, oldValue, null, configuration);
            }
        }

        private void RaisePropertyChanged(string propertyName, object oldValue, object newValue, string configuration)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new JsonProjectPropertyChangedEventArgs(propertyName, oldValue, newValue, configuration));
            }
        }
    }
}
