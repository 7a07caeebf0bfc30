namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    /// <summary>
    /// Represents the portal configuration element
    /// </summary>
    public interface IPortalElement
    {
        /// <summary>
        /// Gets the relative path to a project.
        /// </summary>
        string ProjectPath { get; }

        /// <summary>
        /// Gets the portal URL.
        /// </summary>
        string PortalUrl { get; }

        /// <summary>
        /// Gets the default main resource path.
        /// </summary>
        string MainPath { get; }

        /// <summary>
        /// Gets the relative path to users API.
        /// </summary>
        string UsersPath { get; }

        /// <summary>
        /// Gets the relative path to roles API.
        /// </summary>
        string RolesPath { get; }

        /// <summary>
        /// Gets the relative path to files API.
        /// </summary>
        string FilesPath { get; }

        /// <summary>
        /// Gets the relative path to project settings.
        /// </summary>
        string SettingsPath { get; }

        /// <summary>
        /// Gets the server log relative path.
        /// </summary>
        string ServerLogPath { get; }

        /// <summary>
        /// Gets the default items relative path.
        /// </summary>
        string ItemsPath { get; }

        /// <summary>
        /// Gets the relative path to a type structure API.
        /// </summary>
        string StructurePath { get; }

        /// <summary>
        /// Gets the relative path to a type permissions API.
        /// </summary>
        string PermissionsPath { get; }

        /// <summary>
        /// Gets the relative path to a type cloud code.
        /// </summary>
        string CloudCodePath { get; }

        /// <summary>
        /// Gets the default main app resource path.
        /// </summary>
        string AppMainPath { get; }

        /// <summary>
        /// Gets the relative path to an application data.
        /// </summary>
        string AppProjectPath { get; }

        /// <summary>
        /// Gets the relative path to an application users API.
        /// </summary>
        string AppUsersPath { get; }

        /// <summary>
        /// Gets the relative path to an application roles API.
        /// </summary>
        string AppRolesPath { get; }

        /// <summary>
        /// Gets the relative path to an application files API.
        /// </summary>
        string AppFilesPath { get; }

        /// <summary>
        /// Gets the relative path to an application settings.
        /// </summary>
        string AppSettingsPath { get; }

        /// <summary>
        /// Gets the application server log relative path.
        /// </summary>
        string AppServerLogPath { get; }

        /// <summary>
        /// Gets the default application items relative path.
        /// </summary>
        string AppItemsPath { get; }

        /// <summary>
        /// Gets the relative path to an application type structure API.
        /// </summary>
        string AppStructurePath { get; }

        /// <summary>
        /// Gets the relative path to an application type permissions API.
        /// </summary>
        string AppPermissionsPath { get; }

        /// <summary>
        /// Gets the relative path to an application type cloud code.
        /// </summary>
        string AppCloudCodePath { get; }
    }
}
