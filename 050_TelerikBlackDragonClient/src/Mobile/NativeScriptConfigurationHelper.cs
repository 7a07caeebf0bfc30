/*
 * Builds relative paths for NativeScript schema files: a typings subfolder for the project, and a
 * zip file and a JSON file for each version under tns_schemas.
 */
using System;
using System.IO;

namespace Telerik.BlackDragon.Client.Mobile
{
    public static class NativeScriptConfigurationHelper
    {
        private const string TypingsFolderName = "typings";
        private const string TnsCoreModulesSchemasName = "tns-core-modules-schemas";
        private const string TnsSchemasFolderName = "tns_schemas";

        /// <summary>
        /// On Windows this is typings\tns-core-modules-schemas.
        /// </summary>
        public static readonly string TnsCoreModulesSchemasPathInProject = Path.Combine(TypingsFolderName, TnsCoreModulesSchemasName);

        public static string GetTnsSchemasCachePath(Version version)
        {
            // Version 2.1.0 gives tns_schemas\2.1.0.zip, because the .zip suffix is appended after
            // Path.Combine.
            return GetArchivePath(TnsSchemasFolderName, version.ToString());
        }

        public static string GetTnsJsonSchemasCachePath(Version version)
        {
            // Version 2.1.0 gives tns_schemas\2.1.0.json. The version's ToString decides how many
            // number parts appear, so 2.1 and 2.1.0 name different files.
            var jsonFileName = String.Format("{0}.json", version);
            return Path.Combine(TnsSchemasFolderName, jsonFileName);
        }

        private static string GetArchivePath(string directoryPath, string fileName)
        {
            return String.Format("{0}.zip", Path.Combine(directoryPath, fileName));
        }
    }
}
