using System;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    /// <summary>
    /// Outcome of an application build request; on failure Exception is set.
    /// </summary>
    public class BuildResult
    {
        /// <summary>
        /// Gets or sets the build application package contents returned from the application build request.
        /// </summary>
        public IFileContents PackageContents { get; set; }

        /// <summary>
        /// Gets or sets a value representing an exception happened at the application build request.
        /// </summary>
        public Exception Exception { get; set; }
    }
}
