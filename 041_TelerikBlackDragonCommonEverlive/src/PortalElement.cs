using System;
using System.Configuration;
using Newtonsoft.Json;

namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents the portal configuration element
    /// </summary>
    public class PortalElement : ConfigurationElement, IPortalElement
    {
        /// <summary>
        /// Gets or sets the portal URL
        /// </summary>
        [JsonProperty(PortalConstants.PortalUrl)]
        [ConfigurationProperty(PortalConstants.PortalUrl, IsRequired = true)]
        public string PortalUrl
        {
            // Required; FormatUrl prefixes every built address with this value, so it must also
            // carry the scheme and any trailing separator the paths expect.
            get { return (string)this[PortalConstants.PortalUrl]; }
            set { this[PortalConstants.PortalUrl] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to a project
        /// </summary>
        [JsonProperty(PortalConstants.ProjectPath)]
        [ConfigurationProperty(PortalConstants.ProjectPath)]
        public string ProjectPath
        {
            // Used by ProjectUrl as the relative path appended after PortalUrl and MainPath.
            get { return (string)this[PortalConstants.ProjectPath]; }
            set { this[PortalConstants.ProjectPath] = value; }
        }

        /// <summary>
        /// Gets or sets the default main resource path
        /// </summary>
        [JsonProperty(PortalConstants.MainPath)]
        [ConfigurationProperty(PortalConstants.MainPath)]
        public string MainPath
        {
            // Concatenated straight after PortalUrl with no separator added, and treated as a
            // composite format string; braces in it are format placeholders.
            get { return (string)this[PortalConstants.MainPath]; }
            set { this[PortalConstants.MainPath] = value; }
        }
        
        /// <summary>
        /// Gets or sets the relative path to users API
        /// </summary>
        [JsonProperty(PortalConstants.UsersPath)]
        [ConfigurationProperty(PortalConstants.UsersPath)]
        public string UsersPath
        {
            // Appended after MainPath and formatted with accountId as {0} and applicationId as
            // {1}.
            get { return (string)this[PortalConstants.UsersPath]; }
            set { this[PortalConstants.UsersPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to roles API
        /// </summary>
        [JsonProperty(PortalConstants.RolesPath)]
        [ConfigurationProperty(PortalConstants.RolesPath)]
        public string RolesPath
        {
            // Formatted with the same two arguments as UsersPath, so only {0} and {1} may appear.
            get { return (string)this[PortalConstants.RolesPath]; }
            set { this[PortalConstants.RolesPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to files API
        /// </summary>
        [JsonProperty(PortalConstants.FilesPath)]
        [ConfigurationProperty(PortalConstants.FilesPath)]
        public string FilesPath
        {
            // Only {0} and {1} are supplied by FilesUrl; a {2} here throws FormatException.
            get { return (string)this[PortalConstants.FilesPath]; }
            set { this[PortalConstants.FilesPath] = value; }
        }
        
        /// <summary>
        /// Gets or sets the relative path to project settings
        /// </summary>
        [JsonProperty(PortalConstants.SettingsPath)]
        [ConfigurationProperty(PortalConstants.SettingsPath)]
        public string SettingsPath
        {
            // Formatted with accountId and applicationId only.
            get { return (string)this[PortalConstants.SettingsPath]; }
            set { this[PortalConstants.SettingsPath] = value; }
        }

        /// <summary>
        /// Gets or sets the server log relative path
        /// </summary>
        [JsonProperty(PortalConstants.ServerLogPath)]
        [ConfigurationProperty(PortalConstants.ServerLogPath)]
        public string ServerLogPath
        {
            // Formatted with accountId and applicationId only.
            get { return (string)this[PortalConstants.ServerLogPath]; }
            set { this[PortalConstants.ServerLogPath] = value; }
        }

        /// <summary>
        /// Gets or sets the default items relative path
        /// </summary>
        [JsonProperty(PortalConstants.ItemsPath)]
        [ConfigurationProperty(PortalConstants.ItemsPath)]
        public string ItemsPath
        {
            // ItemsUrl supplies a third argument, typeId, so this path may use {2} in addition to
            // {0} and {1}.
            get { return (string)this[PortalConstants.ItemsPath]; }
            set { this[PortalConstants.ItemsPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to a type structure API
        /// </summary>
        [JsonProperty(PortalConstants.StructurePath)]
        [ConfigurationProperty(PortalConstants.StructurePath)]
        public string StructurePath
        {
            // Formatted with accountId, applicationId and typeId as {0}, {1} and {2}.
            get { return (string)this[PortalConstants.StructurePath]; }
            set { this[PortalConstants.StructurePath] = value; }
        }
        
        /// <summary>
        /// Gets or sets the relative path to a type permissions API
        /// </summary>
        [JsonProperty(PortalConstants.PermissionsPath)]
        [ConfigurationProperty(PortalConstants.PermissionsPath)]
        public string PermissionsPath
        {
            // Formatted with accountId, applicationId and typeId as {0}, {1} and {2}.
            get { return (string)this[PortalConstants.PermissionsPath]; }
            set { this[PortalConstants.PermissionsPath] = value; }
        }
        
        /// <summary>
        /// Gets or sets the relative path to a type cloud code
        /// </summary>
        [JsonProperty(PortalConstants.CloudCodePath)]
        [ConfigurationProperty(PortalConstants.CloudCodePath)]
        public string CloudCodePath
        {
            // Formatted with accountId, applicationId and typeId as {0}, {1} and {2}.
            get { return (string)this[PortalConstants.CloudCodePath]; }
            set { this[PortalConstants.CloudCodePath] = value; }
        }

        /// <summary>
        /// Gets or sets the default main app resource path
        /// </summary>
        [JsonProperty(PortalConstants.AppMainPath)]
        [ConfigurationProperty(PortalConstants.AppMainPath)]
        public string AppMainPath
        {
            // Not read by any of the URL builders in this class; it is only exposed through the
            // interface and JSON.
            get { return (string)this[PortalConstants.AppMainPath]; }
            set { this[PortalConstants.AppMainPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application data
        /// </summary>
        [JsonProperty(PortalConstants.AppProjectPath)]
        [ConfigurationProperty(PortalConstants.AppProjectPath)]
        public string AppProjectPath
        {
            get { return (string)this[PortalConstants.AppProjectPath]; }
            set { this[PortalConstants.AppProjectPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application users API
        /// </summary>
        [JsonProperty(PortalConstants.AppUsersPath)]
        [ConfigurationProperty(PortalConstants.AppUsersPath)]
        public string AppUsersPath
        {
            get { return (string)this[PortalConstants.AppUsersPath]; }
            set { this[PortalConstants.AppUsersPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application roles API
        /// </summary>
        [JsonProperty(PortalConstants.AppRolesPath)]
        [ConfigurationProperty(PortalConstants.AppRolesPath)]
        public string AppRolesPath
        {
            get { return (string)this[PortalConstants.AppRolesPath]; }
            set { this[PortalConstants.AppRolesPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application files API
        /// </summary>
        [JsonProperty(PortalConstants.AppFilesPath)]
        [ConfigurationProperty(PortalConstants.AppFilesPath)]
        public string AppFilesPath
        {
            get { return (string)this[PortalConstants.AppFilesPath]; }
            set { this[PortalConstants.AppFilesPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application settings
        /// </summary>
        [JsonProperty(PortalConstants.AppSettingsPath)]
        [ConfigurationProperty(PortalConstants.AppSettingsPath)]
        public string AppSettingsPath
        {
            get { return (string)this[PortalConstants.AppSettingsPath]; }
            set { this[PortalConstants.AppSettingsPath] = value; }
        }

        /// <summary>
        /// Gets or sets the application server log relative path
        /// </summary>
        [JsonProperty(PortalConstants.AppServerLogPath)]
        [ConfigurationProperty(PortalConstants.AppServerLogPath)]
        public string AppServerLogPath
        {
            get { return (string)this[PortalConstants.AppServerLogPath]; }
            set { this[PortalConstants.AppServerLogPath] = value; }
        }

        /// <summary>
        /// Gets or sets the default application items relative path
        /// </summary>
        [JsonProperty(PortalConstants.AppItemsPath)]
        [ConfigurationProperty(PortalConstants.AppItemsPath)]
        public string AppItemsPath
        {
            get { return (string)this[PortalConstants.AppItemsPath]; }
            set { this[PortalConstants.AppItemsPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application type structure API
        /// </summary>
        [JsonProperty(PortalConstants.AppStructurePath)]
        [ConfigurationProperty(PortalConstants.AppStructurePath)]
        public string AppStructurePath
        {
            get { return (string)this[PortalConstants.AppStructurePath]; }
            set { this[PortalConstants.AppStructurePath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application type permissions API
        /// </summary>
        [JsonProperty(PortalConstants.AppPermissionsPath)]
        [ConfigurationProperty(PortalConstants.AppPermissionsPath)]
        public string AppPermissionsPath
        {
            get { return (string)this[PortalConstants.AppPermissionsPath]; }
            set { this[PortalConstants.AppPermissionsPath] = value; }
        }

        /// <summary>
        /// Gets or sets the relative path to an application type cloud code
        /// </summary>
        [JsonProperty(PortalConstants.AppCloudCodePath)]
        [ConfigurationProperty(PortalConstants.AppCloudCodePath)]
        public string AppCloudCodePath
        {
            get { return (string)this[PortalConstants.AppCloudCodePath]; }
            set { this[PortalConstants.AppCloudCodePath] = value; }
        }
    }

    /// <summary>
    /// Provides extension methods to <see cref="PortalElement"/> instances
    /// </summary>
    public static class PortalElementExtensions
    {
        /// <summary>
        /// Gets the full project URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string ProjectUrl(this IPortalElement portalElement, string accountId, Guid applicationId)
        {
            // ProjectPath is appended after PortalUrl + MainPath; an empty ProjectPath yields
            // PortalUrl + MainPath alone.
            return portalElement.FormatUrl(portalElement.ProjectPath, accountId, applicationId);
        }

        /// <summary>
        /// Gets the full users URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string UsersUrl(this IPortalElement portalElement, string accountId, Guid applicationId)
        {
            return portalElement.FormatUrl(portalElement.UsersPath, accountId, applicationId);
        }

        /// <summary>
        /// Gets the full roles URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string RolesUrl(this IPortalElement portalElement, string accountId, Guid applicationId)
        {
            return portalElement.FormatUrl(portalElement.RolesPath, accountId, applicationId);
        }

        /// <summary>
        /// Gets the full files URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string FilesUrl(this IPortalElement portalElement, string accountId, Guid applicationId)
        {
            return portalElement.FormatUrl(portalElement.FilesPath, accountId, applicationId);
        }

        /// <summary>
        /// Gets the full settings URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string SettingsUrl(this IPortalElement portalElement, string accountId, Guid applicationId)
        {
            return portalElement.FormatUrl(portalElement.SettingsPath, accountId, applicationId);
        }

        /// <summary>
        /// Gets the full server log URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string ServerLogUrl(this IPortalElement portalElement, string accountId, Guid applicationId)
        {
            return portalElement.FormatUrl(portalElement.ServerLogPath, accountId, applicationId);
        }

        /// <summary>
        /// Gets the full items URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <param name="typeId">Type identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string ItemsUrl(this IPortalElement portalElement, string accountId, Guid applicationId, Guid typeId)
        {
            // Passing typeId as a third argument lets type-level paths reference {2};
            // project-level builders pass only two.
            return portalElement.FormatUrl(portalElement.ItemsPath, accountId, applicationId, typeId);
        }

        /// <summary>
        /// Gets the full type structure URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <param name="typeId">Type identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string StructureUrl(this IPortalElement portalElement, string accountId, Guid applicationId, Guid typeId)
        {
            return portalElement.FormatUrl(portalElement.StructurePath, accountId, applicationId, typeId);
        }

        /// <summary>
        /// Gets the full type permissions URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <param name="typeId">Type identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string PermissionsUrl(this IPortalElement portalElement, string accountId, Guid applicationId, Guid typeId)
        {
            return portalElement.FormatUrl(portalElement.PermissionsPath, accountId, applicationId, typeId);
        }

        /// <summary>
        /// Gets the full type cloud code URL
        /// </summary>
        /// <param name="portalElement">Instance of <see cref="PortalElement"/></param>
        /// <param name="accountId">User account identifier</param>
        /// <param name="applicationId">Application identifier</param>
        /// <param name="typeId">Type identifier</param>
        /// <returns>The URL string with the formatted parameters</returns>
        public static string CloudCodeUrl(this IPortalElement portalElement, string accountId, Guid applicationId, Guid typeId)
        {
            return portalElement.FormatUrl(portalElement.CloudCodePath, accountId, applicationId, typeId);
        }

        /// <summary>
        /// Joins the three parts with plain concatenation and then runs string.Format over the
        /// whole result, so a literal brace anywhere in PortalUrl or a path must be doubled. A
        /// placeholder index beyond the supplied arguments throws FormatException. A null part is
        /// treated as empty by concatenation.
        /// </summary>
        private static string FormatUrl(this IPortalElement portalElement, string relativePath, params object[] formatParameters)
        {
            // Guid arguments are formatted with their default "D" form, for example
            // 00000000-0000-0000-0000-000000000000.
            return string.Format(portalElement.PortalUrl + portalElement.MainPath + relativePath, formatParameters);
        }
    }
}
