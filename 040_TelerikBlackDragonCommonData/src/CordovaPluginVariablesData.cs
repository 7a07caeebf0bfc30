using System.Collections.Generic;

namespace Telerik.BlackDragon.Common.Data {
    /// <summary>
    /// Cordova variables in 'dev' and 'live' configurations.
    /// </summary>
    public class CordovaPluginVariablesData {
        /// <summary>
        /// Gets or sets the base project variables [iOS, Android, WP8, WinRT...]
        /// </summary>
        public IDictionary<string, IDictionary<string, string>> BaseVariables { get; set; }

        /// <summary>
        /// Gets or sets the project variables related to the concrete configuration.
        /// </summary>
        public IDictionary<string, IDictionary<string, IDictionary<string, string>>> PerConfigurationVariables { get; set; }
    }
}
