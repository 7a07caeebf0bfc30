/*
 * Reads and writes Android settings that are stored as string properties in project metadata.
 * Permissions are stored as short names separated by semicolons and are mapped to
 * AndroidPermission values through a dictionary built once from EnumValueViewModel. The version
 * code is stored as integer text and defaults to 1, and hardware acceleration is stored as
 * lowercase "true" or "false" and defaults to false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Android
{
    public static class MobileProjectExtensions
    {
        private const string Seperator = ";";
        private const string VersionCodeProperyName = "AndroidVersionCode";
        private const string AndroidPermissionsPropertyName = "AndroidPermissions";
        private const string AndroidHardwareAccelerationPropertyName = "AndroidHardwareAcceleration";
        /// <summary>
        /// ToDictionary throws if two permissions share a short name, so short names must be unique
        /// for this type to initialize.
        /// </summary>
        private static readonly IDictionary<string, AndroidPermission> permissionsMap = EnumValueViewModel.FromType<AndroidPermission>().ToDictionary(per => per.ShortName, per => per.Value);

        /// <summary>
        /// This is a lazy iterator, so the property is read only when the result is enumerated.
        /// Empty segments and unknown names are skipped, and repeated names come out once for each
        /// repetition: "A;;A;X", with X unknown, yields A twice.
        /// </summary>
        public static IEnumerable<AndroidPermission> GetAndroidPermissions(this IProjectMetadata projectMetadata)
        {
            var permissionsAsString = projectMetadata.GetProperty(AndroidPermissionsPropertyName);
            if (!String.IsNullOrEmpty(permissionsAsString))
            {
                string[] permissionsAsStringAsArray = permissionsAsString.Split(Seperator.ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                foreach (var permissionAsString in permissionsAsStringAsArray)
                {
                    AndroidPermission permission;
                    if (permissionsMap.TryGetValue(permissionAsString, out permission))
                    {
                        yield return permission;
                    }
                }
            }
        }

        /// <summary>
        /// The order of the stored names follows the dictionary's enumeration order, not the order
        /// of the input. Repeated input values collapse into one entry, and values with no short
        /// name are dropped. The query is deferred and only runs inside String.Join.
        /// </summary>
        public static void SetAndroidPermissions(this IProjectMetadata projectMetadata, IEnumerable<AndroidPermission> permissions)
        {
            IEnumerable<string> permissionsAsString = from pair in permissionsMap
                                                      where permissions.Contains(pair.Value)
                                                      select pair.Key;

            projectMetadata.SetProperty(AndroidPermissionsPropertyName, String.Join(Seperator, permissionsAsString));
        }

        public static void ClearAndroidPermissions(this IProjectMetadata projectMetadata)
        {
            projectMetadata.SetProperty(AndroidPermissionsPropertyName, String.Empty);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a name that is not in the map.
        /// </summary>
        public static AndroidPermission AndroidPermissionFromDisplayShortName(string shortName)
        {
            return permissionsMap[shortName];
        }

        public static int GetVersionCode(this IProjectMetadata projectMetadata)
        {
            var propValue = projectMetadata.GetProperty(VersionCodeProperyName);
            if (String.IsNullOrEmpty(propValue))
            {
                return 1;
            }

            // Int32.Parse throws for text that is not numeric or that falls outside the int range.
            return Int32.Parse(propValue);
        }

        public static void SetVersionCode(this IProjectMetadata projectMetadata, int versionCode)
        {
            projectMetadata.SetProperty(VersionCodeProperyName, versionCode.ToString());
        }

        public static bool GetHardwareAcceleration(this IProjectMetadata projectMetadata)
        {
            var propValue = projectMetadata.GetProperty(AndroidHardwareAccelerationPropertyName);
            if (String.IsNullOrEmpty(propValue))
            {
                return false;
            }

            // Boolean.Parse ignores case and surrounding whitespace but throws for any other text,
            // such as "1".
            return Boolean.Parse(propValue);
        }

        public static void SetHardwareAcceleration(this IProjectMetadata projectMetadata, bool isHardwareAccelerated)
        {
            // Writes "true" or "false", which Boolean.Parse in GetHardwareAcceleration reads back.
            projectMetadata.SetProperty(AndroidHardwareAccelerationPropertyName, isHardwareAccelerated.ToString().ToLower());
        }
    }
}
