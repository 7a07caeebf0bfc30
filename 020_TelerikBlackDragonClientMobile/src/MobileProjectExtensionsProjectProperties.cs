/*
 * Reads and writes a project's supported interface orientations as one metadata property,
 * "DeviceOrientations", holding enum names joined by ';'. The getter parses that text into a
 * combined MobileInterfaceOrientations flags value, and the setter builds the text from such a
 * value.
 */
using System;
using System.Text;
using Telerik.BlackDragon.Client.Project;
using Telerik.BlackDragon.Common.Data.MobileService;
using Telerik.BlackDragon.Common.Helpers;

/// <summary>
/// Provides access to the properies that represent mobile project.
/// </summary>
public static class MobileProjectExtensionsProjectProperties
{
    /// <summary>
    /// Both methods use this key with a null configuration.
    /// </summary>
    public const string DeviceOrientationsProperty = "DeviceOrientations";
    public const char DeviceOrientationsSeparator = ';';

    /// <summary>
    /// Get the supported mobile device orientations.
    /// </summary>
    public static MobileInterfaceOrientations GetMobileInterfaceOrientations(this IProjectMetadata projectMetadata)
    {
        // Stays None when the property is missing or empty, or when no piece parses.
        var result = MobileInterfaceOrientations.None;

        var deviceOrientationSetting = projectMetadata.GetProperty(DeviceOrientationsProperty, null);
        if (!string.IsNullOrEmpty(deviceOrientationSetting))
        {
            var orientationValues = deviceOrientationSetting.Split(DeviceOrientationsSeparator);
            foreach (var value in orientationValues)
            {
                MobileInterfaceOrientations orientation;
                // A piece that does not parse as an enum value is skipped instead of failing the
                // whole read; each valid one is ORed in, so the text "X;Y" yields X | Y.
                if (Enum.TryParse(value, out orientation))
                {
                    result |= orientation;
                }
            }
        }

        return result;
    }

    public static void SetMobileInterfaceOrientations(this IProjectMetadata projectMetadata, MobileInterfaceOrientations deviceOrientations)
    {
        var deviceOrientationStringBuilder = new StringBuilder();
        var deviceOrientationsValues = EnumHelper.GetValues<MobileInterfaceOrientations>();
        // Walks each value returned by EnumHelper.GetValues, in that order, and writes the name of
        // every value set in the argument; the separator goes only between names, so flags X and Y
        // give "X;Y" with no trailing ';'.
        foreach (var deviceOrientationValue in deviceOrientationsValues)
        {
            if (deviceOrientations.HasFlag(deviceOrientationValue))
            {
                if (deviceOrientationStringBuilder.Length > 0)
                {
                    deviceOrientationStringBuilder.Append(DeviceOrientationsSeparator);
                }

                deviceOrientationStringBuilder.Append(deviceOrientationValue);
            }
        }

        var deviceOrientationValues = deviceOrientationStringBuilder.ToString();
        projectMetadata.SetProperty(DeviceOrientationsProperty, deviceOrientationValues, null);
    }
}
