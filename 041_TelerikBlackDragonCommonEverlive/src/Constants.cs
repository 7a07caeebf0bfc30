/*
 * Holds the names that the configuration classes pass both to ConfigurationProperty attributes and
 * to their indexers, so each property reads and writes the attribute it declares. PortalElement
 * and ServiceElement also use them as JSON names. They must stay const because attribute arguments
 * need compile-time constants. Changing a value renames the expected configuration attribute, and
 * existing files would no longer bind.
 */
namespace Telerik.BlackDragon.Common.Everlive.Configuration
{
    internal static class AccountConstants
    {
        public const string AccountPath = "accountPath";
        public const string ProvisioningUrl = "provisioningUrl";
        public const string ProvisioningPath = "provisioningPath";
    }

    internal static class EverliveConstants
    {
        /// <summary>
        /// Names of the section's three child elements; EverliveSection casts each indexer result
        /// to the matching element class.
        /// </summary>
        public const string ServiceElement = "service";
        public const string AccountElement = "account";
        public const string PortalElement = "portal";
    }

    internal static class PortalConstants
    {
        public const string PortalUrl = "portalUrl";
        public const string ProjectPath = "projectPath";
        public const string MainPath = "mainPath";
        public const string UsersPath = "usersPath";
        public const string RolesPath = "rolesPath";
        public const string FilesPath = "filesPath";
        public const string SettingsPath = "settingsPath";
        public const string ServerLogPath = "serverLogPath";
        public const string ItemsPath = "itemsPath";
        public const string StructurePath = "structurePath";
        public const string PermissionsPath = "permissionsPath";
        public const string CloudCodePath = "cloudCodePath";

        /// <summary>
        /// App-prefixed keys share one portal element with the plain keys, so every name here must
        /// stay distinct.
        /// </summary>
        public const string AppMainPath = "appMainPath";
        public const string AppProjectPath = "appProjectPath";
        public const string AppUsersPath = "appUsersPath";
        public const string AppRolesPath = "appRolesPath";
        public const string AppFilesPath = "appFilesPath";
        public const string AppSettingsPath = "appSettingsPath";
        public const string AppServerLogPath = "appServerLogPath";
        public const string AppItemsPath = "appItemsPath"; 
        public const string AppStructurePath = "appStructurePath";
        public const string AppPermissionsPath = "appPermissionsPath";
        public const string AppCloudCodePath = "appCloudCodePath";
    }

    internal static class ServiceConstants
    {
        public const string ServiceHost = "serviceHost";
        public const string ServiceSchema = "serviceSchema";
        /// <summary>
        /// ServiceElement casts this attribute's stored value to byte.
        /// </summary>
        public const string ApiVersion = "apiVersion";
    }
}
