namespace Telerik.BlackDragon.Common
{
    using System.Collections.Generic;

    /// <summary>
    /// Reads the properties of a project, in general or for a build configuration.
    /// </summary>
    public interface IMetadataProvider
    {
        /// <summary>
        /// The value for the configuration when it sets one, otherwise the general value; null when neither is set.
        /// </summary>
        string GetProperty(string propertyName, string configuration = null);

        /// <summary>
        /// The build configurations the project has settings for, such as "Debug" and "Release".
        /// </summary>
        IEnumerable<string> GetConfigurations();
    }
}
