/*
 * Builds the Android emulator command line in two stages. GetArgumentsPattern turns an
 * AndroidEmulatorSettings into a format string that still has a {0} slot for the device, and
 * GetArguments later fills that slot with a virtual device's name. Enum settings become option
 * values through the ShortName of their DisplayAttribute. An option whose value is absent, or
 * whose flag is off, becomes an empty string that the join step drops.
 */
namespace Telerik.BlackDragon.Client.Mobile.Android.Emulator
{
    using System.ComponentModel.DataAnnotations;
    using System.Linq;

    using Telerik.BlackDragon.Common;

    internal static class AndroidEmulatorArgsHelper
    {
        public static string GetArguments(this IAndroidVirtualDevice avd, string argumentsPattern)
        {
            Argument.MustNotBeNull(avd, nameof(avd));
            Argument.MustNotBeNullOrEmpty(argumentsPattern, nameof(argumentsPattern));
            // Only {0} is filled, so the pattern must come from GetArgumentsPattern or use its
            // single-placeholder form.
            return string.Format(argumentsPattern, avd.Name);
        }

        public static string GetArgumentsPattern(this AndroidEmulatorSettings settings)
        {
            Argument.MustNotBeNull(settings, nameof(settings));

            // The -avd entry keeps its {0} unformatted here because GetArguments fills it later.
            // For example, a speed whose ShortName is fast, a latency with no attribute and
            // WipeUserData on give "-avd {0} -netspeed fast -wipe-data". For a device named Pixel,
            // GetArguments then produces "-avd Pixel -netspeed fast -wipe-data".
            var optionsArray = new[]
            {
                 $"{AndroidEmulatorArgs.Avd}",
                 settings.NetworkSpeed.GetNetSpeedArg(),
                 settings.NetworkLatency.GetNetLatencyArg(),
                 settings.DisableBootAnimation.GetFlagArg(AndroidEmulatorArgs.NoBootAnimation),
                 settings.WipeUserData.GetFlagArg(AndroidEmulatorArgs.WipeUserData),
                 settings.PassAdditionalArguments.GetFlagArg(settings.AdditionalArguments)
            };

            // Removing empty entries keeps skipped options from leaving double spaces in the
            // result.
            return string.Join(" ", optionsArray.Where(arg => !string.IsNullOrEmpty(arg)));
        }

        private static string GetNetSpeedArg(this AndroidEmulatorNetworkSpeed netSpeed)
        {
            return GetArg(AndroidEmulatorArgs.NetSpeed, netSpeed.GetArgumentSupportedValue());
        }

        private static string GetNetLatencyArg(this AndroidEmulatorNetworkLatency netLatency)
        {
            return GetArg(AndroidEmulatorArgs.NetLatency, netLatency.GetArgumentSupportedValue());
        }

        private static string GetFlagArg(this bool shouldPass, string flagValue)
        {
            if (!shouldPass)
            {
                return string.Empty;
            }

            return flagValue;
        }

        private static string GetArg(string argOption, string value)
        {
            Argument.MustNotBeNull(argOption, nameof(argOption));

            // A null or empty value, as when the enum member has no DisplayAttribute, drops the
            // whole option rather than emitting the option name with nothing after it.
            if (!string.IsNullOrEmpty(value))
            {
                return string.Format(argOption, value);
            }

            return string.Empty;
        }

        private static string GetArgumentSupportedValue<T>(this T enumValue)
        {
            var enumType = enumValue.GetType();
            if (!enumType.IsEnum)
            {
                throw new System.ArgumentException("Argument of type '{0}' is not enum value", enumType.FullName);
            }

            // The field is looked up by the member's name, so the value must be a declared member.
            // FirstOrDefault yields null when no DisplayAttribute is present.
            var memInfo = enumType.GetField(enumValue.ToString());
            return memInfo.GetCustomAttributes(typeof(DisplayAttribute), false).Cast<DisplayAttribute>().Select(attr => attr.ShortName).FirstOrDefault();
        }

        internal static class AndroidEmulatorArgs
        {
            public const string Avd = "-avd {0}";
            public const string NetSpeed = "-netspeed {0}";
            public const string NetLatency = "-netdelay {0}";
            public const string WipeUserData = "-wipe-data";
            public const string NoBootAnimation = "-no-boot-anim";
        }
    }
}
