using System;
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Data.Tracing;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Contains the properties and MSBuild targets specific to a build operation.
    /// </summary>
    public class BuildRequestData
    {
        /// <summary>
        /// The MSBuild targets to build, e.g. Clean;Build. 
        /// </summary>
        public string[] Targets { get; set; }

        /// <summary>
        /// The MSBuild global properties (key-value pairs to override configuration from .csproj files).
        /// </summary>
        [LogFormat("Platform", "BuildConfiguration", "Framework")]
        [LogFormatWithDefault("FrameworkVersion", "2.7")]
        public Dictionary<string, string> Properties { get; set; }

        /// <summary>
        /// Property names ignore case, so "platform" and "Platform" collide.
        /// </summary>
        public BuildRequestData()
        {
            Properties = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Copies the source into a case-insensitive map; keys that differ only in case throw on
        /// copy.
        /// </summary>
        public BuildRequestData(IDictionary<string, string> dictionary)
        {
            Properties = new Dictionary<string, string>(dictionary, StringComparer.InvariantCultureIgnoreCase);
        }
    }
}
