using System;
using System.Diagnostics;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Metadata class to manipulate renamed cordova plugins.
    /// </summary>
    [DebuggerDisplay("{Version} - '{OldName}' -> '{NewName}'")]
    public class CordovaRenamedPlugin
    {
        /// <summary>
        /// Gets or sets the version of cordova plugin in which renaming happend.
        /// </summary>
        /// <remarks>
        /// Format:  <code>new Version("MajorVersion.MinorVersion.BuildNumber")</code>
        /// </remarks>
        public Version Version { get; set; }

        /// <summary>
        /// Gets or sets the name of the cordova plugin prior to renaming.
        /// </summary>
        public string OldName { get; set; }

        /// <summary>
        /// Gets or sets the name of the cordova plugin after renaming.
        /// </summary>
        public string NewName { get; set; }
    }
}
