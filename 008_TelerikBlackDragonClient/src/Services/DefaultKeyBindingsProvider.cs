using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Telerik.BlackDragon.Client.CommandModel;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Services
{
    /// <summary>
    /// Provides the default keyboard bindings store based on Graphite keymap.
    /// </summary>
    internal sealed class DefaultKeyBindingsProvider : IKeyBindingsProvider
    {
        private const string KeyMapFile = "graphite-keymap.json";
        private const char BindingsKeySeparator = '+';
        private const char BindingsKeyWithSpacingSeparator = ' ';
        private bool loaded;
        private readonly Dictionary<string, HashSet<string>> keyMapCommands = new Dictionary<string, HashSet<string>>();
        private readonly Dictionary<string, HashSet<string>> keyMapBindings = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Gets or sets the local storage.
        /// </summary>
        /// <value>
        /// The local storage.
        /// </value>        
        [Import]
        public ILocalStorage LocalStorage { get; set; }

        /// <summary>
        /// Gets or sets the logging service.
        /// </summary>
        /// <value>
        /// The logging service.
        /// </value>
        [Import]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Gets or sets the command service.
        /// </summary>
        /// <value>
        /// The command service.
        /// </value>
        [Import]
        public ICommandService CommandService { get; set; }

        /// <summary>
        /// Gets the key bindings for the specified command.
        /// </summary>
        /// <param name="command">The command.</param>
        /// <returns>The key bindings.</returns>
        public IEnumerable<string> GetKeyBindings(Command command)
        {
            this.EnsureProfileLoaded();

            HashSet<string> keyBindings;
            // An explicit keymap entry wins over the command's own bindings, even when that entry
            // lists no keys.
            if (this.keyMapCommands.TryGetValue(command.Identifier, out keyBindings))
            {
                return keyBindings;
            }

            // If the manual binding could not be found return bindings that match command target names
            return this.FilterCommandKeyBindings(command);
        }

        /// <summary>
        /// Filter command bindings to remove the ones that match other commands target names
        /// </summary>
        /// <param name="command"></param>
        /// <returns></returns>
        private IEnumerable<string> FilterCommandKeyBindings(Command command)
        {
            foreach (var bindingKey in command.KeyBindings)
            {
                HashSet<string> commandTargetNames;
                if (this.keyMapBindings.TryGetValue(bindingKey, out commandTargetNames))
                {
                    // GetCommand may return null for identifiers in the keymap that no registered
                    // command has, hence the null check below.
                    var bindingsWithIdenticalCommandTargetName = commandTargetNames.Select(CommandService.GetCommand);
                    // A key is dropped when the keymap assigns it to any command sharing this
                    // command's target name, so the keymap takes precedence over the default key.
                    // Comparison is ordinal and case-sensitive.
                    if (bindingsWithIdenticalCommandTargetName.Any(c => c != null && c.CommandTargetName.Equals(command.CommandTargetName)))
                    {
                        continue;
                    }
                }
                yield return bindingKey;
            }
        }

        /// <summary>
        /// Ensures that the Graphite key map profile is loaded.
        /// </summary>
        private void EnsureProfileLoaded()
        {
            // Loading happens once; a failed or missing file still sets the flag, so it is never
            // retried.
            if (loaded)
            {
                return;
            }

            // Kept outside the try so the raw contents can be logged if parsing fails.
            var keysFileContent = string.Empty;
            try
            {
                var keyMapFile = FileSystemReference.Create(KeyMapFile);
                if (this.LocalStorage.Exists(keyMapFile))
                {
                    keysFileContent = this.LocalStorage.GetContents(keyMapFile).AsString();

                    // Each entry must carry "command" and "keys"; a missing or wrongly typed
                    // member throws and aborts the whole load, leaving entries added so far in
                    // place.
                    var commandKeyBindings = JsonConvert.DeserializeObject<IEnumerable<dynamic>>(keysFileContent);
                    foreach (var commandBinding in commandKeyBindings)
                    {
                        var commandName = (string)commandBinding.command;
                        var keys = (JArray)commandBinding.keys;
                        this.AddCommandKeyBindings(commandName, keys);
                    }
                }
            }
            catch (Exception)
            {
                this.Logger.LogSilently("Exception while loading Graphite keymap file");
                this.Logger.LogSilently(string.Format("Keymap file contents:{0}{1}", Environment.NewLine, keysFileContent));
            }

            this.loaded = true;
        }

        /// <summary>
        /// Adds the command key bindings.
        /// </summary>
        /// <param name="identifier">The command identifier.</param>
        /// <param name="keyBindings">The key bindings.</param>
        private void AddCommandKeyBindings(string identifier, JArray keyBindings)
        {
            // Deferred query: it runs twice, once for the set and once for the loop, producing
            // identical title-cased keys each time.
            var keys = keyBindings.Select(binding => this.TitleCaseBindingKey((string)binding));
            // A later entry for the same command replaces its key set, but earlier keys stay in
            // keyMapBindings pointing to it.
            this.keyMapCommands[identifier] = new HashSet<string>(keys);
            foreach (var key in keys)
            {
                HashSet<string> bindingCommands;
                if (this.keyMapBindings.TryGetValue(key, out bindingCommands))
                {
                    bindingCommands.Add(identifier);
                }
                else
                {
                    this.keyMapBindings.Add(key, new HashSet<string>() { identifier });
                }
            }
        }

        /// <summary>
        /// Converts a binding key to title case.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The converted key.</returns>
        private string TitleCaseBindingKey(string key)
        {
            // Separators become spaces so ToTitleCase treats each key part as a word, e.g.
            // "ctrl+shift+s" becomes "Ctrl+Shift+S". Results depend on the current culture, and
            // all-uppercase parts are left as they are.
            var titleCaseKey = key.Replace(BindingsKeySeparator, BindingsKeyWithSpacingSeparator);
            titleCaseKey = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(titleCaseKey);
            return titleCaseKey.Replace(BindingsKeyWithSpacingSeparator, BindingsKeySeparator);
        }
    }
}
