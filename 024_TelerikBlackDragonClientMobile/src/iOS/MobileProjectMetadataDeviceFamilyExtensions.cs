/*
 * Stores a project's iOS device families in project metadata as one semicolon-separated property.
 * Reading splits that property and parses each entry as a DeviceFamily, skipping entries that fail
 * to parse. A missing or empty property means every family. Writing stores the families' integer
 * values, or an empty string when none are given.
 */
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Helpers;

namespace Telerik.BlackDragon.Client.Mobile.iOS
{
    public static class MobileProjectMetadataDeviceFamilyExtensions
    {
        public const string DeviceFamilyProperty = "iOSDeviceFamily";

        private const string Separator = ";";

        public static IEnumerable<DeviceFamily> GetDeviceFamilies(this IProjectMetadata projectMetadata)
        {
            string deviceFamilies = projectMetadata.GetProperty(DeviceFamilyProperty, null);
            if (!string.IsNullOrEmpty(deviceFamilies))
            {
                List<DeviceFamily> resultList = new List<DeviceFamily>();
                // Empty segments are dropped, so "1;;x" leaves "1" and "x", and "x" is then
                // skipped if it doesn't parse.
                string[] deviceFamilyArray = deviceFamilies.Split(Separator.ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries);
                DeviceFamily deviceFamily;
                foreach (string item in deviceFamilyArray)
                {
                    // Enum.TryParse also accepts numeric strings, so the integers written by
                    // SetDeviceFamilies parse back.
                    if (System.Enum.TryParse<DeviceFamily>(item, out deviceFamily))
                    {
                        resultList.Add(deviceFamily);
                    }
                }

                return resultList;
            }

            return EnumHelper.GetValues<DeviceFamily>();
        }

        public static void SetDeviceFamilies(this IProjectMetadata projectMetadata, IEnumerable<DeviceFamily> deviceFamilies)
        {
            // An empty list is stored as an empty string, which GetDeviceFamilies reads back as
            // all families, not none.
            if (!deviceFamilies.Any())
            {
                projectMetadata.SetProperty(MobileProjectMetadataDeviceFamilyExtensions.DeviceFamilyProperty, string.Empty);
            }
            else
            {
                IEnumerable<int> deviceFamilyIntegers = deviceFamilies.Cast<int>();
                // Families are written as numbers, so families with values 1 and 2 become "1;2".
                projectMetadata.SetProperty(MobileProjectMetadataDeviceFamilyExtensions.DeviceFamilyProperty, string.Join(Separator, string.Join(Separator, deviceFamilyIntegers)));
            }
        }
    }
}
